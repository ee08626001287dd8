// Stand-in for Unity Ads (UnityEngine.Advertisements): ready after Initialize; Show reports the result on the next frame.
using System;

namespace UnityEngine.Advertisements {
	public enum ShowResult {
		Failed,
		Skipped,
		Finished
	}

	public class ShowOptions {
		public Action<ShowResult> resultCallback { get; set; }
	}

	public static class Advertisement {
		private static bool initialized;

		static Advertisement() {
			Host.Resetting += () => initialized = false;
		}

		public static void Initialize(string gameId, bool testMode) {
			Debug.Log("Ads: initialize " + gameId);
			initialized = true;
		}

		public static bool IsReady() {
			return initialized;
		}

		public static bool IsReady(string placementId) {
			return initialized;
		}

		public static void Show(string placementId, ShowOptions options) {
			// Always Finished once initialized and never Skipped, whereas real Unity Ads reports
			// Skipped when the viewer skips.
			ShowResult result = IsReady(placementId) ? ShowResult.Finished : ShowResult.Failed;
			Debug.Log("Ads: show " + placementId + ", " + result);
			Host.NextFrame(() => {
				if (options != null && options.resultCallback != null) {
					options.resultCallback(result);
				}
			});
		}
	}
}
