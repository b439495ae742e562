/*
 * Runs the Facebook sign-in lifecycle for a Unity scene. It initializes the SDK, logs in and out,
 * toggles the login, logout and invite buttons, and fetches the profile picture, name and pending
 * app requests once a connection check passes. Control runs Init or FBLogin, then OnInitComplete
 * or LoginCallback, then SetProps, which subscribes GetDetails to ConnectionAvailabillity;
 * GetDetails then issues the picture, profile and app-request Graph calls. The profile call
 * serializes credentials into JSON and hands them to RequestUIDAndSetData with LoginFinished as
 * its continuation, while several failure paths raise LoginFinished directly. Share and invite
 * flows feed mission progress through MissionManager and persist through SaveManager, and a
 * deferred deep link can credit starter coins once per target URL.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Advertisements;
using System.IO;
using tabtale.TTPlugins;
using Facebook.Unity;
using SmartLocalization;
using GameAnalyticsSDK;
using UnityEngine.UI;
using UnityEngine;
using Facebook.MiniJSON;
using TMPro;

public class FacebookManager : MonoBehaviour
{
	public Button LoginButton;
	public Button LogoutButton;
	public Button InviteButton;

	// Profile Picture image and placeholder image for when call for profile picture fails.
	public Image ProfilePicImage;
	public Sprite DefaultProfileImage;
	public TextMeshProUGUI ProfileNameText;

	public MissionManager missionManager;

	//Facebook invite rewards
	private int FacebookInvites;
	private int FacebookShares;

	public GUIManager guiManager;
	private MissionIdScript missScriptObj;

	/// <summary>
	/// Filled by GetAppRequests from the /me/apprequests Graph response and emptied by
	/// CheckAppRequests after it walks each entry; null until the first response that carries a
	/// data list.
	/// </summary>
	private List<FacebookAppRequest> facebookAppRequests;

	/// <summary>
	/// Check the Facebook login status.
	/// This property mainly used for detecting the Login status in anywhere of the project.
	/// </summary>
	public static bool _isLoggedIn;
	/// <summary>
	/// Static so any script can read the login state; each set notifies ChangeName subscribers with
	/// the new value, even when it is unchanged, while writing _isLoggedIn directly skips that
	/// notification.
	/// </summary>
	public static bool IsLoggedIn
	{
		get { return _isLoggedIn; }
		set
		{
			_isLoggedIn = value;

			if (ChangeName != null) 
			{
				ChangeName (_isLoggedIn);
			}
		}
	}
	public static Action<bool> ChangeName;
    /// <summary>
    /// Raised when a sign-in attempt ends: on error, cancellation, logout, an unreachable server,
    /// or as the continuation handed over with the credentials. The empty lambda initializer lets
    /// it be invoked without a null check.
    /// </summary>
    public event Action LoginFinished = ()=>{};
    /// <summary>
    /// Receives the credentials JSON plus a continuation, which both call sites set to
    /// LoginFinished; the no-op default makes raising it harmless when nothing is subscribed.
    /// </summary>
    public event Action<string, Action> RequestUIDAndSetData = (a, b) => {};

    /// <summary>
    /// Counts consecutive null textures from the picture download; reset to 0 on success so each
    /// later fetch again gets one retry.
    /// </summary>
    private int profilePicRetrieveAttempts;

    void Awake()
    {
        // Activates only when the SDK is already initialized; on a first launch activation happens
        // in OnInitComplete instead.
        if (FB.IsInitialized) FB.ActivateApp();
    }

    // Use this for initialization
    void Start()
    {
        // Adds a logging handler next to the empty default, so every LoginFinished raise is
        // logged.
        LoginFinished += PlaceHolderAction;
        var invitesList = SaveManager.FBInvitesList;
        // Counts the saved invite list one by one, so FacebookInvites starts at its size; e.g.
        // three saved IDs give FacebookInvites = 3, and invites sent later add on top.
        for (int i = 0; i < invitesList.Count; i++)
        {
            FacebookInvites++;
        }
    }

    static void PlaceHolderAction()
    {
        Util.Log("FB - PlaceholderAction method");
    }

    public void Init()
    {
        if (UnityEngine.Application.platform != RuntimePlatform.Android && UnityEngine.Application.platform != RuntimePlatform.IPhonePlayer)
        {
            Util.Log(" -- NOT SUPPORTED PLATFORM -- ");
            LoginFinished();
        }

        Util.Log(" --- FB INIT -- ");
        // When the SDK is already up nothing happens here, so OnInitComplete is not run again.
        if (!FB.IsInitialized)
        {
            // OnInitComplete continues the flow; OnUnityHide freezes game time while the SDK shows
            // its own UI.
            FB.Init(OnInitComplete, OnUnityHide);
        }
    }

    void OnInitComplete()
    {
        Util.Log("FB - OnInitComplete");
        // A session cached from an earlier run counts as signed in, so the logged-in state appears
        // without pressing login.
        if (FB.IsLoggedIn)
        {
            Util.Log("FB Logged in during Init");
            LoginResponseDetails();
            SetProps(true);
        }
        else
        {
            Util.Log("FB NOT Logged in during Init");
            SetProps(false);
        }

        // The remaining calls use FB.Mobile, so they run only on Android and iOS.
        if (UnityEngine.Application.platform != RuntimePlatform.Android && UnityEngine.Application.platform != RuntimePlatform.IPhonePlayer) return;

        FB.Mobile.ShareDialogMode = ShareDialogMode.AUTOMATIC;
        Util.Log("FB ActivateApp");
        FB.ActivateApp();
        // The result arrives in DeferredDeepLinkCallback, which may credit starter coins.
        FB.Mobile.FetchDeferredAppLinkData(DeferredDeepLinkCallback);
    }

    void GetAppRequests(IGraphResult result)
    {
        Util.Log("GetAppRequests: " + result.ToString());

        // An empty raw response returns early and skips CheckAppRequests entirely.
        if (string.IsNullOrEmpty(result.RawResult))
        {
            return;
        }
        else
        {
            // Each element of the Graph 'data' array should be a JSON object; elements that aren't
            // dictionaries are skipped, and the list is rebuilt from scratch for every response
            // that has data.
            var dataList = result.ResultDictionary["data"] as List<object>;

            if (dataList != null)
            {
                Util.Log("Invite data: ");

                facebookAppRequests = new List<FacebookAppRequest>();

                for (int i = 0; i < dataList.Count; i++)
                {
                    Util.Log("Request no: " + (i));

                    var dictionary = dataList[i] as Dictionary<string, object>;
                    if (dictionary != null)
                    {
                        var FBAppRequest = new FacebookAppRequest();
                        Util.Log("Facebook AppRequest:");
                        FBAppRequest.ApplicationDictionary = dictionary.GetValueOrDefault("application") as Dictionary<string, object>;

                        FBAppRequest.CreatedTime = dictionary.GetValueOrDefault("created_time") as string;

                        FBAppRequest.Data = dictionary.GetValueOrDefault("data") as string;
                        Util.Log("Data: " + FBAppRequest.Data);

                        FBAppRequest.Message = dictionary.GetValueOrDefault("message") as string;
                        Util.Log("Message: " + FBAppRequest.Message);

                        FBAppRequest.ID = dictionary.GetValueOrDefault("id") as string;
                        Util.Log("ID: " + FBAppRequest.ID);

                        FBAppRequest.FromDictionary = dictionary.GetValueOrDefault("from") as Dictionary<string, object>;
                        FBAppRequest.ToDictionary = dictionary.GetValueOrDefault("to") as Dictionary<string, object>;
                        Util.Log("Storing Request Localy...");
                        facebookAppRequests.Add(FBAppRequest);
                    }
                }
            }
        }

        // Processes the requests just stored; when the response had no data list,
        // facebookAppRequests keeps its previous contents, which CheckAppRequests has already
        // cleared after its last run.
        CheckAppRequests();
    }

    void CheckAppRequests()
    {
        string query;

        if (facebookAppRequests == null || !facebookAppRequests.Any()) return;

        Util.Log("Checking stored AppRquests for data... ");
        for (int i = 0; i < facebookAppRequests.Count; i++)
        {
            // Only requests whose data is 'invite', the value InviteRequest attaches to outgoing
            // requests, grant the bonus and get deleted; others are dropped from the local list by
            // the Clear below but stay on Facebook.
            if (facebookAppRequests[i].Data == "invite")
            {
                Util.Log("Found AppRequest with: " + facebookAppRequests[i].Data + " data!");

                // Deletion targets the request ID with the current user token as a query
                // parameter; the bonus is granted before the delete result is known.
                query = "/" + facebookAppRequests[i].ID + "?access_token=" + AccessToken.CurrentAccessToken.TokenString;

                Util.Log("Delete Request Query: /" + facebookAppRequests[i].ID);

                GiveBonus();

                Util.Log("Request delete for AppRequest with ID: " + facebookAppRequests[i].ID);
                FB.API(query, HttpMethod.DELETE, AppRequestDeleteCallback);
            }
        }

        facebookAppRequests.Clear();
    }

    void GiveBonus()
    {
        // The reward is a single flag set to 1, so any number of invite requests leaves it at 1
        // and the bonus does not stack.
        if (SaveManager.rewardFromFacebookInvite != 1)
        {
            SaveManager.rewardFromFacebookInvite = 1;
        }
    }

    void AppRequestDeleteCallback(IGraphResult result)
    {
        // Only logs the outcome; nothing is retried and the bonus already granted stays.
        if (!string.IsNullOrEmpty(result.Error))
        {
            Util.Log("AppRequestDeleteCallback error!: " + result.RawResult);
        }
        else if (result.Cancelled)
        {
            return;
        }
        else
        {
            Util.Log("App Request Deleted!");
        }
    }

    public void CheckValidSessionData()
    {
        // Re-syncs buttons and profile data with the SDK's current session.
        SetProps(FB.IsLoggedIn);
    }
		
	// Update visibility of login button & login user image etc. according to Logged in state.
    void SetProps(bool isLogged)
    {
        if (isLogged)
        {
            // GetDetails runs when the ping to PING_URL reports back and then unsubscribes itself;
            // each logged-in SetProps adds one subscription.
            ConnectionAvailabillity.ConnectionResult += GetDetails;
            ConnectionAvailabillity.instance.TestConnectionToServer(Data.PING_URL, DataValues.FACEBOOK_SECTION);
        }
        else
        {
            // The signed-out path restores the placeholder picture and ends the sign-in flow at
            // once; the name text is left as it is.
            ProfilePicImage.sprite = DefaultProfileImage;
            LoginFinished();
        }

        // Set on every call, both true and false, so ChangeName listeners hear about logouts as
        // well as logins.
        IsLoggedIn = isLogged;

        InviteButton.gameObject.SetActive (isLogged);
		LogoutButton.gameObject.SetActive (isLogged);
		LoginButton.gameObject.SetActive (!isLogged);
    }

    // Get the facebook details, Get user name, profile picture and pending invites
    void GetDetails(bool reachable, string fromSection)
    {
        Util.Log("Facebook Get Details: "+reachable);

        // One-shot: SetProps subscribes again for each sign-in.
        ConnectionAvailabillity.ConnectionResult -= GetDetails;
        
        // An unreachable server ends the flow without fetching picture, name or invites; the SDK
        // session and buttons stay in the logged-in state.
        if (!reachable) { LoginFinished(); return; }

        // The three requests are issued back to back without waiting on each other; only the
        // profile request goes on to SendRequest and LoginFinished.
        GetAvatarPicture();
        GetProfileDetails();
		CheckForInvites();
    }

	// Facebook profile picture generate from Graph API
	void GetAvatarPicture()
	{
		// Requests a 128 by 128 picture; MyPictureCallback cuts the sprite with the same size.
		LoadPictureAPI(Util.GetPictureURL("me", 128, 128), MyPictureCallback);
	}

	// Set the Facebook name
	void GetProfileDetails()
	{
		// APICallback reads 'name' from this response, and that name later becomes USER_NAME in
		// the credentials.
		FB.API (meQueryString, HttpMethod.GET, APICallback);
	}
	
	#region DEEPLINK DATA

	void DeferredDeepLinkCallback(IAppLinkResult response)
	{
		Util.Log("FB DeferredDeepLinkCallback Response: ");

        // An empty target URL means there is no link to credit; it is logged as an analytics error
        // event.
        if(string.IsNullOrEmpty(response.TargetUrl))
        {
            AnalyticsEvents.ErrorEvent("DeepLink target url null");
            return;
        }

        // AppLinksIDs makes the reward one-time per link: a target URL already credited is
        // rejected, and a new one is recorded only at the end.
        if(SaveManager.AppLinksIDs.Contains(response.TargetUrl))
        {
            AnalyticsEvents.ErrorEvent("User already received bonus from deferred deeplink schema with Target Url: " + response.TargetUrl);
            return;
        }

        IDictionary<string, object> extras;
        // Extras may be missing from the typed property yet present as a JSON string in the raw
        // result, which is then deserialized; with neither, the method returns without recording
        // the URL.
        if(response.Extras == null)
        {
            if(!response.ResultDictionary.ContainsKey("extras"))
                    return;
            extras = Json.Deserialize(response.ResultDictionary["extras"].ToString()) as Dictionary<string, object>;
        }
        else
        {
            extras = response.Extras;
        }

        // The native URL is split on '/', and each DeferredParamsList entry is matched against the
        // path segments; the index of a matching entry selects the reward case.
        string[] stringElements = extras[DataValues.APPLINK_NATIVE_URL].ToString().Split('/');
        for (int i = 0; i < DataValues.DeferredParamsList.Count; i++)
        {
            if (stringElements.Contains(DataValues.DeferredParamsList[i]))
            {
                // Only index 0 has a handler; a match on any later index does nothing.
                switch (i)
                {
                    case 0: // StarterCoins Value coming from Ads
                        int starterCoinsValue;
                        // The coin count is the last path segment, parsed with invariant culture
                        // and no signs or separators allowed; e.g. a link ending in '/250' gives
                        // 250, while '-5', '1,000' or '0' are rejected.
                        if (!int.TryParse(stringElements[stringElements.Length - 1], System.Globalization.NumberStyles.None, System.Globalization.CultureInfo.InvariantCulture, out starterCoinsValue) || starterCoinsValue <= 0)
                        {
                            AnalyticsEvents.ErrorEvent("DeepLink starter coins value invalid");
                            // Leaves the switch only; the loop goes on and the target URL is still
                            // recorded, so the same link is not processed again.
                            break;
                        }

                        //Save
                        Util.Log("Starter Coins value: " + starterCoinsValue);
                        SaveManager.coinAmmount += starterCoinsValue;

                        //Analytics
                        AnalyticsEvents.ResourceEventSource("StarterCoins Bonus from Ads: ", starterCoinsValue);
                        break;
                }
            }
        }
		
        // Recorded and saved whether or not any parameter matched, so each target URL is processed
        // at most once.
        SaveManager.AppLinksIDs.Add(response.TargetUrl);
        SaveManager.SaveData();
	}

	#endregion

	void OnUnityHide(bool isunityshown)
	{
		Util.Log("FB - OnHideUnity");
		// Freezes game time while the SDK covers the game and sets it back to 1 when it returns,
		// replacing any other timeScale set before.
		Time.timeScale = isunityshown ? 1 : 0;
	}

	void OnApplicationPause(bool pause)
	{
		// Runs only on resume, activating the app again each time it returns to the foreground.
		if (pause) return;

		if (FB.IsInitialized) FB.ActivateApp();
	}
   
    public void FBLoginAudio()
    {
        AudioManager.Instance.PlayMenuClick();
        FBLogin();
    }
    // Call if the user less hit the login button.
    public void FBLogin()
    {
        Util.Log("FBLogin - FB.IsLoggedIn: " + FB.IsLoggedIn);
        
        // Acts as a toggle: the same button logs in when signed out and logs out otherwise.
        if (!FB.IsLoggedIn) 
        {   
            LoginFacebook ();
        }
        else
        {
             LogoutFacebook();
             // OnLogout updates the UI right after FB.LogOut, without waiting on any callback.
             OnLogout();
        }
    }
    
    #region LOGIN
    static void LogoutFacebook()
    {
        FB.LogOut();
    }

    public void LoginFacebook()
    {
        Util.Log("Login Facebook! - FB.IsInitialized: " + FB.IsInitialized);
        // Before initialization the call only starts Init; no login dialog opens on that path, and
        // OnInitComplete applies any cached session.
        if (FB.IsInitialized)
        {
            Util.Log("Login call");
            FB.LogInWithReadPermissions(perms, LoginCallback);
            Util.Log("Login call ended");
        }
        else
            Init();
    }

    // When user is logged out Facebook button's values are updated from login button.
    void OnLogout()
    {
		Util.Log ("Facebook - User Logout");
        SetProps(false);
    }

    readonly List<string> perms = new List<string>() { "public_profile", "email", "user_friends" };
    string meQueryString = "/me?";
	string appRequestsQuery = "/me/apprequests";

	void LoginCallback(ILoginResult result)
    {
        Util.Log("FB - LoginCallback");
        // Error, success and cancellation are told apart by the error string first, then by the
        // SDK's login state.
        if (!string.IsNullOrEmpty(result.Error))
        {
            Util.Log("FB - User login error:");
            AnalyticsEvents.ErrorEvent("Facebook login Error: " + result.Error);

            LoginFinished();
        }
        else if (FB.IsLoggedIn)
        {
            OnLoggedIn();
        }
        else
        {
            Util.Log("FB - User cancelled login");
            LoginFinished();
        }
    }

	static void LoginResponseDetails()
	{
		var token = AccessToken.CurrentAccessToken;
		// Called only after FB.IsLoggedIn reported true, so a current token is expected.
		Util.Log ("FB LOGIN RESULT: " + token.UserId);
	}


	delegate void LoadPictureCallback(Texture2D texture);

	void MyPictureCallback(Texture2D texture)
	{
		Util.Log("FB - MyPictureCallback");
        if (null == texture) 
        {
            //try again but only one time
            profilePicRetrieveAttempts++;
            // The first null texture raises the counter to 1 and retries; a second null makes it 2
            // and stops, leaving the current sprite in place.
            if(profilePicRetrieveAttempts < 2)
                LoadPictureAPI(Util.GetPictureURL("me", 128, 128), MyPictureCallback);
            return;
        }

        profilePicRetrieveAttempts = 0;
		// The rect assumes a 128 by 128 texture, matching the requested size; the default Vector2
		// puts the pivot at the bottom-left corner.
		ProfilePicImage.sprite = Sprite.Create(texture, new Rect(0,0, 128, 128), new Vector2());
	}


	void APICallback(IGraphResult result)
	{
		Util.Log("FB - APICallback");
        
        if (!string.IsNullOrEmpty(result.Error))
        {
            Util.Log("FB - APICallback Error:");
            AnalyticsEvents.ErrorEvent("Facebook Profile Details Callback Error: " + result.Error);
            LoginFinished();
        }
        else
        {
            // The name is stored in the UI text, which CreateCredentialsJson reads back as
            // USER_NAME, so it must be set before SendRequest.
            ProfileNameText.text = result.ResultDictionary ["name"].ToString();
            SendRequest();
        }
	}

	void LoadPictureAPI(string url, LoadPictureCallback callback)
	{
		FB.API(url, HttpMethod.GET, delegate(IGraphResult result) 
			{
				// Graph errors only log and the callback is never called, so MyPictureCallback's
				// retry does not happen on this path.
				if (result.Error != null)
				{
					Util.LogError(result.Error);
					return;
				}
				Util.Log(result.ToString());
				
				// The picture endpoint returns a 'data' object whose 'url' field holds the image
				// location; without a url no download starts and no callback runs.
				var dataDict = 
					(Dictionary<string, object>) result.ResultDictionary["data"];
				
				object imageUrl = null;
				if(dataDict.TryGetValue("url", out imageUrl))
				{
					StartCoroutine(LoadPictureEnumerator(imageUrl.ToString(), callback));
				}
				return;
			});
	}

	static IEnumerator LoadPictureEnumerator(string url, LoadPictureCallback callback)
	{
		WWW www = new WWW(url);
		// Yielding the WWW object suspends the coroutine until the download finishes, after which
		// its texture goes to the callback.
		yield return www;
		callback(www.texture);
	}

	void OnLoggedIn()
	{
		// Reads the SDK state again rather than assuming true; SetProps then starts the connection
		// check.
		SetProps(FB.IsLoggedIn);
		Util.Log("F - LoginFinished");
	}

	void CheckForInvites()
	{
		FB.API(appRequestsQuery, HttpMethod.GET, GetAppRequests);
	}
	#endregion

    #region API REQUEST
    void CheckForUID()
    {
    }

    /// <summary>
    /// Context-menu helper that sends fixed placeholder credentials through the same
    /// RequestUIDAndSetData path as SendRequest, to check the JSON shape without a login.
    /// </summary>
    [ContextMenu("Test JsonCreation")]
    public void TestMethod()
    {
        Util.Log("Test Json!");
        var credentialsDict = new Dictionary<string, string>();

        credentialsDict.Add("MEDIUM", "FACEBOOK");
        credentialsDict.Add("USER_ID", "PLACEHOLDERUSERID");
        credentialsDict.Add("USER_NAME", "PLACEHOLDERUSERNAME");
        credentialsDict.Add("AUTH_TOKEN", "PLACEHOLDERTOKEN");
        credentialsDict.Add("AUTH_TOKEN_EXPIRE", "PLACEHOLDERTOKENEXPIRE");
        credentialsDict.Add("DEVICE_MODEL", SystemInfo.deviceModel);
        credentialsDict.Add("OS_VER", SystemInfo.operatingSystem);

        var serializedParams = OneSignalPush.MiniJSON.Json.Serialize(credentialsDict);
        RequestUIDAndSetData(serializedParams, LoginFinished);
    }

    ///request data and send it
    //Keep stack style calls and callbacks with nested callback depth. 
    //More Complex yet will allow flow transparency, separation, responsability (on where outge data is managed) and ease of debug (leading to the real error source).
     void SendRequest ()
    {
        // Credentials are built at send time from the current token and the displayed name.
        var credentialsStr = CreateCredentialsJson();
        
        RequestUIDAndSetData(credentialsStr, LoginFinished);
    }

    //get current credentials data to be sent
	public string CreateCredentialsJson()
	{
		//send credentials
        var token = AccessToken.CurrentAccessToken;
        var credentialsDict = new Dictionary<string, string>();
        
        credentialsDict.Add("MEDIUM", "FACEBOOK");
        credentialsDict.Add("USER_ID", token.UserId);
        credentialsDict.Add("USER_NAME", ProfileNameText.text);
        credentialsDict.Add("AUTH_TOKEN", token.TokenString);
        // The expiry goes out as a long date string in the current culture, with no time of day.
        credentialsDict.Add("AUTH_TOKEN_EXPIRE", token.ExpirationTime.ToLongDateString());
        credentialsDict.Add("DEVICE_MODEL", SystemInfo.deviceModel);
        credentialsDict.Add("OS_VER", SystemInfo.operatingSystem);

        return OneSignalPush.MiniJSON.Json.Serialize(credentialsDict);
		
	}
    #endregion

    #region Share

	public void FBShare(GameObject btn)
    {
        AudioManager.Instance.PlayMenuClick();
        // A signed-out tap starts login instead of sharing; the share does not resume once login
        // completes.
        if (!FB.IsLoggedIn)
        {
            FBLogin();
            return;
        }
        // The mission row owning the pressed button supplies caption, picture, title and
        // description; it is kept in missScriptObj so MissionShareEvent marks that same mission
        // after the dialog returns.
        missScriptObj = btn.GetComponentInParent<MissionIdScript>();
		string fbCaption = missScriptObj.FBCaption;
		string fbpicurl = missScriptObj.FBPICUrl;
        string fbtitle = missScriptObj.FBTitle;
        var url = string.Empty;

        if (Application.platform == RuntimePlatform.IPhonePlayer) url = DataValues.IOS_SHARE_URL;
        else if (Application.platform == RuntimePlatform.Android) url = DataValues.ANDROID_SHARE_URL;

		string fbDescription = missScriptObj.FBDescription;

		FBPost(fbDescription, fbCaption, fbpicurl, fbtitle, url, FBPostCallback);
  
	}

	public void FBPost(string linkDescriptionStr, string linkCaptionSt, string pictureURL, string linkNameStr, string linkURL, FacebookDelegate<IShareResult> callbackFunction)
    {

		FB.ShareLink ( new Uri (linkURL), linkCaptionSt, linkDescriptionStr, new Uri (pictureURL), callbackFunction);

    }
      
    void FBPostCallback(IShareResult result) {
        // Errors and cancellations both end without mission credit; only a completed share reaches
        // MissionShareEvent.
        if (result.Error != null) {
			
			Util.Log (result.Error);
			return;
		} else {
		
			Util.Log (result.ToString());
		}
        if (result.Cancelled)return;
        MissionShareEvent();
            
    }

    void MissionShareEvent()
    {
        //analytics design
        AnalyticsEvents.DesignEvent(Util.ConcatStringsEventID(DataValues.FACEBOOK, DataValues.SHARE, missScriptObj.FBTitle));

        missScriptObj.sharedOnFB = true;
        // A share counts as one social event of type 'share'.
        missionManager.SocialEvent(1, "share");
        UpdateMissionsData();
        guiManager.UpdateDisplay();

	}
	
	/// <summary>
	/// Saves mission state, reloads it, then saves the global data, in that order.
	/// </summary>
	private void UpdateMissionsData()
	{
		missionManager.SaveData();
        missionManager.LoadData();
		SaveManager.SaveData();
	}
	
    #endregion

	#region Invite Friends
	// Call if the user press the invite button.
	public void InviteFBFriends()
    {
        AudioManager.Instance.PlayMenuClick();
        if (!FB.IsLoggedIn)
        {
            FBLogin();
            return;
        }
		InviteRequest();
	}

	// Custom invitation and payment popup by using this API.
	void InviteRequest()
	{
		var title = "JOIN THE FUN!";

        // Limits the friend picker to people who don't use the app yet.
        var filters = new List<object>() { "app_non_users" };

		// Passed as the excluded IDs, so friends already invited are not offered again.
		var invites = SaveManager.FBInvitesList;

		int? maxRecipients = null;

		// CheckAppRequests looks for this data string on received requests to grant the invite
		// bonus.
		var data = "invite";

		var actionTitle = "Invite Friends";
		
		FB.AppRequest(title, null, filters, invites, maxRecipients, data, actionTitle,FBInviteCallback);
	}

	void FBInviteCallback(IAppRequestResult appRequestResult)
	{
		if (appRequestResult.Error != null)
		{
			Util.Log(appRequestResult.Error);
			return;
		}

		Util.Log("FBInviteCallback: " + appRequestResult.ToString());

		var invitesList = SaveManager.FBInvitesList;
		
		for (int i = 0; i < invitesList.Count; i++)
		{
			Util.Log("--- EXISTING ID: " + invitesList[i]);
		}
		
		// A cancelled dialog returns after logging, before any ID is stored.
		if (appRequestResult.Cancelled) return;
		
		if (appRequestResult.To.Any())
		{
			var friendsIDs = appRequestResult.To.ToList();
			var friendsToAdd = new List<string>();
			
			// For each recipient the inner loop sets newID while saved IDs differ and clears it on
			// the first match; e.g. saved [A,B] and recipients [B,C] give friendsToAdd [C].
			if (invitesList.Count != 0)
			{
				Util.Log("--- !! HAS IDS !! ---");
				for (int i = 0; i < friendsIDs.Count; i++)
				{
					var newID = string.Empty;
					
					for (int j = 0; j < invitesList.Count; j++)
					{
						Util.Log("- COMPARING: " + friendsIDs[i] + " " + invitesList[j]);
						if (friendsIDs[i] != invitesList[j])
						{
							newID = friendsIDs[i];
						}
						else
						{
							newID = string.Empty;
							break;
						}
					}
					
					if (!string.IsNullOrEmpty(newID))
					{
						friendsToAdd.Add(friendsIDs[i]);
						Util.Log("--------- NEW INVITE ID: " + friendsIDs[i]);
					}
				}
				
				
				// Each new ID gets one analytics event, is appended to the saved list and raises
				// FacebookInvites by one.
				for (int i = 0; i < friendsToAdd.Count; i++)
				{
					AnalyticsEvents.DesignEvent(Util.ConcatStringsEventID(DataValues.FACEBOOK, DataValues.INVITE));
					
					invitesList.Add(friendsToAdd[i]);
					
					Util.Log("--  ID ADDED: " + friendsToAdd[i]);
					
					FacebookInvites++;
				}
			}
			else
			{
				// With no saved IDs, every recipient is added, including duplicates within the
				// same result.
				for (int i = 0; i < friendsIDs.Count; i++)
				{
					AnalyticsEvents.DesignEvent(Util.ConcatStringsEventID(DataValues.FACEBOOK, DataValues.INVITE));
					
					invitesList.Add(friendsIDs[i]);
					
					Util.Log("-- ID ADDED: " + friendsIDs[i]);
					
					FacebookInvites++;
				}
				
			}
			
			// Runs whenever the dialog returned recipients, even when all of them were already
			// saved.
			MissionInviteEvent();
		}
	}

	void MissionInviteEvent()
	{
		// Passes the running total rather than this batch's size: the saved list size counted in
		// Start plus every ID added since.
		missionManager.SocialEvent(FacebookInvites, "invite");
		UpdateMissionsData();
		Util.Log ("Facebookinvites this session: " + FacebookInvites + " with total: " + SaveManager.FBInvitesList.Count);
	}

	#endregion

    /// <summary>
    /// Same login gate and platform link choice as FBShare, but with fixed texts from DataValues
    /// and the caller's callback, so no mission is credited here.
    /// </summary>
    public void FBSubmarinePost(FacebookDelegate<IShareResult> submarineCallbackDelegate)
    {
        if (!FB.IsLoggedIn)
        {
            FBLogin();
            return;
        }

        string fbCaption = DataValues.RUSTY_FBSHARE_CAPTION;
        string fbpicurl = DataValues.RUSTY_FBSHARE_PICURL;
        string fbtitle = DataValues.RUSTY_FBSHARE_LNAME;
        var url = string.Empty;

        if (Application.platform == RuntimePlatform.IPhonePlayer) url = DataValues.IOS_SHARE_URL;
        else if (Application.platform == RuntimePlatform.Android) url = DataValues.ANDROID_SHARE_URL;

        string fbDescription = DataValues.RUSTY_FBSHARE_DESCRIPTION;

        FBPost(fbDescription, fbCaption, fbpicurl, fbtitle, url, submarineCallbackDelegate);
    }
}
