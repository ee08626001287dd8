// Stand-in for the iOS native plug-in's StoreKit results (SA.*) and GameCenterManager: they only need to compile; the iOS branches are not taken on Android.
namespace SA.Common.Models {
	public class Error {
		public int Code;
		public string Message;
	}

	public class Result {
		public Error Error;

		public bool HasError { get { return Error != null; } }
		public bool IsSucceeded { get { return Error == null; } }
	}
}

namespace SA.IOSNative.StoreKit {
	public enum PurchaseState {
		Purchased,
		Restored,
		Deferred,
		Failed
	}

	public class PurchaseResult : SA.Common.Models.Result {
		public PurchaseState State;
	}

	public class RestoreResult : SA.Common.Models.Result {
	}
}

public class GameCenterManager {
	public static void RegisterAchievement(string achievementId) {
	}
}
