// Stand-in for the Appodeal ads plug-in (AppodealAds.Unity.Api, AppodealAds.Unity.Common): there
// is no ad network here, so showing an ad tells its listener that it loaded and was shown.
using UnityEngine;

namespace AppodealAds.Unity.Common {

	public interface IBannerAdListener {
		void onBannerLoaded();
		void onBannerFailedToLoad();
		void onBannerShown();
		void onBannerClicked();
	}

	public interface IInterstitialAdListener {
		void onInterstitialLoaded();
		void onInterstitialFailedToLoad();
		void onInterstitialShown();
		void onInterstitialClosed();
		void onInterstitialClicked();
	}

	public interface IVideoAdListener {
		void onVideoLoaded();
		void onVideoFailedToLoad();
		void onVideoShown();
		void onVideoClosed();
		void onVideoFinished();
	}
}

namespace AppodealAds.Unity.Api {
	using AppodealAds.Unity.Common;

	public class Appodeal {
		public const int INTERSTITIAL = 3;
		public const int VIDEO = 2;
		const int BANNER = 8;

		static IBannerAdListener bannerListener;
		static IInterstitialAdListener interstitialListener;
		static IVideoAdListener videoListener;

		/// <summary>
		/// The flag is ignored.
		/// </summary>
		public static void setLogging(bool logging) {
		}

		public static void initialize(string appKey, int adTypes) {
			Debug.Log("Appodeal initialized: " + appKey + " types " + adTypes);
		}

		public static void setBannerCallbacks(IBannerAdListener listener) {
			bannerListener = listener;
		}

		public static void setInterstitialCallbacks(IInterstitialAdListener listener) {
			interstitialListener = listener;
		}

		public static void setVideoCallbacks(IVideoAdListener listener) {
			videoListener = listener;
		}

		/// <summary>
		/// Returns true for any type, even one with no case here, unlike the plug-in, which reports
		/// whether an ad was shown.
		/// </summary>
		public static bool show(int adTypes) {
			Debug.Log("Appodeal shows type " + adTypes);
			switch (adTypes) {
			case BANNER:
				bannerListener.onBannerLoaded();
				bannerListener.onBannerShown();
				break;
			case INTERSTITIAL:
				interstitialListener.onInterstitialLoaded();
				interstitialListener.onInterstitialShown();
				break;
			case VIDEO:
				videoListener.onVideoLoaded();
				videoListener.onVideoShown();
				break;
			}
			return true;
		}
	}
}
