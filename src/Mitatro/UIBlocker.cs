/*
 * Keeps one blocker object that stays hidden until BlockUI(true) shows it as the last sibling,
 * which Unity UI draws over the others under the same parent. The first instance to wake becomes
 * Instance and hides itself, and any later one destroys its object.
 */
using UnityEngine;

namespace Mitatro
{
    public class UIBlocker : MonoBehaviour
    {
        public static UIBlocker Instance;
        void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
                gameObject.SetActive(false);
            }
            else
            {
                Destroy(gameObject);
            }
        }

        public void BlockUI(bool block)
        {
            if (block)
            {
                if (!gameObject.activeSelf)
                {
                    gameObject.SetActive(true);
                }
                transform.SetAsLastSibling();
            }
            else if (gameObject.activeSelf)
            {
                gameObject.SetActive(false);
            }
        }

        void Update()
        {
            if (gameObject.activeSelf)
            {
                // Moves the blocker back to last place each frame if another sibling was moved or
                // added after it.
                if (transform.GetSiblingIndex() < transform.parent.childCount - 1)
                {
                    this.transform.SetAsLastSibling();
                }
            }
        }
        void OnDestroy()
        {
            if (Instance == this)
                Instance = null;
        }
    }
}
