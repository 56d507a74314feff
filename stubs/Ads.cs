// Stand-in for the two ad services, Unity Ads and the Appnext SDK: no ad is shown, only which one would be is printed.
namespace UnityEngine.Advertisements {
	public static class Advertisement {
		public static void Initialize(string gameId) {
			Debug.Log("[Unity Ads] initialised for " + gameId);
		}

		public static void Show() {
			Debug.Log("[Unity Ads] video ad");
		}
	}
}

public static class appnextAndroid {
	public static void showPopupInActivity(string placementId) {
		UnityEngine.Debug.Log("[Appnext] popup ad for " + placementId);
	}
}
