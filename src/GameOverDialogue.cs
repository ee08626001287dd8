/*
 * Game-over dialogue that records a new high score, shows the score and the best score, and
 * reports the player's choice. Continue raises ON_CONTINUE at once without closing. Restart and
 * Home set a flag and close, and after the modal close finishes that flag picks the event to raise
 * before the object destroys itself. Continue is only wired when OnlineMode is set and the IAP
 * manager is initialized.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;
using Mitatro;

public class GameOverDialogue : DialogueBase
{
	public TextMeshProUGUI ScoreDisplay;
	public TextMeshProUGUI Price;
	public Text HighScoreDisplay;
	public Image Trophy;
	public Button ContinueButton;
	public Button RestartButton;
	public Button HomeButton;
	public bool AutoClose;
	public bool OnlineMode;

	public delegate void DiaspatchEvent(GameOverDialogue dialogue);
	public event DiaspatchEvent ON_CONTINUE;
	public event DiaspatchEvent ON_RESTART;
	public event DiaspatchEvent ON_HOME;

	private bool Continue;
	private bool Restart;
	private bool Home;

	private Data data;

	void Awake()
	{
		data = Data.getInstance();

		// Only a strictly higher score counts: a score of 120 over a highScore of 100 stores 120,
		// shows the trophy and submits 120 to the leaderboard, while a tie leaves the trophy
		// hidden.
		if(data.playerData.score > data.playerData.highScore)
		{
			data.playerData.highScore = data.playerData.score;
			Trophy.enabled = true;

			GCManager.GetInstance().UpdateLeaderboard(data.playerData.score, "leaderboard_top_score");
		}
		else
		{
			Trophy.enabled = false;
		}

		ScoreDisplay.text = data.playerData.score.ToString();
		HighScoreDisplay.text = data.playerData.highScore.ToString();

		if(OnlineMode)
		{
			if(IAPManager.Instance.IsInitialized)
			{
				AwakeOnlineMode();
			}
			else
			{
				AwakeOfflineMode();
			}
		}
		else
		{
			AwakeOfflineMode();
		}
	}

	private void AwakeOnlineMode()
	{
		ContinueButton.onClick.AddListener(OnContinue);
		RestartButton.onClick.AddListener(OnRestart);
		HomeButton.onClick.AddListener(OnHome);

		// Fills Price with the store price of the play_on product shown beside Continue.
		Price.text = IAPManager.Instance.GetProductPrice("play_on");
	}

	private void AwakeOfflineMode()
	{
		RestartButton.onClick.AddListener(OnRestart);
		HomeButton.onClick.AddListener(OnHome);
	}

	private void OnContinue()
	{
		Continue = true;

		if(ON_CONTINUE != null)
		{
			ON_CONTINUE(this);
		}
	}

	private void OnRestart()
	{
		Restart = true;
		controller.close();
	}

	private void OnHome()
	{
		Home = true;
		controller.close();
	}

	/// <summary>
	/// Closing the dialogue by any other means is handled as choosing Home.
	/// </summary>
	protected override void OnClose()
	{
		Home = true;
		controller.close();
	}

	protected override void OnModalDialogueClosed()
	{
		try
		{
			if(ContinueButton != null)
				ContinueButton.onClick.RemoveAllListeners();

			if(RestartButton != null)
				RestartButton.onClick.RemoveAllListeners();

			if(HomeButton != null)
				HomeButton.onClick.RemoveAllListeners();

			// Home takes precedence over Restart; with neither flag set no event is raised, but
			// the dialogue is still destroyed.
			if(Home && ON_HOME != null)
			{
				ON_HOME(this);
			}
			else if(Restart && ON_RESTART != null)
			{
				ON_RESTART(this);
			}

			Destroy(gameObject);
		}
		catch(System.Exception ex)
		{
			Debug.Log(ex);
		}
	}
}
