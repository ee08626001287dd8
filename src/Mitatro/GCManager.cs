/*
 * Wraps a Google Play Games connection behind a lazily created singleton. Initialize subscribes
 * OnAuthFinished and connects, and that callback clears the in-progress flag and raises
 * OnInitialized, OnInitializationCanceled or OnInitializationError. Leaderboard and achievement
 * calls check IsInitialized first; when not connected they raise OnNotInitialized and return,
 * otherwise they forward to GooglePlayManager. Every public method catches exceptions and logs
 * them instead of rethrowing.
 */
using UnityEngine;

namespace Mitatro
{
	public class GCManager {
		private static GCManager instance;

		/// <summary>
		/// Only the first construction succeeds and a second one throws, so callers go through
		/// GetInstance, which creates the instance on first use.
		/// </summary>
		public GCManager() {
			if(instance != null) {
				throw new System.ApplicationException("GameCenterManager is Singleton class and there can be only one instance! Use getInstance method instead of constructor!");
			}
			instance = this;
		}

		public static GCManager GetInstance() {
			if (instance == null) {
				instance = new GCManager ();
			}
			return instance;
		}

		public delegate void EmptyDispatcher ();

		public static event EmptyDispatcher OnInitialized;
		public static event EmptyDispatcher OnNotInitialized;
		public static event EmptyDispatcher OnInitializationError;
		public static event EmptyDispatcher OnInitializationCanceled;

		private bool initialized = false;
		private bool initializing = false;

		/// <summary>
		/// Reads the live connection state rather than the initialized field, so it follows
		/// GooglePlayConnection whatever OnAuthFinished recorded.
		/// </summary>
		public bool IsInitialized
		{
			get { return GooglePlayConnection.Instance.IsConnected; }
		}

		/// <summary>
		/// The initializing flag turns repeat calls into no-ops until OnAuthFinished clears it. The
		/// handler is subscribed before Connect, so a result raised during that call is still
		/// received.
		/// </summary>
		public void Initialize()
		{
			try {

				if(initializing)
					return;

				initializing = true;

				GooglePlayConnection.ActionConnectionResultReceived += OnAuthFinished;
				GooglePlayConnection.Instance.Connect ();

			}catch(System.Exception err){
				Debug.LogError (err);
			}
		}

		/// <summary>
		/// Connects and then subscribes OnAuthFinished, without checking or setting the
		/// initializing flag.
		/// </summary>
		public void Initialize(string[] achievements)
		{
			try {
				GooglePlayConnection.Instance.Connect ();
				GooglePlayConnection.ActionConnectionResultReceived += OnAuthFinished;

			}catch(System.Exception err){
				Debug.LogError (err);
			}
		}

		/// <summary>
		/// Opens the all-leaderboards UI. When not connected, OnNotInitialized fires only if
		/// something listens, and nothing is shown.
		/// </summary>
		public void ShowLeaderboard()
		{
			try {

				Debug.Log ("ShowLeaderboard");

				if (!IsInitialized) {
					Debug.Log ("!IsInitialized");

					if (OnNotInitialized != null) {
						OnNotInitialized ();

						Debug.Log ("OnNotInitialized");
					}
					return;
				}

				Debug.Log ("ShowLeaderBoardsUI");

				GooglePlayManager.Instance.ShowLeaderBoardsUI();

			}catch(System.Exception err){
				Debug.LogError (err);
			}
		}

		public void ShowLeaderboard(string id)
		{
			try {

				if (!IsInitialized) {
					if (OnNotInitialized != null) {
						OnNotInitialized ();
					}
					return;
				}


			}catch(System.Exception err){
				Debug.LogError (err);
			}
		}

		public void ShowAchievements()
		{
			try {
				if(!IsInitialized)
				{
					if(OnNotInitialized != null)
					{
						OnNotInitialized();
					}
					return;
				}

				GooglePlayManager.Instance.ShowAchievementsUI();
			}catch(System.Exception err){
				Debug.LogError (err);
			}
		}

		/// <summary>
		/// Submits the score to the board named by leaderboardId. The log line runs only if
		/// SubmitScore returns without throwing.
		/// </summary>
		public void UpdateLeaderboard(long score, string leaderboardId)
		{
			try {
				if(!IsInitialized)
				{
					if(OnNotInitialized != null)
					{
						OnNotInitialized();
					}
					return;
				}

				GooglePlayManager.Instance.SubmitScore(leaderboardId, score);
				Debug.Log ("UPDATE LEADERBOARD - " + leaderboardId);
			}catch(System.Exception err){
				Debug.LogError (err);
			}
		}

		public void SetAchievement(string achievementId)
		{
			try {

				if(!IsInitialized)
				{
					if(OnNotInitialized != null)
					{
						OnNotInitialized();
					}
					return;
				}

				Debug.Log("Android - SetAchievement - " + achievementId);

				GooglePlayManager.Instance.UnlockAchievement(achievementId);
			}catch(System.Exception err){
				Debug.LogError (err);
			}
		}

		public void ResetAchievement(string achievementId)
		{
			try {
				if(!IsInitialized)
				{
					if(OnNotInitialized != null)
					{
						OnNotInitialized();
					}
					return;
				}

				GooglePlayManager.Instance.ResetAchievement(achievementId);
			}catch(System.Exception err){
				Debug.LogError (err);
			}
		}

		/// <summary>
		/// Same guard as the other actions: resetting happens only while the connection reports
		/// connected.
		/// </summary>
		public void ResetAchievements()
		{
			try {
				if(!IsInitialized)
				{
					if(OnNotInitialized != null)
					{
						OnNotInitialized();
					}
					return;
				}

				GooglePlayManager.Instance.ResetAllAchievements();
			}catch(System.Exception err){
				Debug.LogError (err);
			}
		}

		private void SetupIOSAchievements(string[] achievements)
		{
			try {

				foreach(string ach in achievements)
				{
					GameCenterManager.RegisterAchievement(ach);
				}

			}catch(System.Exception err){
				Debug.LogError (err);
			}
		}

		/// <summary>
		/// One-shot result handler that unsubscribes itself first, so a later Initialize must
		/// subscribe it again. Success needs a non-null result with IsSuccess and code SUCCESS.
		/// Otherwise CANCELED raises OnInitializationCanceled and any other code raises
		/// OnInitializationError.
		/// </summary>
		private void OnAuthFinished (GooglePlayConnectionResult res) {
			Debug.Log ("Android - OnAuthFinished");
			GooglePlayConnection.ActionConnectionResultReceived -= OnAuthFinished;

			try {

				initializing = false;

				if (res != null && res.IsSuccess && res.code == GP_ConnectionResultCode.SUCCESS) {

					initialized = true;

					if (OnInitialized != null) {
						OnInitialized ();
					}
					Debug.Log("GPServices connected");
					Debug.Log(res.code.ToString());

				} else {

					if (res.code == GP_ConnectionResultCode.CANCELED) {

						initialized = false;

						if (OnInitializationCanceled != null) {
							OnInitializationCanceled ();
						}
						Debug.Log("GPServices canceled");
						Debug.Log(res.code.ToString());

					} else {

						initialized = false;

						if (OnInitializationError != null) {
							OnInitializationError ();
						}
						Debug.Log("GPServices connection failed");
						Debug.Log(res.code.ToString());
					}
				}

			}catch(System.Exception err){
				Debug.LogError (err);
			}
		}
	}
}
