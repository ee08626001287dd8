using UnityEngine;

public class GoogleAnalyticsSingletone : MonoBehaviour {
	private static GoogleAnalyticsV4 instance;

	public GoogleAnalyticsV4 GoogleAnalytics;

	/// <summary>
	/// Gets the instance.
	/// </summary>

	public static GoogleAnalyticsV4 Instance {
		get { return instance; }
	}

	/// <summary>
	/// That is where we get GoogleAnalytics instance.
	/// </summary>

	void Awake () {
		if (instance == null) {
			instance = GetComponent<GoogleAnalyticsV4> ();
		} else if (instance != null) {
			Destroy (this.gameObject);
		}

		DontDestroyOnLoad (this.gameObject);
	}
}
