/*
 * Connects the game to Android store and game services, choosing a Google Play or Amazon path by
 * comparing the bundle identifier with DataValues constants; it also runs interstitial ads, local
 * notifications and an iOS purchase restore. Start sets up ads on every platform, then on Android
 * subscribes the store-specific billing and sign-in handlers and schedules a notification. Sign-in
 * results come back through callbacks that set the profile name and end in LoginFinished; on
 * Google the loaded OAuth token leads to a credentials JSON passed to RequestUIDAndSetData.
 * Purchase attempts end in PurchaseResponse, and ConsumeProduct maps a product id to a coin amount
 * handed to ConsumeProductAction. The public Action fields start as empty lambdas, so they can be
 * invoked before anyone subscribes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Facebook.MiniJSON;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SocialPlatforms;
using TMPro;
using UnityEngine.UI;




public class GoogleManager : MonoBehaviour
{
    public Button Button_AchievementsUI;

    //ADs
    public static bool hasInterstitial;
    /// <summary>
    /// hasInterstitial is true between a successful load and the ad being opened or closed. When
    /// showInterstitialOnLoad is set, OnInterstitialLoaded shows the next ad that finishes loading
    /// and clears the flag, so one request shows at most one ad.
    /// </summary>
    public static bool showInterstitialOnLoad;
    //ADs end

    //Achievements
    [NonSerialized]
    public static string achievement_kamikaze = "achievement_kamikaze";
    [NonSerialized]
    public static string achievement_turtle_lover = "achievement_turtle_lover";
    [NonSerialized]
    public static string achievement_minesweaper = "achievement_minesweaper";
    [NonSerialized]
    public static string achievement_need_for_speed = "achievement_need_for_speed";
    [NonSerialized]
    public static string achievement_need_for_scream = "achievement_need_for_scream";
    [NonSerialized]
    public static string achievement_casper = "achievement_casper";
    [NonSerialized]
    public static string achievement_jules_verne_the_first = "achievement_jules_verne_the_first";
    [NonSerialized]
    public static string achievement_richie_rich = "achievement_richie_rich";
    [NonSerialized]
    public static string achievement_whos_the_bo = "achievement_whos_the_bo";
    [NonSerialized]
    public static string achievement_salty_crew = "achievement_salty_crew";
    [NonSerialized]
    public static string achievement_shopahoolic = "achievement_shopahoolic";
    [NonSerialized]
    public static string achievement_tapahoolic = "achievement_tapahoolic";
    // Achievements end

    //Leaderboards
    [NonSerialized]
    public static string leaderboard_best_run = "leaderboard_best_run";
    //Leaderboards end

    
    //Google accounts
    public static bool isLoggedIn = false;
    //Google accounts end
    
    //Notifications
    public static int NOTIFICATION_TIME_SECONDS;
    //Notifications end

    // RestIntegration
    public Action<int> ConsumeProductAction = (int adds) => { return; };
    /// <summary>
    /// Invoked when a sign-in attempt ends: on Amazon init failure, after the Amazon player data
    /// response, on Google disconnect, and as the completion callback passed to
    /// RequestUIDAndSetData.
    /// </summary>
    public Action LoginFinished = () => { return; };
    /// <summary>
    /// Fired after each purchase attempt ends, on success and on failure, and also straight away
    /// when Google billing was not yet initialized.
    /// </summary>
    public Action PurchaseResponse = () => { return; };
    /// <summary>
    /// Takes the credentials JSON and the callback to run when the request is done; SendRequest and
    /// TestMethod both pass LoginFinished.
    /// </summary>
    public Action<string, Action> RequestUIDAndSetData = (string a, Action b) => { return; };

    /// <summary>
    /// 259200 = 3 × 24 × 3600. Awake copies it to the static NOTIFICATION_TIME_SECONDS, and
    /// InitLocalPushNotifications uses it as the delay.
    /// </summary>
    public int LocalPushNotificationTimeInSeconds = 259200; //3 days


    //GAME CIRCLE

    public TextMeshProUGUI ProfileNameText;

    /// <summary>
    /// Filled from GameCircle achievement and leaderboard responses; the handlers only store and
    /// log them.
    /// </summary>
    List<GC_Achievement> achievements;   
    List<GC_Leaderboard> leaderboards;
    /// <summary>
    /// Set only by a successful OnRequestPlayerDataReceived. SetPlayerName checks it for null but
    /// reads the alias from the manager's own Player.
    /// </summary>
    GC_Player player;

    /// <summary>
    /// Caches for Amazon billing data: entitlements from AMN_PlayerData at init, the item and SKU
    /// lists from OnGetProductDataReceived, receipts from OnGetPurchaseProductsUpdatesReceived.
    /// </summary>
    List<string> entitlements;
    Dictionary<string, AmazonProductTemplate> availableItems;
    List<string> unavailableSkus;
    List<SA_AmazonReceipt> listReceipts;

    SA_AmazonReceipt receipt;

    //GAME CIRCLE END

    void Awake()
    {
        // Done in Awake so scripts reading the static value in their own Start already see the
        // inspector value.
        NOTIFICATION_TIME_SECONDS = LocalPushNotificationTimeInSeconds;
    }
    // Use this for initialization
    void Start()
    {
        // Ads start on every platform. The store branches below run only on Android, and only for
        // a bundle id equal to one of the two DataValues ids.
        InitAds();
        if (Application.platform == RuntimePlatform.Android)
        {
            if (Application.bundleIdentifier.Equals(DataValues.GOOGLE_BUNDLE_ID))
            {
                // Billing starts before sign-in handlers are added; Purchase re-runs InitBilling
                // later if it is still not ready.
                InitBilling();
                // Facebook name changes also drive SetPlayerName, which passes the Facebook login
                // state.
                FacebookManager.ChangeName += SetPlayerName;
                InitGoogle();
            }
            else if (Application.bundleIdentifier.Equals(DataValues.AMAZON_BUNDLE_ID))
            {
                FacebookManager.ChangeName += SetPlayerName;
                InitAmazon();
            }

            // Runs for any Android build, including a bundle id that matches neither store.
            InitLocalPushNotifications();
            // The handler is added before LoadLaunchNotificationId is called, because that call
            // reports its answer through OnNotificationIdLoaded.
            UM_NotificationController.OnNotificationIdLoaded += OnNotificationIdLoaded;
            SA_Singleton<UM_NotificationController>.Instance.LoadLaunchNotificationId();
        }

        // Added after the initial empty lambdas, so each later Invoke of these delegates also logs
        // through PlaceHolderAction.
        LoginFinished += PlaceHolderAction;
        PurchaseResponse += PlaceHolderAction;
    }

    public void InitLocalPushNotifications()
    {
        // Each call clears all pending notifications and schedules one new one with a random text
        // from DataValues.LocalNotificationTexts, so the delay restarts from the current call.
        CancelLocalNotifications();
        SA_Singleton<UM_NotificationController>.Instance.ScheduleLocalNotification("Submersia",GUIManager.GetRandomTextFromList(DataValues.LocalNotificationTexts), LocalPushNotificationTimeInSeconds);

    }

    public static void CancelLocalNotifications()
    {
        SA_Singleton<UM_NotificationController>.Instance.CancelAllLocalNotifications();


    }

    void OnNotificationIdLoaded(int notificationid)
    {

        Debug.Log("App was laucnhed with notification id: " + notificationid);
        // Only a non-negative id grants the bonus: an id of 0 adds 100 to coinAmmount, while -1
        // adds nothing.
        if (notificationid >= 0)
        {
            
            SaveManager.coinAmmount += 100;
           
        }
    }

    #region Amazon

    void InitAmazon()
    {
        
        // GameCircle handlers are hooked first; a successful OnInitializeResult later starts the
        // billing queries whose handlers InitAmazonBilling adds.
        InitGameCircle();
        InitAmazonBilling();
    }

    #region Amazon Payment

    void InitAmazonBilling()
    {
        // Stores the SKUs AMN_PlayerData reports, then subscribes the four billing callbacks on
        // the billing manager singleton.
        entitlements = AMN_PlayerData.GetAvailableSKUs();

        //Init Billing Events
        AMN_Singleton<SA_AmazonBillingManager>.instance.OnGetUserDataReceived += OnGetUserDataReceived;
        AMN_Singleton<SA_AmazonBillingManager>.instance.OnPurchaseProductReceived += OnPurchaseProductReceived;
        AMN_Singleton<SA_AmazonBillingManager>.instance.OnGetProductDataReceived += OnGetProductDataReceived;
        AMN_Singleton<SA_AmazonBillingManager>.instance.OnGetPurchaseProductsUpdatesReceived += OnGetPurchaseProductsUpdatesReceived;

    }

    /// <summary>
    /// Answers GetUserData, requested from OnInitializeResult; the values are only logged, then the
    /// profile name is refreshed.
    /// </summary>
    private void OnGetUserDataReceived(AMN_GetUserDataResponse result)
    {
        string _requestId = result.RequestId;
        string _userId = result.UserId;
        string _marketplace = result.Marketplace;
        string _status = result.Status;
        Util.Log("GetUserData status " + result.Status);
        Util.Log(_requestId + " " + _userId + " " + _marketplace + " " + _status);
        SetPlayerName(FacebookManager.IsLoggedIn);
    }

    /// <summary>
    /// On success the SKU first goes through ConsumeProduct, which grants coins, and then through
    /// BusinessEvent, which reports analytics; a failure only logs the status.
    /// </summary>
    private void OnPurchaseProductReceived(AMN_PurchaseResponse result)
    {

        if (result.isSuccess)
        {

            string _requestId = result.RequestId;
            string _userId = result.UserId;
            string _marketplace = result.Marketplace;
            string _receiptId = result.ReceiptId;
            long _cancelDate = result.CancelDate;
            long _purchaseDate = result.PurchaseDatee;
            string _sku = result.Sku;
            string _productType = result.ProductType;
            string _status = result.Status;
            Util.Log("PurchaseProduct status " + result.Status);
            Util.Log(_requestId + " " + _userId + " " + _marketplace + " " + _receiptId + " " + _cancelDate + " " + _purchaseDate + " " + _sku + " " + _productType + " " + _status);


            ConsumeProduct(result.Sku);
            BusinessEvent(result);
        }
        else
        {

            string _requestId = result.RequestId;
            string _status = result.Status;
            Util.Log("PurchaseProduct status " + result.Status);
            Util.Log("_status " + _status + " _requestId " + _requestId);

        }

        // Runs after both branches, so whoever waits on the purchase hears back either way.
        PurchaseResponse.Invoke();
    }

    private void OnGetProductDataReceived(AMN_GetProductDataResponse result)
    {

        string _requestId = result.RequestId;
        string _status = result.Status;
        Util.Log("OnGetProductData status " + result.Status);

        //get list of IAP products
        availableItems = AMN_Singleton<SA_AmazonBillingManager>.instance.availableItems;
        unavailableSkus = AMN_Singleton<SA_AmazonBillingManager>.instance.unavailableSkus;
        Util.Log(availableItems + " " + _status + " " + _requestId + " " + unavailableSkus);
    }

    private void OnGetPurchaseProductsUpdatesReceived(AMN_GetPurchaseProductsUpdateResponse result)
    {
        string _requestId = result.RequestId;
        string _userId = result.UserId;
        string _marketplace = result.Marketplace;
        string _status = result.Status;
        bool _hasMore = result.HasMore;

        // Receipts are taken from the manager and only logged, one line per receipt.
        listReceipts = AMN_Singleton<SA_AmazonBillingManager>.instance.listReceipts;

        foreach (SA_AmazonReceipt receipt in listReceipts)
        {
            string _sku = receipt.Sku;
            string _productType = receipt.ProductType;
            string _receiptId = receipt.ReceiptId;
            long _purchaseDate = receipt.PurchaseDate;
            long _cancelDate = receipt.CancelDate;
            Util.Log(_sku + " " + _productType + " " + _receiptId + " " + _purchaseDate + " " + _cancelDate);
        }

        Util.Log(_requestId + " " + _userId + " " + _marketplace + " " + _status + " " + _hasMore + " " + listReceipts);
    }

    #endregion

    #region Amazon GameCircle

    void InitGameCircle()
    {


        //Listen to Init result
        AMN_Singleton<SA_AmazonGameCircleManager>.instance.OnInitializeResult += OnInitializeResult;

        //Listen to Players request response
        AMN_Singleton<SA_AmazonGameCircleManager>.instance.OnRequestPlayerDataReceived += OnRequestPlayerDataReceived;

        //Listen to achievement events
        AMN_Singleton<SA_AmazonGameCircleManager>.instance.OnRequestAchievementsReceived += OnRequestAchievementsReceived;
        AMN_Singleton<SA_AmazonGameCircleManager>.instance.OnUpdateAchievementReceived += OnUpdateAchievementReceived;

        //Listen to Leaderboards events
        AMN_Singleton<SA_AmazonGameCircleManager>.instance.OnRequestLeaderboardsReceived += OnRequestLeaderboardsReceived;
        AMN_Singleton<SA_AmazonGameCircleManager>.instance.OnSubmitLeaderboardReceived += OnSubmitLeaderboardReceived;
    }

    /// <summary>
    /// On success three requests go out: the local player (answered by
    /// OnRequestPlayerDataReceived), product updates and user data. On failure LoginFinished fires
    /// here, ending the login wait.
    /// </summary>
    void OnInitializeResult(AMN_InitializeResult result)
    {
        if (result.isSuccess)
        {
            Util.Log("GAME CIRCLE PLAYER CONNECTED!");
            AMN_Singleton<SA_AmazonGameCircleManager>.instance.RetrieveLocalPlayer();
            AMN_Singleton<SA_AmazonBillingManager>.instance.GetProductUpdates();           
            AMN_Singleton<SA_AmazonBillingManager>.instance.GetUserData();
        }
        else
        {
            Util.Log("GAME CIRCLE PLAYER NOT CONNECTED!");
            LoginFinished.Invoke();
        }
    }

    /// <summary>
    /// LoginFinished fires whether or not player data arrived; on failure player keeps whatever
    /// value it had.
    /// </summary>
    void OnRequestPlayerDataReceived(AMN_RequestPlayerDataResult result)
    {
        if (result.isSuccess)
        {
            player = result.Player;
            SetPlayerName(FacebookManager.IsLoggedIn);
        }
        else
        {
        }

        LoginFinished.Invoke();
    }

    /// <summary>
    /// A failed request leaves the previous list in place; a success replaces it and logs each
    /// entry.
    /// </summary>
    void OnRequestAchievementsReceived(AMN_RequestAchievementsResult result)
    {
        if (result.isSuccess)
        {

            achievements = result.AchievementList;

            Util.Log("Printing Achievements list, total items: " + achievements.Count);

            foreach (GC_Achievement item in achievements)
            {
                Util.Log(item.Identifier);
                Util.Log(item.Description);
                Util.Log(string.Empty + item.PointValue);
                Util.Log(string.Empty + item.DateUnlocked);
            }
        }
        else
        {
        }
    }

    /// <summary>
    /// Same pattern as achievements: replace on success, log each entry, keep the old list on
    /// failure.
    /// </summary>
    void OnRequestLeaderboardsReceived(AMN_RequestLeaderboardsResult result)
    {
        if (result.isSuccess)
        {

            leaderboards = result.LeaderboardsList;

            Util.Log("Printing Leaderboards list, total items: " + leaderboards.Count);

            foreach (GC_Leaderboard item in leaderboards)
            {
                Util.Log(item.Identifier);
                Util.Log(item.Title);
                Util.Log(item.Description);
                Util.Log(item.ImageUrl);
            }
        }
        else
        {
        }
    }

    /// <summary>
    /// Results of UpdateAchievementProgress and SubmitLeaderBoardProgress arrive here and are not
    /// acted on.
    /// </summary>
    void OnUpdateAchievementReceived(AMN_UpdateAchievementResult result)
    {
        if (result.isSuccess)
        {
        }
        else
        {
        }
    }

    void OnSubmitLeaderboardReceived(AMN_SubmitLeaderboardResult result)
    {
        if (result.isSuccess)
        {
        }
        else
        {
        }
    }

    #endregion

    #endregion

    #region Google

    public void Init()
    {
    }

    /// <summary>
    /// These callbacks form the Google sign-in chain: OnPlayerConnected loads the OAuth token,
    /// ActionOAuthTokenLoaded sends the credentials, OnPlayerDisconnected resets the name.
    /// </summary>
    void InitGoogle(){

        GooglePlayConnection.ActionPlayerConnected += OnPlayerConnected;
        GooglePlayConnection.ActionPlayerDisconnected += OnPlayerDisconnected;

        GooglePlayConnection.ActionConnectionResultReceived += ActionConnectionResultReceived;

        GooglePlayManager.ActionOAuthTokenLoaded += ActionOAuthTokenLoaded;

        GooglePlayManager.ActionAvailableDeviceAccountsLoaded += ActionAvailableDeviceAccountsLoaded;
    }

    /// <summary>
    /// On Amazon an uninitialized GameCircle gets Connect instead of the overlay, so the caller has
    /// to ask again once connected.
    /// </summary>
    public void ShowLeaderboard()
    {
        if (Application.bundleIdentifier.Equals(DataValues.GOOGLE_BUNDLE_ID))
        {
            SA_Singleton<UM_GameServiceManager>.Instance.ShowLeaderBoardUI(leaderboard_best_run);

        }
        else if (Application.bundleIdentifier.Equals(DataValues.AMAZON_BUNDLE_ID))
        {
            if (AMN_Singleton<SA_AmazonGameCircleManager>.instance.IsInitialized)
            {
                AMN_Singleton<SA_AmazonGameCircleManager>.instance.ShowLeaderboardsOverlay();
            }
            else
            {
                AMN_Singleton<SA_AmazonGameCircleManager>.instance.Connect();
            }
        }
    }

    /// <summary>
    /// distance is submitted as the score to leaderboard_best_run on either store; any other bundle
    /// id submits nothing.
    /// </summary>
    public void SubmitScore(int distance)
    {
        if (Application.bundleIdentifier.Equals(DataValues.GOOGLE_BUNDLE_ID))
        {
            SA_Singleton<UM_GameServiceManager>.Instance.SubmitScore(leaderboard_best_run, distance);
        }
        else if (Application.bundleIdentifier.Equals(DataValues.AMAZON_BUNDLE_ID))
        {
            AMN_Singleton<SA_AmazonGameCircleManager>.instance.SubmitLeaderBoardProgress(leaderboard_best_run, distance);
        }
    }
    #endregion

    #region Ads

    /// <summary>
    /// Init runs first, handlers are added next, and LoadInterstitialAd comes last, so the load
    /// result reaches them.
    /// </summary>
    void InitAds()
	{
		UM_AdManager.Init ();

		UM_AdManager.OnInterstitialLoaded += OnInterstitialLoaded;
		UM_AdManager.OnInterstitialLoadFail += OnInterstitialFailedLoading;
		UM_AdManager.OnInterstitialClosed += OnInterstitialClosed;

        UM_AdManager.LoadInterstitialAd();
	}

    /// <summary>
    /// Appended to LoginFinished and PurchaseResponse in Start so each invocation shows in the log.
    /// </summary>
    void PlaceHolderAction()
    {
        Util.Log("GPLAY - PlaceholderAction method");
    }
        

    void OnInterstitialClosed() {
		hasInterstitial = false;
	}

	void OnInterstitialFailedLoading() {
		 Util.Log ("Interstitial failed to load!");
		hasInterstitial = false;
	}

	/// <summary>
	/// A pending show request is cleared before showing, so a second load does not show another ad.
	/// </summary>
	void OnInterstitialLoaded() {
		  Util.Log ("Interstitial loaded!");
		hasInterstitial = true;
		if (showInterstitialOnLoad) {
			showInterstitialOnLoad = false;
			GoogleMobileAd.ShowInterstitialAd ();
		}
	}

	void OnInterstisialsOpen() {
		hasInterstitial = false;
	}

	void OnInterstisialsLoaded() {
	}
	#endregion

    
    #region Purchases
    /// <summary>
    /// Google needs initialized billing; Amazon purchases go straight to the billing manager.
    /// Bundle ids matching neither store do nothing and never fire PurchaseResponse.
    /// </summary>
    public void Purchase(string product_id)
    {
        if (Application.bundleIdentifier.Equals(DataValues.GOOGLE_BUNDLE_ID)) 
        {
            if (SA_Singleton<UM_InAppPurchaseManager>.Instance.IsInited)
            {

                // Subscribed per purchase; OnPurchaseFlowFinishedAction removes itself when it
                // runs.
                UM_InAppPurchaseManager.OnPurchaseFlowFinishedAction += OnPurchaseFlowFinishedAction;
                SA_Singleton<UM_InAppPurchaseManager>.Instance.Purchase(product_id);
            }
            else
            {
                // Billing is restarted and PurchaseResponse fires at once, so the caller gets an
                // answer even though no purchase was made.
                InitBilling();
                PurchaseResponse.Invoke();
            }
        }
        else if (Application.bundleIdentifier.Equals(DataValues.AMAZON_BUNDLE_ID))
        {
            // The result comes back through OnPurchaseProductReceived.
            AMN_Singleton<SA_AmazonBillingManager>.instance.Purchase(product_id);
        }
    }

    /// <summary>
    /// Coroutine that waits 10 seconds, then grants coins and fires PurchaseResponse the way a
    /// finished purchase does; it only runs when started with StartCoroutine.
    /// </summary>
    private IEnumerator EditorPurchase(string productId)
    {
        yield return new WaitForSeconds(10);
        ConsumeProduct(productId);
        PurchaseResponse.Invoke();
    }
    #endregion

    #region Purchase/Connect Functions

    /// <summary>
    /// Connects only from a disconnected or unconfigured Google state, so it never disconnects; on
    /// Amazon Connect is called every time.
    /// </summary>
    public void AutoConnect()
    {
        if (Application.bundleIdentifier.Equals(DataValues.GOOGLE_BUNDLE_ID))
        {
            if (GooglePlayConnection.State == GPConnectionState.STATE_DISCONNECTED || GooglePlayConnection.State == GPConnectionState.STATE_UNCONFIGURED)
            {
                SA_Singleton<GooglePlayConnection>.Instance.Connect();
                Util.Log("--------- AUTOCONNECT GOOGLE MANAGER");
            }
        }
        else if (Application.bundleIdentifier.Equals(DataValues.AMAZON_BUNDLE_ID))
        {
            AMN_Singleton<SA_AmazonGameCircleManager>.instance.Connect();
        }
    }

    /// <summary>
    /// Disconnects from whichever store the bundle id selects; Google disconnects later reach
    /// OnPlayerDisconnected.
    /// </summary>
    public void DisconnectPlayer()
    {

        if (Application.bundleIdentifier.Equals(DataValues.GOOGLE_BUNDLE_ID))
        {
            SA_Singleton<GooglePlayConnection>.Instance.Disconnect();
        }
        else if (Application.bundleIdentifier.Equals(DataValues.AMAZON_BUNDLE_ID))
        {
            AMN_Singleton<SA_AmazonGameCircleManager>.instance.Disconnect();
        }
    }

    #endregion

    #region iOS stuff

    /// <summary>
    /// Adds the restore handler on each call, before starting the restore.
    /// </summary>
    public void RestorePurchase()
    {
        IOSInAppPurchaseManager.OnRestoreComplete += IOSInAppPurchaseManager_OnRestoreComplete;  
        ISN_Singleton<IOSInAppPurchaseManager>.Instance.RestorePurchases();
    }

    /// <summary>
    /// Success and failure are checked separately, and both only log.
    /// </summary>
    void IOSInAppPurchaseManager_OnRestoreComplete (IOSStoreKitRestoreResult result)
    {
        Util.Log("IOSInAppPurchaseManager_OnRestoreComplete - " + result.ToString());
        if(result.IsSucceeded) {
            Util.Log("Restore succeeded!");
        }

        if(result.IsFailed) {
            Util.Log("Restore failed! with code - " + result.TransactionErrorCode);
        }
    }
    #endregion

    /// <summary>
    /// Acts as a toggle: Google connects when disconnected or unconfigured and disconnects in any
    /// other state; Amazon disconnects when initialized and connects otherwise.
    /// </summary>
    public void Connect()
    {
        if (Application.bundleIdentifier.Equals(DataValues.GOOGLE_BUNDLE_ID))
        {
            Util.Log("--------- CONNECT GOOGLE MANAGER");
            Util.Log("GooglePlayConnection state: " + GooglePlayConnection.State.ToString());


            if (GooglePlayConnection.State == GPConnectionState.STATE_DISCONNECTED || GooglePlayConnection.State == GPConnectionState.STATE_UNCONFIGURED)
            {

                SA_Singleton<GooglePlayConnection>.Instance.Connect();

            }
            else
            {
                SA_Singleton<GooglePlayConnection>.Instance.Disconnect();
            }
        }
        else if (Application.bundleIdentifier.Equals(DataValues.AMAZON_BUNDLE_ID))
        {
            Util.Log("--------- CONNECT AMAZON GC MANAGER");
            if (AMN_Singleton<SA_AmazonGameCircleManager>.instance.IsInitialized)
            {
                AMN_Singleton<SA_AmazonGameCircleManager>.instance.Disconnect();
            }
            else {
                AMN_Singleton<SA_AmazonGameCircleManager>.instance.Connect();
            }
        }


    }



    /// <summary>
    /// The answer arrives in ActionAvailableDeviceAccountsLoaded.
    /// </summary>
    public void GetAccs()
    {
        SA_Singleton<GooglePlayManager>.Instance.RetrieveDeviceGoogleAccounts();
    }

    /// <summary>
    /// The answer arrives in ActionOAuthTokenLoaded, which then sends the credentials.
    /// </summary>
    public void RetrieveToken()
    {
       

        SA_Singleton<GooglePlayManager>.Instance.LoadToken();
    }

    /// <summary>
    /// The text is built from the manager's deviceGoogleAccountList rather than the accounts
    /// argument; two accounts give the heading line plus two lines, each ending in a newline.
    /// </summary>
    void ActionAvailableDeviceAccountsLoaded(List<string> accounts)
    {
        string _accountsText = "Device contains following google accounts:" + "\n";
        foreach (string account in SA_Singleton<GooglePlayManager>.Instance.deviceGoogleAccountList)
        {
            _accountsText += account + "\n";
        }
        AndroidDialog.Create("Google accounts", _accountsText).ActionComplete += SighDialogComplete;
    }

    /// <summary>
    /// A YES answer connects with the first listed account; index 0 requires the list to hold at
    /// least one entry.
    /// </summary>
    void SighDialogComplete(AndroidDialogResult res)
    {

        if (res == AndroidDialogResult.YES)
        {
            SA_Singleton<GooglePlayConnection>.Instance.Connect(SA_Singleton<GooglePlayManager>.Instance.deviceGoogleAccountList[0]);

        }

    }

    

    /// <summary>
    /// Logs only whether a token exists, never its value, and sends the request in both cases.
    /// </summary>
    void ActionOAuthTokenLoaded(string token)
    {
        Util.Log("Token: " + (string.IsNullOrEmpty(token) ? "none" : "loaded"));
        SendRequest();

    }

    public void UnlockAchievement(string id)
    {

        // The analytics design event is sent before the store call, whatever the bundle id.
        AnalyticsEvents.DesignEvent(Util.ConcatStringsEventID(DataValues.ACHIEVEMENT, id, DataValues.COMPLETE));

        if (Application.bundleIdentifier.Equals(DataValues.GOOGLE_BUNDLE_ID))
        {
            SA_Singleton<UM_GameServiceManager>.Instance.UnlockAchievement(id);
        }
        else if (Application.bundleIdentifier.Equals(DataValues.AMAZON_BUNDLE_ID))
        {
            // GameCircle takes progress as a percentage, so 100.0f marks the achievement complete.
            AMN_Singleton<SA_AmazonGameCircleManager>.instance.UpdateAchievementProgress(id, 100.0f);
        }
    }

    public void ResetAchievements()
    {
        // Goes through the Google game service manager whatever the bundle id.
        SA_Singleton<UM_GameServiceManager>.Instance.ResetAchievements();
    }

    #region Google Accounts

    /// <summary>
    /// This handler is the only place the static isLoggedIn is set.
    /// </summary>
    void ActionConnectionResultReceived(GooglePlayConnectionResult result)
    {
        if (result.IsSuccess)
        {
            Util.Log("ActionConnectionResultReceived connected");
            isLoggedIn = true;
            SetPlayerName(FacebookManager.IsLoggedIn);

        }
        else {
            Util.Log("ActionConnectionResultReceived failed with code: " + result.code.ToString());
            isLoggedIn = false;
        }
    }

    /// <summary>
    /// The parameter hides the static isLoggedIn field and receives the Facebook login state; the
    /// text is written only when that is false, so with Facebook logged in it is left as is.
    /// </summary>
    void SetPlayerName(bool isLoggedIn)
    {
        if (!isLoggedIn)
        {
            if (Application.bundleIdentifier.Equals(DataValues.GOOGLE_BUNDLE_ID))
            {
                // A connected Google state shows the Play player name; any other state falls back
                // to DataValues.DEFAULT_PLAYER_NAME.
                ProfileNameText.text = GooglePlayConnection.State == GPConnectionState.STATE_CONNECTED ? SA_Singleton<GooglePlayManager>.Instance.player.name : DataValues.DEFAULT_PLAYER_NAME;
            }
            else if (Application.bundleIdentifier.Equals(DataValues.AMAZON_BUNDLE_ID))
            {
                // The null check uses the player cached by OnRequestPlayerDataReceived, while the
                // alias itself comes from the manager.
                if (player != null)
                {
                    ProfileNameText.text = AMN_Singleton<SA_AmazonGameCircleManager>.instance.Player.Alias;
                }
                else
                {
                    ProfileNameText.text = DataValues.DEFAULT_PLAYER_NAME;
                }
            }
        }
    }

    #endregion

    #region New Billing

    /// <summary>
    /// The handler is added before Init so the connection result reaches it, and it removes itself
    /// when called.
    /// </summary>
    void InitBilling()
    {

        UM_InAppPurchaseManager.OnBillingConnectFinishedAction += OnBillingConnectFinishedAction;
        SA_Singleton<UM_InAppPurchaseManager>.Instance.Init();
    }

    /// <summary>
    /// Any Google disconnect resets the shown name and ends the login wait through LoginFinished.
    /// </summary>
    void OnPlayerDisconnected()
    {
        Util.Log("G - OnPlayerDisconnected failed to SendRequest!");

        ProfileNameText.text = DataValues.DEFAULT_PLAYER_NAME;

        LoginFinished.Invoke();
    }

    /// <summary>
    /// Loading the token continues the chain in ActionOAuthTokenLoaded.
    /// </summary>
    void OnPlayerConnected()
    {
        Util.Log("G - OnPlayerConnected -> " + SA_Singleton<GooglePlayManager>.Instance.player.name + " is logged in!");

        SA_Singleton<GooglePlayManager>.Instance.LoadToken();

       
    }

    /// <summary>
    /// ContextMenu lets this run from the component's inspector menu; it sends fixed placeholder
    /// JSON through the same delegate SendRequest uses.
    /// </summary>
    [ContextMenu("Test JsonCreation")]
    public void TestMethod()
    {
        Util.Log("Test Json!");
        var JSONData = new Dictionary<string, string>() {
            { "USER_ID",    "PLACEHOLDERUSERID"},
            { "ACCESS_TOKEN",   "PLACEHOLDERTOKEN"},
            { "ACCESS_TOKEN_EXPIRE",   "PLACEHOLDERTOKENEXPIRE"}
            
        };

        string jsonString = Json.Serialize(JSONData);
        RequestUIDAndSetData.Invoke(jsonString, LoginFinished);
    }


    /// <summary>
    /// Builds the credentials JSON and hands it, with LoginFinished as the completion callback, to
    /// RequestUIDAndSetData.
    /// </summary>
    void SendRequest()
    {
        // Creating Json with required credentials

        string jsonString = CreateCredentialsJson();

        // Sending Request to our server with credentials 
        // We will get response on this function.
        RequestUIDAndSetData.Invoke(jsonString, LoginFinished);

    }

    /// <summary>
    /// Reads the current Google player and loaded auth token, so it needs a connected player; it
    /// runs from the token callback after OnPlayerConnected. MiniJSON turns the six pairs into one
    /// flat object, such as {"MEDIUM":"GOOGLE","USER_ID":...}.
    /// </summary>
    public string CreateCredentialsJson()
    {
        var JSONData = new Dictionary<string, string>() {
            { "MEDIUM",    "GOOGLE"},
            { "USER_ID",    SA_Singleton<GooglePlayManager>.Instance.player.playerId},
            { "USER_NAME",   SA_Singleton<GooglePlayManager>.Instance.player.name},
            { "AUTH_TOKEN",   SA_Singleton<GooglePlayManager>.Instance.loadedAuthToken},
            { "DEVICE_MODEL",   SystemInfo.deviceModel},
            { "OS_VER",   SystemInfo.operatingSystem}
        };

        return Json.Serialize(JSONData);
    }
    #endregion

    /// <summary>
    /// Opens the achievements screen of whichever store the bundle id selects.
    /// </summary>
    public void showAchievementsUI()
    {
        if (Application.bundleIdentifier.Equals(DataValues.GOOGLE_BUNDLE_ID))
        {
            SA_Singleton<GooglePlayManager>.Instance.ShowAchievementsUI();
        }
        else if (Application.bundleIdentifier.Equals(DataValues.AMAZON_BUNDLE_ID)) 
        {
            AMN_Singleton<SA_AmazonGameCircleManager>.instance.ShowAchievementsOverlay();
        }
    }



    /// <summary>
    /// Removes itself first, so each subscription made in Purchase handles one result.
    /// PurchaseResponse fires before the result is checked, and a success only raises the analytics
    /// event.
    /// </summary>
    private void OnPurchaseFlowFinishedAction(UM_PurchaseResult result)
	{
        UM_InAppPurchaseManager.OnPurchaseFlowFinishedAction -= OnPurchaseFlowFinishedAction;

        PurchaseResponse.Invoke();
        Util.Log(result.ToString());
		if(result.isSuccess) {
			Util.Log("Product " + result.product.id + " purchase Success");

            BusinessEvent(result);
            
        } else {
			Util.Log("Product " + result.product.id + " purchase Failed");
		}		
	}

    /// <summary>
    /// Maps Google product ids to the amount reported to analytics, not the coins granted:
    /// "499coinbundle" reports 499, while ConsumeProduct grants 5000 for it. An unknown id keeps 0
    /// and sends nothing.
    /// </summary>
    private void BusinessEvent(UM_PurchaseResult result) 
    {
        int coins = 0;

        switch (result.product.id) 
        {
            case "099coinbundle":
                coins = 99;
                break;

            case "499coinbundle":
                coins = 499;
                break;

            case "999coinbundle":
                coins = 999;
                break;

            case "1499coinbundle":
                coins = 1499;
                break;

            case "2999coinbundle":
                coins = 2999;
                break;


        }

        if (coins != 0)
        {
            AnalyticsEvents.BusinessEvent(result, coins, "Coin_Bundle", "BundlePurchase");

        }
    }

    /// <summary>
    /// Amazon SKUs carry an extra leading zero: "0499coinbundle" reports 499, and an unknown SKU
    /// sends nothing.
    /// </summary>
    private void BusinessEvent(AMN_PurchaseResponse result)
    {
        int coins = 0;
        switch (result.Sku)
        {
            case "0099coinbundle":
                coins = 99;
                break;

            case "0499coinbundle":
                coins = 499;
                break;

            case "0999coinbundle":
                coins = 999;
                break;

            case "01499coinbundle":
                coins = 1499;
                break;

            case "02999coinbundle":
                coins = 2999;
                break;


        }

        if (coins != 0)
        {
            AnalyticsEvents.BusinessEvent(result.Sku, coins, "Coin_Bundle", "BundlePurchase");

        }
    }

    /// <summary>
    /// Picks the store by bundle id, then maps the id to the coins passed to ConsumeProductAction;
    /// Google "999coinbundle" and Amazon "0999coinbundle" both give 15000.
    /// </summary>
    public void ConsumeProduct(string id)
    {
        Util.Log("Consume Product Started...! for product: " + id);

        int coins = 0;
        bool didPass = true;
        // Ids are store-specific: a Google-style "999coinbundle" on the Amazon build falls to
        // default, raising ERROR_NOID_BUNDLE and setting didPass false.
        if (Application.bundleIdentifier.Equals(DataValues.GOOGLE_BUNDLE_ID))
        { 
            switch (id)
            {
                case "099coinbundle":
                    coins = 1000;
                    break;

                case "499coinbundle":
                    coins = 5000;
                    break;

                case "999coinbundle":
                    coins = 15000;
                    break;

                case "1499coinbundle":
                    coins = 100000;
                    break;

                case "2999coinbundle":
                    coins = 500000;
                    break;


                default:
                    AnalyticsEvents.ErrorEvent(DataValues.ERROR_NOID_BUNDLE);
                    didPass = false;
                    break;
            }
        }
        else if (Application.bundleIdentifier.Equals(DataValues.AMAZON_BUNDLE_ID)) 
        {
            switch (id)
            {
                case "0099coinbundle":
                    coins = 1000;
                    break;

                case "0499coinbundle":
                    coins = 5000;
                    break;

                case "0999coinbundle":
                    coins = 15000;
                    break;

                case "01499coinbundle":
                    coins = 100000;
                    break;

                case "02999coinbundle":
                    coins = 500000;
                    break;


                default:
                    AnalyticsEvents.ErrorEvent(DataValues.ERROR_NOID_BUNDLE);
                    didPass = false;
                    break;
            }
        }
        // Both checks matter: a bundle id matching neither store leaves didPass true but coins at
        // 0, so nothing is granted.
        if (didPass && coins != 0) {
            Util.Log("Consume Product Local Validated...! for product: " + id);


            ConsumeProductAction.Invoke(coins);

            AnalyticsEvents.ResourceEventSource(id, coins);
        }


        Util.Log("Consume Product ended!");
        Util.Log("Resetting Product Purchased to null...");
        // Reached on every path, whether or not coins were granted.
        AnalyticsEvents.SetProductPurchased(string.Empty);

    }

    
    /// <summary>
    /// Removes itself, so each subscription made in InitBilling handles one result; the result is
    /// only logged.
    /// </summary>
    void OnBillingConnectFinishedAction(UM_BillingConnectionResult result)
    {
        UM_InAppPurchaseManager.OnBillingConnectFinishedAction -= OnBillingConnectFinishedAction;
        if (result.isSuccess)
        {
            Util.Log("OnBillingConnectFinishedAction connected");
        }
        else
        {
            Util.Log("OnBillingConnectFinishedAction Failed to connect");
        }
    }

    /// <summary>
    /// Logs every product the purchase manager has configured; no state changes.
    /// </summary>
    public void ListProducts()
    {
        foreach (UM_InAppProduct template in SA_Singleton<UM_InAppPurchaseManager>.instance.InAppProducts)
        {
            //Interact with each product

            Util.Log("Id: " + template.id);
            Util.Log("IsConsumable: " + template.IsConsumable);
            Util.Log("Title: " + template.Title);
            Util.Log("Description: " + template.Description);
            Util.Log("LocalizedPrice: " + template.LocalizedPrice);
            Util.Log("IOSId: " + template.IOSId);
            Util.Log("AndroidId: " + template.AndroidId);
            Util.Log("WP8Id: " + template.WP8Id);
        }
    }
}
