// Stand-in for the Google Play game services plug-in (GooglePlayConnection, GooglePlayManager): signs in when the device is reachable, logs leaderboard and achievement calls.
using System;
using UnityEngine;

public enum GP_ConnectionResultCode {
	SUCCESS = 0,
	NETWORK_ERROR = 7,
	CANCELED = 13
}

public class GooglePlayConnectionResult {
	public GP_ConnectionResultCode code;

	public GooglePlayConnectionResult(GP_ConnectionResultCode code) {
		this.code = code;
	}

	public bool IsSuccess { get { return code == GP_ConnectionResultCode.SUCCESS; } }
}

public class GooglePlayConnection {
	public static Action<GooglePlayConnectionResult> ActionConnectionResultReceived;

	private static GooglePlayConnection instance;
	private bool connected;

	static GooglePlayConnection() {
		Host.Resetting += () => {
			instance = null;
			ActionConnectionResultReceived = null;
		};
	}

	public static GooglePlayConnection Instance {
		get {
			if (instance == null) {
				instance = new GooglePlayConnection();
			}
			return instance;
		}
	}

	public bool IsConnected { get { return connected; } }

	public void Connect() {
		Host.NextFrame(() => {
			connected = Application.internetReachability != NetworkReachability.NotReachable;
			GooglePlayConnectionResult result = new GooglePlayConnectionResult(connected ? GP_ConnectionResultCode.SUCCESS : GP_ConnectionResultCode.NETWORK_ERROR);
			Debug.Log("Google Play: connect, " + result.code);
			if (ActionConnectionResultReceived != null) {
				ActionConnectionResultReceived(result);
			}
		});
	}
}

public class GooglePlayManager {
	private static GooglePlayManager instance;

	public static GooglePlayManager Instance {
		get {
			if (instance == null) {
				instance = new GooglePlayManager();
			}
			return instance;
		}
	}

	/// <summary>
	/// Only logs; no leaderboard or achievement screen opens, unlike the plug-in.
	/// </summary>
	public void ShowLeaderBoardsUI() {
		Debug.Log("Google Play: show leaderboards");
	}

	public void ShowAchievementsUI() {
		Debug.Log("Google Play: show achievements");
	}

	/// <summary>
	/// Scores and the achievement changes below are only logged and never reach Google Play, as
	/// they would through the plug-in.
	/// </summary>
	public void SubmitScore(string leaderboardId, long score) {
		Debug.Log("Google Play: submit score " + score + " to " + leaderboardId);
	}

	public void UnlockAchievement(string achievementId) {
		Debug.Log("Google Play: unlock achievement " + achievementId);
	}

	public void ResetAchievement(string achievementId) {
		Debug.Log("Google Play: reset achievement " + achievementId);
	}

	public void ResetAllAchievements() {
		Debug.Log("Google Play: reset all achievements");
	}
}
