/*
 * Runs the menu scene: buttons play a click animation and either open the homeUrl page or fade to
 * one of three game scenes, while Start loads Config and fetches a remote JSON config. ParseAnswer
 * runs only when that fetch succeeds and picks ads from the config and a counter kept in
 * PlayerPrefs. It shows the banner whenever it is enabled, but full-screen ads only when the
 * counter modulo a limit equals 1. AdMob ads go through the Google Mobile Ads API with logging
 * handlers, while Appodeal ads are initialized and shown directly and report back to this class's
 * listener methods.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using UnityEngine;

using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using GoogleMobileAds;
using GoogleMobileAds.Api;

using AppodealAds.Unity.Api;
using AppodealAds.Unity.Common;





public class Menu : MonoBehaviour, IBannerAdListener, IInterstitialAdListener, IVideoAdListener {
	
	/// <summary>
	/// Ad type value passed to Appodeal for both initialize and show of the banner.
	/// </summary>
	private const int AppodealBanner = 8;

	/// <summary>
	/// Static so that a later menu start can find and destroy the banner made by an earlier one.
	/// </summary>
	private static BannerView bannerView;
	private InterstitialAd interstitial;
	private AudioSource audio;
	private bool fail_interstitial, fail_video;

	private string adMobID1 = string.Empty;
	private string adMobID2 = string.Empty;
	private string appKey = string.Empty;
	private string testDeviceID = string.Empty;

	int adCounter;
	/// <summary>
	/// True while an AdMob interstitial is wanted but has not yet been shown.
	/// </summary>
	bool showAdmobInterstitial;


	private static Dictionary<string, int> bw;


	// Called only once when app was started
	void Start () {
		Debug.Log("call Start");

		Config.load();
		
		adMobID1 = Config.get("adMobID1");
		adMobID2 = Config.get("adMobID2");
		appKey = Config.get("AppodealAppKey");
		testDeviceID = Config.get("testDeviceID");

		// The request completes asynchronously, so ads are decided later in ParseAnswer, and its
		// remote IDs replace the ones read just above.
		LoadExtConfig();

		audio = GetComponent<AudioSource> ();
	}


	void OnApplicationQuit () {
		Debug.Log("call OnApplicationQuit");
		// Resetting the counter on quit makes the next launch count from 0 again.
		PlayerPrefs.SetInt("adCounter",0);
	}


	// Every frame
	void OnGUI () {
	}
	
	// Update is called once per frame
	void Update () {
	}



	public void onLogoClick(GameObject o) {
		Debug.Log("call onLogoClick");
		o.transform.GetComponent<Animation>().Play("ButtonClick");
		Application.OpenURL(Config.get("homeUrl"));
	}

	/// <summary>
	/// Plays the click animation on the object found by the button's name, then fades over 6 s to
	/// the scene mapped from that name.
	/// </summary>
	public void onNaviClick(GameObject o) {
		Debug.Log("call onNaviClick " + o.name);
		GameObject go = GameObject.Find(o.name);
		go.transform.GetComponent<Animation>().Play("ButtonClick");
		string sceneName = string.Empty;
		switch(o.name) {
			case "lishniy": sceneName = "Lishnee"; break;
			case "cepochki": sceneName = "Cepochki"; break;
			case "pari": sceneName = "Pari"; break;
		}
		Initiate.Fade(sceneName, Color.black, 6f);
	}
		

	
	void LoadExtConfig() {
		string url = Config.get("cfgUrl");
		Debug.Log("Get url: " + url);
		WWW www = new WWW(url);
		StartCoroutine(WaitForRequest(www, ParseAnswer));
	}



	/// <summary>
	/// Yielding the WWW object suspends the coroutine until the download finishes. The callback
	/// runs only when there is no error and the text is not empty, and the request is disposed
	/// either way.
	/// </summary>
	IEnumerator WaitForRequest(WWW www, Action<string> callback) {
		Debug.Log("call WaitForRequest");
		yield return www;

		if (www.error == null  &&  www.text != string.Empty) {
			callback(www.text);
		} else{
			Debug.Log("Error: " + www.error);
		}
		www.Dispose();
	}



	void ParseAnswer(string s) {
		Debug.Log("call ParseAnswer");
		Debug.Log("Server config: " + s);
		JSONObject json = new JSONObject (s);
		int appAdCounterLimit = 2;

		adCounter = PlayerPrefs.GetInt("adCounter",0);
		if(json.GetField("adCounter") != null) {
			if(json.GetField("adCounter").i > 0) {
				appAdCounterLimit = (int)json.GetField("adCounter").i;
			} 
		}
		// The limit variable is reused to hold the remainder. For example, a stored counter of 4
		// with a remote adCounter of 3 gives 4 % 3 = 1, so full-screen ads may show and 5 is
		// saved. With the default limit of 2, they show only when the stored counter is odd, and a
		// remote value of 0 or less keeps that default.
		appAdCounterLimit = adCounter%appAdCounterLimit;

		// A remote testDeviceID replaces the local one before createAdRequest builds any request.
		if(json.GetField("testDeviceID") != null) {
			testDeviceID = json.GetField("testDeviceID").str;
		}

		Debug.Log("Flag2: " + appAdCounterLimit);
		if(json.GetField("banner").GetField("enabled").b) {
			adMobID1 = json.GetField("banner").GetField("adMobId").str;
			RequestBanner();
			bannerView.Show();
		}

		// The flag lets HandleInterstitialLoaded or the polling coroutine, whichever comes first,
		// show the ad once it loads.
		if(json.GetField("interstitial").GetField("enabled").b && appAdCounterLimit==1) {
			adMobID2 = json.GetField("interstitial").GetField("adMobId").str;
			showAdmobInterstitial = true;
			RequestInterstitial();
			StartCoroutine(GoogleShowAdWhenReady(interstitial));
		} else {
			showAdmobInterstitial = false;
		}

		// -1 means no mixing, so each enabled full-screen type may show. When interstitial, video
		// and mixFullAdd are all set, the value becomes 0 or 1 at random, and only the
		// interstitial (0) or only the video (1) is shown.
		int appodealAndFull = -1;
		if(json.GetField("appodeal").GetField("enabled").b) {

			Debug.Log("Appodeal ads enabled!");
			appKey = json.GetField("appodeal").GetField("appKey").str;

			Appodeal.setLogging(true);

			if(json.GetField("appodeal").GetField("banner").b) {
				Debug.Log("Show appodeal banner");
				Appodeal.initialize(appKey, AppodealBanner);
				Appodeal.setBannerCallbacks(this);
				Appodeal.show(AppodealBanner);

			}

			if(json.GetField("appodeal").GetField("interstitial").b && json.GetField("appodeal").GetField("video").b && json.GetField("appodeal").GetField("mixFullAdd").b) {
				appodealAndFull = UnityEngine.Random.Range(0,2);
			}

			if(json.GetField("appodeal").GetField("interstitial").b) {
				if(appodealAndFull < 0 || appodealAndFull==0) {
					if(appAdCounterLimit==1) {
						Debug.Log("Show appodeal interstitial");
						Appodeal.initialize(appKey, Appodeal.INTERSTITIAL);
						Appodeal.setInterstitialCallbacks(this);
						Appodeal.show(Appodeal.INTERSTITIAL);
					}
				}
			}

			if(json.GetField("appodeal").GetField("video").b) {
				if(appodealAndFull < 0 || appodealAndFull==1) {
					if(appAdCounterLimit==1) {
						Debug.Log("Show appodeal video");
						Appodeal.initialize(appKey, Appodeal.VIDEO);
						Appodeal.setVideoCallbacks(this);
						Appodeal.show(Appodeal.VIDEO);
					}
				}
			}


		}

		// The counter is saved only after a successful fetch, because this method is only run from
		// WaitForRequest's success branch.
		PlayerPrefs.SetInt("adCounter",adCounter+1);
	}



	/// <summary>
	/// Always loads Sounds/crystal onto this object's AudioSource; filename is only logged.
	/// </summary>
	void PlayAudioFile(string filename) {
		Debug.Log("call PlayAudioFile:" + filename);

		AudioClip clip = Resources.Load("Sounds/crystal", typeof(AudioClip)) as AudioClip;
		audio.clip = clip;
		audio.Play ();
		Debug.Log("CLIP NAME:" + audio.clip.name);

	}


	public void onBannerLoaded(){
		print("Banner loaded");
	}
	public void onBannerFailedToLoad(){
		print("Banner failed");
	}
	public void onBannerShown(){
		print("Banner opened");
	}
	public void onBannerClicked(){
		print("banner clicked");
	}
	
	public void onInterstitialLoaded(){
		print("Interstitial loaded");
	}
	/// <summary>
	/// The two failure callbacks set fail_interstitial and fail_video; the other listener methods
	/// only log.
	/// </summary>
	public void onInterstitialFailedToLoad(){
		print("Interstitial failed");
		fail_interstitial = true;
	}
	public void onInterstitialShown(){
		print("Interstitial opened");
	}
	public void onInterstitialClosed(){
		print("Interstitial closed");
	}
	public void onInterstitialClicked(){
		print("Interstitial clicked");
	}
	
	public void onVideoLoaded(){
		print("Video loaded");
	}
	public void onVideoFailedToLoad(){
		print("Video failed");
		fail_video = true;
	}
	public void onVideoShown(){
		print("Video opened");
	}
	public void onVideoClosed(){
		print("Video closed");
	}
	public void onVideoFinished(){
		print("Video finished");
	}





	/// <summary>
	/// Builds a smart-size banner anchored at the bottom for adMobID1, wires the logging handlers
	/// and starts loading. ParseAnswer calls Show right after this returns.
	/// </summary>
	private void RequestBanner() {
		Debug.Log("call RequestBanner");

		string adUnitId = adMobID1;

    	Debug.Log("adUnitId: " + adUnitId);

		// The banner outlives the menu scene; the one from an earlier menu start is destroyed first.
		if(bannerView != null) {
			bannerView.Destroy();
		}
		bannerView = new BannerView(adUnitId, AdSize.SmartBanner, AdPosition.Bottom);
		
		// Called when an ad request has successfully loaded.
		bannerView.AdLoaded += HandleAdLoaded;
		// Called when an ad request failed to load.
		bannerView.AdFailedToLoad += HandleAdFailedToLoad;
		// Called when an ad is clicked.
		bannerView.AdOpened += HandleAdOpened;
		// Called when the user returned from the app after an ad click.
		bannerView.AdClosing += HandleAdClosing;
		bannerView.AdClosed += HandleAdClosed;
		bannerView.AdLeftApplication += HandleAdLeftApplication;

		AdRequest request = createAdRequest();

		bannerView.LoadAd(request);
	}

	/// <summary>
	/// Creates a new interstitial for adMobID2 on each call and starts loading it. The Loaded
	/// handler shows it at once if showAdmobInterstitial is still set.
	/// </summary>
	private void RequestInterstitial() {
		Debug.Log("call RequestInterstitial");

       string adUnitId = adMobID2;
       Debug.Log("adUnitId:" + adUnitId);

		
		interstitial = new InterstitialAd(adUnitId);

		// Called when an ad request has successfully loaded.
		interstitial.AdLoaded += HandleInterstitialLoaded;
		// Called when an ad request failed to load.
		interstitial.AdFailedToLoad += HandleInterstitialFailedToLoad;
		// Called when an ad is shown.
		interstitial.AdOpened += HandleInterstitialOpened;
		// Called when the ad is closed.
		interstitial.AdClosing += HandleInterstitialClosing;
		interstitial.AdClosed += HandleInterstitialClosed;
		// Called when the ad click caused the user to leave the application.
		interstitial.AdLeftApplication += HandleInterstitialLeftApplication;

		GoogleMobileAdsDemoHandler googleMobileAdsDemoHandler = new GoogleMobileAdsDemoHandler();
		interstitial.SetInAppPurchaseHandler(googleMobileAdsDemoHandler);

		AdRequest request = createAdRequest();

		// Load the interstitial with the request.
		interstitial.LoadAd(request);
	}

	
	/// <summary>
	/// Every request registers the simulator as a test device, plus testDeviceID when it is not
	/// empty.
	/// </summary>
	private AdRequest createAdRequest() {
		Debug.Log("call createAdRequest");

		var adRequestBuilder = new AdRequest.Builder()
                .AddTestDevice(AdRequest.TestDeviceSimulator);
        if(testDeviceID != string.Empty) {
        	adRequestBuilder.AddTestDevice(testDeviceID);
        }
        return adRequestBuilder.Build();
	}

    private void ShowInterstitial()
    {
    	Debug.Log("call ShowInterstitial");
         if (interstitial.IsLoaded())
        {
        	Debug.Log("Show Interstitial");
            interstitial.Show();
        }
        else
        {
            MonoBehaviour.print("Interstitial is not ready yet.");
        }
    }



    IEnumerator GoogleShowAdWhenReady(InterstitialAd interstitial) {
    	Debug.Log("call GoogleShowAdWhenReady");
	   // Polls once per frame until the interstitial reports loaded or HandleInterstitialLoaded has
	   // shown it; if it never loads, this loop never ends.
	   while (showAdmobInterstitial && !interstitial.IsLoaded()) {
	     yield return null;
	   }
	   // If the flag is still true here, the Loaded handler has not shown the ad, so this
	   // coroutine shows it and clears the flag to prevent a second show.
	   if(showAdmobInterstitial) {
	     showAdmobInterstitial = false;
	     interstitial.Show();
	   }
 	}












	public void HandleAdLoaded(object sender, EventArgs args)
	{
		MonoBehaviour.print("HandleAdLoaded event received.");
	}

	/// <summary>
	/// The banner event handlers only log; the failure handler includes the message passed with the
	/// event.
	/// </summary>
	public void HandleAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
	{
		MonoBehaviour.print("HandleFailedToReceiveAd event received with message: "
				+ args.Message);
	}

	public void HandleAdOpened(object sender, EventArgs args)
	{
		MonoBehaviour.print("HandleAdOpened event received");
	}

	void HandleAdClosing(object sender, EventArgs args)
	{
		MonoBehaviour.print("HandleAdClosing event received");
	}

	public void HandleAdClosed(object sender, EventArgs args)
	{
		MonoBehaviour.print("HandleAdClosed event received");
	}

	public void HandleAdLeftApplication(object sender, EventArgs args)
	{
		MonoBehaviour.print("HandleAdLeftApplication event received");
	}





	/// <summary>
	/// Clearing the flag first also ends the polling loop in GoogleShowAdWhenReady without a second
	/// Show.
	/// </summary>
	public void HandleInterstitialLoaded(object sender, EventArgs args)
	{
		MonoBehaviour.print("HandleInterstitialLoaded event received.");
		if(showAdmobInterstitial) {
			showAdmobInterstitial = false;
			ShowInterstitial();
		}
	}

	public void HandleInterstitialFailedToLoad(object sender, AdFailedToLoadEventArgs args)
	{
		MonoBehaviour.print("HandleInterstitialFailedToLoad event received with message: "
				+ args.Message);
	}

	public void HandleInterstitialOpened(object sender, EventArgs args)
	{
		MonoBehaviour.print("HandleInterstitialOpened event received");
	}

	void HandleInterstitialClosing(object sender, EventArgs args)
	{
		MonoBehaviour.print("HandleInterstitialClosing event received");
	}

	public void HandleInterstitialClosed(object sender, EventArgs args)
	{
		MonoBehaviour.print("HandleInterstitialClosed event received");
	}

	public void HandleInterstitialLeftApplication(object sender, EventArgs args)
	{
		MonoBehaviour.print("HandleInterstitialLeftApplication event received");
	}








}
