/*
 * A MonoBehaviour that decides every frame whether a promotional home screen button should be
 * visible, and drives the button's whole lifecycle. Update calls SetButtonVisibility, which weighs
 * network reachability, a PlayerPrefs setting, the static Show/Hide flag and whether the button is
 * already showing. ShowButton then reuses the created button, builds one from cachedParams, or
 * starts the download chain. That chain runs DownloadConfigurationData, then ParseResponse to fill
 * cachedParams from JSON, then DownloadImageData, which adds the texture and calls
 * CreateAndShowButton. cachedParams and the Show/Hide flag are static, so every instance shares
 * them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MiniJSON;
using TBGrowTool;

/// Loads the button configuration from the home screen button service, downloads its texture
/// and shows or hides the button depending on network access, the cross promotion setting and Show()/Hide().
public class TBHomeScreenButton : MonoBehaviour {
	private string homeScreenButtonServiceBaseURL = "https://homescreen.draletra.example/v1/button";
	
	private string bundleId;
	
	private GameObject homeScreenButton;
	private TBHomeScreenButtonBehaviour homeScreenButtonScript;
	
	private bool loadingStarted = false;
	private bool buttonIsShowing = false;
	
	/// <summary>
	/// Static, so a later instance can build the button straight from these values without sending
	/// a new request.
	/// </summary>
	private static TBHomeScreenButtonParams cachedParams;
	/// <summary>
	/// Starts false, so nothing appears until Show is called.
	/// </summary>
	private static bool shouldShowButton = false;
	
	public TBHomeScreenButton() {
	}
	
	public static void Show() {
		shouldShowButton = true;
	}
	
	public static void Hide() {
		shouldShowButton = false;
	}
	
	void Start() {
		SuperProperties.Add("Android Kit Version", "0.1");
		SuperProperties.Add("Homescreen News Version", "0.1");
		
		// Unity runs Start before the first Update, so bundleId is set before CreateRequestURL can
		// read it; if it cannot be found, the request carries an empty bundleId.
		bundleId = GetBundleIdFromApplicationDataPath();
		if(bundleId == null) {
			bundleId = string.Empty;
			Debug.Log("*** Error: TBHomeScreenButton.cs Bundle Id is null ***");
		}
	}
	
	void Update() {
		SetButtonVisibility();
	}
	
	public string HomeScreenButtonServiceBaseURL {
		get {return homeScreenButtonServiceBaseURL;}
		set {homeScreenButtonServiceBaseURL = value;}
	}
	
	private void SetButtonVisibility() {
		// The show branch needs all three conditions to hold, while any single failing condition
		// hides the button; each branch also checks ButtonIsShowing, so Show/Hide fire once per
		// change instead of every frame.
		if(  WeHaveInternetAccess() 
			 && ShowButtonSettingIsOn() 
			 && ShouldShowButton() 
			 && !ButtonIsShowing() ) 
		{
			ShowButton();
		} else if( !ShowButtonSettingIsOn() && ButtonIsShowing() ) {
			HideButton();
		} else if( !ShouldShowButton() && ButtonIsShowing() ) {
			HideButton();
		} else if( !WeHaveInternetAccess() && ButtonIsShowing() ) {
			HideButton();
		}
	}
	
	private void ShowButton() {
		// Set before loading finishes, so later frames skip ShowButton while the download runs;
		// CreateAndShowButton shows the button itself when it completes.
		buttonIsShowing = true;
		if( ButtonFullyLoaded() ) {
			homeScreenButtonScript.ShowButton();
		} else if ( cachedParams != null ) {
			CreateAndShowButton();
		} else if( cachedParams == null && !ButtonLoadingStarted() ) { 
			LoadAndShowButton();
		}
	}
	
	private void HideButton() {
		// Before the button exists nothing is hidden, and buttonIsShowing stays true.
		if( ButtonFullyLoaded() ) {
			buttonIsShowing = false;
			homeScreenButtonScript.HideButton();
		}
	}
	
	private void LoadAndShowButton() {
		loadingStarted = true;
		StartCoroutine( DownloadConfigurationData() );
	}
	
	private IEnumerator DownloadConfigurationData() {
		string url = CreateRequestURL();
		WWW www = new WWW( url );	
		// The coroutine resumes only once the request has finished, with either a response or an
		// error.
		yield return www;
		if( RequestWasSuccessful(www) && www.text != null ) {
			ParseResponse( www.text );
		}
	}
	
	private IEnumerator DownloadImageData(string url) {
		WWW www = new WWW( url );	
		yield return www;
		// cachedParams was filled by ParseResponse just before this coroutine was started.
		if( RequestWasSuccessful(www) && null != www.texture ) {
			cachedParams.texture = www.texture;
			CreateAndShowButton();
		} else {
			// Nothing stays cached after a failed fetch, so the next button fetches again.
			cachedParams = null;
		}
	}
	
	private string CreateRequestURL() {
		// Each value is escaped on its own, so spaces or symbols in it cannot break the query
		// string.
		string platform = WWW.EscapeURL( SystemInfo.operatingSystem );
		// Concatenating with an empty string turns the number into text, e.g. a width of 1280
		// becomes "1280".
		string screenWidth = WWW.EscapeURL( "" + Screen.width );
		string screenHeight = WWW.EscapeURL( "" + Screen.height );
		string screenDPI = WWW.EscapeURL( "" + Screen.dpi );
		string language = WWW.EscapeURL( Application.systemLanguage.ToString() );
		string bundleIdParam = WWW.EscapeURL( bundleId );
		string installedApps = WWW.EscapeURL( GetInstalledDraleTraApps() );
		
		string requestUrl = HomeScreenButtonServiceBaseURL
			+ "?bundleId=" + bundleIdParam
			+ "&platform=" + platform
			+ "&language=" + language
			+ "&screenWidth=" + screenWidth
			+ "&screenHeight=" + screenHeight
			+ "&screenDPI=" + screenDPI
			+ "&installedApps=" + installedApps;
		
		Debug.Log ("@@@ REQUEST: " + requestUrl);
		return requestUrl;
	}

	private string GetInstalledDraleTraApps()
	{
		// Calls an Android Java class through JNI, so this only works on Android; using disposes
		// the Java object reference after the call.
		using (AndroidJavaObject plugin = new AndroidJavaObject ("com.draletra.plugin.AppInfo")) {
			return plugin.Call<string>("getInstalledDraleTraApps");
		}
	}
	
	private void ParseResponse(string response) {
		try {
			// If the top-level JSON is not an object, the as cast gives null and the first
			// ContainsKey throws; the catch below then clears cachedParams.
			Dictionary<string, object> dict = Json.Deserialize( response ) as Dictionary<string, object>;
		
			// Create temp parameters
			cachedParams = new TBHomeScreenButtonParams();	
			
			cachedParams.originX = GetFloatParam(dict, "originX");
			cachedParams.originY = GetFloatParam(dict, "originY");
			cachedParams.textureX = GetFloatParam(dict, "textureX");
			cachedParams.textureY = GetFloatParam(dict, "textureY");
			cachedParams.textureWidth = GetFloatParam(dict, "textureWidth");
			cachedParams.textureHeight = GetFloatParam(dict, "textureHeight");
			
			cachedParams.targetURL = GetStringParam(dict, "targetURL");
			cachedParams.targetName = GetStringParam(dict, "targetName");
			cachedParams.browserType = GetStringParam(dict, "browserType");
			cachedParams.showParentalLock = GetBooleanParamForParentalLock(dict, "showParentalLock");
			cachedParams.animationType = GetStringParam(dict, "animationType");
			
			// The texture URL is not stored in the params; it is only used to start the image
			// download.
			string textureUrl = GetStringParam(dict, "textureURL");
			// Start image download coroutine
			StartCoroutine( DownloadImageData(textureUrl) );
		
		} catch( Exception e ) {
			Debug.Log("TBHomeScreenButtonLoader: Error parsing JSON response: " + e);
			cachedParams = null;
		}
	}
	
	private void CreateAndShowButton() {
		try {
			// Create button and setup texture
			homeScreenButton = new GameObject("HomeScreenButtonObject");
			homeScreenButton.AddComponent("GUITexture");
	
			// Initially hide button
			homeScreenButton.transform.localScale = Vector3.zero;
			homeScreenButton.transform.localPosition = new Vector3(cachedParams.originX, cachedParams.originY);
		
			// Setup texture
			homeScreenButton.guiTexture.texture = cachedParams.texture;
			homeScreenButton.guiTexture.enabled = false;

			// Create button script
			homeScreenButton.AddComponent<TBHomeScreenButtonBehaviour>();
			// Once this is assigned, ButtonFullyLoaded returns true, and ShowButton/HideButton act
			// on this object from then on.
			homeScreenButtonScript = homeScreenButton.GetComponent<TBHomeScreenButtonBehaviour>();
		
			// Setup values
			homeScreenButtonScript.TargetURL = cachedParams.targetURL;
			homeScreenButtonScript.TargetName = cachedParams.targetName;
			homeScreenButtonScript.BrowserType = cachedParams.browserType;
			homeScreenButtonScript.AnimationType = cachedParams.animationType;
			// The button stays at zero scale with its texture disabled until the behaviour's
			// ShowButton, and its pixelInset is set from textureX/Y/Width/Height.
			homeScreenButtonScript.ShowParentalLock = cachedParams.showParentalLock;
			
			// Setup texture rect
			homeScreenButtonScript.TargetRect = new Rect(cachedParams.textureX,
			                                             cachedParams.textureY,
			                                             cachedParams.textureWidth,
			                                             cachedParams.textureHeight);
			
			// Set target rect
			homeScreenButton.guiTexture.pixelInset = homeScreenButtonScript.TargetRect;
			
			// Show button
			homeScreenButtonScript.ShowButton();
		} catch( Exception e ) {
			Debug.Log( "TBHomeScreenButtonLoader: Error setting button image: " + e );
		}
	}
	
	private string GetBundleIdFromApplicationDataPath() {
		string dataPath = Application.persistentDataPath;
		// Example: "/data/data/com.example.game/files" gives start at "/com." and end at the next
		// "/", which yields "com.example.game".
		int start = dataPath.IndexOf ("/com.");
		if( start <= -1 ) {
			return null;
		}
		int end = dataPath.IndexOf("/", start + 1);
		if( end <= -1 ) {
			return null;
		}
		// start + 1 skips the leading slash, and end - start - 1 is the length up to the closing
		// slash.
		return dataPath.Substring(start + 1, end - start - 1);
	}
	
	private bool WeHaveInternetAccess() {
		return NetworkReachability.NotReachable != Application.internetReachability;
	}
	
	private bool ShouldShowButton() {
		return shouldShowButton;
	}
	
	private bool ButtonIsShowing() {
		return buttonIsShowing;
	}
	
	private bool ShowButtonSettingIsOn() {
		// A missing key counts as 1, so the button is allowed unless a stored value is 0 or below.
		return 0 < PlayerPrefs.GetInt("cross_promotion_enabled", 1);
	}
	
	private bool ButtonLoadingStarted() {
		return loadingStarted;
	}
	
	private bool ButtonFullyLoaded() {
		return null != homeScreenButton && homeScreenButtonScript != null;
	}
	
	private bool RequestWasSuccessful(WWW www) {
		// A null or empty error string from WWW is treated as success.
		return string.IsNullOrEmpty( www.error );
	}
	
	private float GetFloatParam(Dictionary<string, object> dict, string key) {
		if(dict.ContainsKey(key)) {
			return (float) Convert.ToDouble( dict[key] );
		}
		return 0f;
	}
	
	private string GetStringParam(Dictionary<string, object> dict, string key) {
		if(dict.ContainsKey(key)) {
			// A non-string value throws InvalidCastException, which ParseResponse catches; a JSON
			// null gives null.
			return (string) dict[key];
		}
		return null;
	}
	
	private bool GetBooleanParamForParentalLock(Dictionary<string, object> dict, string key) {
		if(dict.ContainsKey(key)) {
			// A missing key shows the parental lock; only an explicit false turns it off.
			return (bool) dict[key];
		}
		return true;
	}
}
