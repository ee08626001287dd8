// Stand-in for the OneSignal push plug-in: initialisation is logged; no notification arrives.
public class OSNotificationOpenedResult {
}

public static class OneSignal {
	public delegate void NotificationOpened(OSNotificationOpenedResult result);

	public class Builder {
		internal string appId;
		private NotificationOpened notificationOpened;

		public Builder HandleNotificationOpened(NotificationOpened handler) {
			// Never called here; OneSignal calls it when a notification opens.
			notificationOpened = handler;
			return this;
		}

		public void EndInit() {
			UnityEngine.Debug.Log("OneSignal: initialized " + appId);
		}
	}

	public static Builder StartInit(string appId, string googleProjectNumber) {
		return new Builder { appId = appId };
	}
}
