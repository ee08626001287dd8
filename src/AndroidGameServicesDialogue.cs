/*
 * A modal dialogue whose two buttons open the leaderboard and achievements screens through the
 * GCManager singleton, and which closes on the escape key. Listeners are attached in Awake. Once
 * the controller reports the dialogue closed, they and the escape subscription are removed and the
 * object destroys itself.
 */
using UnityEngine;
using UnityEngine.UI;
using Mitatro;

public class AndroidGameServicesDialogue : DialogueBase
{

    public Button LeaderboardButton;
    public Button AchievementsButton;

    public delegate void DiaspatchEvent(RemoveAdsDialogue dispatcher);

    public event DiaspatchEvent ON_YES;
    public event DiaspatchEvent ON_NO;



    void Awake()
    {
       
        
            LeaderboardButton.onClick.AddListener(OnLeaderboard);
            AchievementsButton.onClick.AddListener(OnAchievements);

        TouchDetector.OnKeyEscape += CloseDialogue;
    }

 
    void OnLeaderboard () {
        GCManager.GetInstance().ShowLeaderboard();
    }

    void OnAchievements()
    {
        GCManager.GetInstance().ShowAchievements();
    }

  


    void CloseDialogue () {
        ModalDialogueController.close();
    }

    protected override void OnModalDialogueClosed()
    {
        LeaderboardButton.onClick.RemoveAllListeners();
        AchievementsButton.onClick.RemoveAllListeners();

        TouchDetector.OnKeyEscape -= CloseDialogue;

        Destroy(gameObject);
    }


}
