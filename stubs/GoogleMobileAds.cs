// Stand-in for the Google Mobile Ads plug-in (GoogleMobileAds, GoogleMobileAds.Api): there is no
// ad network here, so an ad loads at once and showing it prints a line.
using System;
using UnityEngine;

// No ad network here fails, opens, closes or leaves: those events are never raised.
#pragma warning disable CS0067

namespace GoogleMobileAds {
	// The in-app purchase handler that the Menu hands to the interstitial.
	public class GoogleMobileAdsDemoHandler {
	}
}

namespace GoogleMobileAds.Api {

	public enum AdPosition { Bottom }

	public class AdSize {
		public static readonly AdSize SmartBanner = new AdSize();
	}

	public class AdRequest {
		public const string TestDeviceSimulator = "SIMULATOR";

		public class Builder {
			public Builder AddTestDevice(string deviceId) {
				return this;
			}

			public AdRequest Build() {
				return new AdRequest();
			}
		}
	}

	public class AdFailedToLoadEventArgs : EventArgs {
		public string Message;
	}

	public class BannerView {
		string adUnitId;
		public event EventHandler<EventArgs> AdLoaded, AdOpened, AdClosing, AdClosed, AdLeftApplication;
		public event EventHandler<AdFailedToLoadEventArgs> AdFailedToLoad;

		public BannerView(string adUnitId, AdSize adSize, AdPosition position) {
			this.adUnitId = adUnitId;
		}

		public void LoadAd(AdRequest request) {
			AdLoaded?.Invoke(this, EventArgs.Empty);
		}

		public void Show() {
			Debug.Log("AdMob banner shown: " + adUnitId);
		}

		public void Destroy() {
			Debug.Log("AdMob banner destroyed: " + adUnitId);
		}
	}

	public class InterstitialAd {
		string adUnitId;
		bool loaded;
		public event EventHandler<EventArgs> AdLoaded, AdOpened, AdClosing, AdClosed, AdLeftApplication;
		public event EventHandler<AdFailedToLoadEventArgs> AdFailedToLoad;

		public InterstitialAd(string adUnitId) {
			this.adUnitId = adUnitId;
		}

		public void SetInAppPurchaseHandler(GoogleMobileAdsDemoHandler handler) {
		}

		public void LoadAd(AdRequest request) {
			loaded = true;
			AdLoaded?.Invoke(this, EventArgs.Empty);
		}

		public bool IsLoaded() {
			return loaded;
		}

		// An interstitial shows once; it must be loaded again to show again.
		public void Show() {
			loaded = false;
			Debug.Log("AdMob interstitial shown: " + adUnitId);
		}
	}
}
