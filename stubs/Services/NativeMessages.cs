// Stand-in for the native message box plug-ins (AndroidMessage, IOSNativePopUpManager): the message is logged.
using UnityEngine;

public class AndroidMessage {
	public static void Create(string title, string message) {
		Debug.Log("Android message: " + title + ": " + message);
	}
}

public class IOSNativePopUpManager {
	public static void showMessage(string title, string message) {
		Debug.Log("iOS message: " + title + ": " + message);
	}
}
