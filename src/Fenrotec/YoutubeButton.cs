/*
 * Opens a fixed channel page through Application.OpenURL when the assigned button is clicked;
 * Awake also fetches the Data singleton.
 */
using UnityEngine;
using UnityEngine.UI;


namespace Fenrotec
{
    public class YoutubeButton : MonoBehaviour
    {
        public Button button;

        private Data data;

        void Awake()
        {
            data = Data.getInstance();

            button.onClick.AddListener(OnButtonClick);
        }

        private void OnButtonClick()
        {
            Application.OpenURL("https://youtube.com/c/examplechannel");
        }

    }
}
