/*
 * Runs the game's play loop and its server sync from one Unity component. Awake loads saved stats,
 * hooks the login, purchase and connection events, and tests the server. If the server answers,
 * local data is synced with it before Init; if not, Init runs at once. Init loads the managers,
 * starts the Facebook login and chains the platform login after it. Outgoing requests turn the
 * SaveManager fields into a JSON string; replies are unpacked in nested stages (MESSAGE,
 * USER_GAME_DATA, MISS_DATA_STR) and copied back, keeping the local value for any field that fails
 * to parse. Most event handlers remove themselves when they fire, and the public methods start,
 * pause, resume, stop and end runs and schedule the tutorials.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

public class LevelManager : MonoBehaviour 
{
	/// <summary>
	/// Static copy of isDebug, set in Awake; code that reads it before this component wakes sees
	/// false.
	/// </summary>
	public static bool DEBUG = false;

    public PlayerManager playerManager;
    public GUIManager guiManager;
    public LevelGenerator levelGenerator;
    public MissionManager missionManager;
    public PowerupManager powerupManager;

    public FacebookManager FBManager;

    public GoogleManager GManager;

    public LocalGameCenterManager IOSManager;

    public PlayerStatsCounter playerStats;

    /// <summary>
    /// Coins picked up in the current run only. It is reset to zero in Awake, StartLevel and
    /// StartIntro, and SaveStats adds it to the saved balance and lifetime total.
    /// </summary>
    private int collectedCoins;

    public GameObject touchToPlay;

    private int bundlesBought;

    public TutorialManager tutorialManager;

    private bool isInited;

    public bool isDebug;

    private IEnumerator timeOutEnumerator;

    /// <summary>
    /// The last MagnetTutorial routine started, kept so PauseLevel can cancel one that is still
    /// waiting out its 0.2 second delay.
    /// </summary>
    private IEnumerator magnetTutorialEnumerator;

	/// <summary>
	/// Replaced on every CreateUserDataJson call. ParseGameData walks its keys, so a server reply
	/// is only read for the fields that the last request sent.
	/// </summary>
	private Dictionary<string, object> userDataDictionary = new Dictionary<string, object> ();

	void Awake () 
	{
		DEBUG = isDebug;
		// Stops the device screen from dimming or locking while the game is open.
		Screen.sleepTimeout = SleepTimeout.NeverSleep;

		collectedCoins = 0;

        // Load Stats
        SaveManager.LoadData();

        // Load Mission Data
        SaveManager.LoadMissionData();    

        timeOutEnumerator = Timeout();

        // When either platform login finishes it runs CheckAchievements, which removes both
        // subscriptions so the loader timer starts once.
        GManager.LoginFinished += CheckAchievements;
        IOSManager.LoginFinished += CheckAchievements;

        // Each handler removes itself when it runs, so only the first UID request from each
        // provider sends a login request.
        FBManager.RequestUIDAndSetData += RequestUIDAndSetDataFB;
        GManager.RequestUIDAndSetData += RequestUIDAndSetDataGPlay;

        // Consuming a store product credits its coins through AddCoins.
        GManager.ConsumeProductAction += AddCoins;

        AnalyticsEvents.BusinessAction += BusinessEvent;

        // Subscribed before the test starts so the result cannot be missed. ConnectionResult
        // removes itself, and the section passed along goes to SyncData as FROM_GAME_SECTION.
        ConnectionAvailabillity.ConnectionResult += ConnectionResult;
        ConnectionAvailabillity.instance.TestConnectionToServer(Data.PING_URL , DataValues.INIT_SECTION); 

        // Reports the device model and operating system as design events each time this component
        // wakes.
        AnalyticsEvents.DesignEvent(Util.ConcatStringsEventID(DataValues.DEVICE, SystemInfo.deviceModel));
        AnalyticsEvents.DesignEvent(Util.ConcatStringsEventID(DataValues.OS, SystemInfo.operatingSystem));

	}

    /// <summary>
    /// Hides the loader after 15 seconds, whatever the loader is waiting for.
    /// </summary>
    private IEnumerator Timeout()
    {
        Util.Log("------ TIMEOUT STARTED ------");

        yield return new WaitForSeconds(15f);

        DisableLoader();
    }

    /// <summary>
    /// Handles a store purchase raised by AnalyticsEvents. It packs the amount, platform, receipt,
    /// signature and a snapshot of the player's data into a form, shows the purchase loader and
    /// posts the form to the platform's purchase URL. The reply comes back through
    /// ParsePurchaseResponse and then PurchaseResp; both are subscribed here and remove themselves
    /// when they run.
    /// </summary>
    private void BusinessEvent(int ammount, string platform, string receipt, string signature)
    {
        Util.Log("---------- BusinessEvent ----------");

        // Create User Data
        var userData = CreateUserDataJson();

        // Create a dictionary of type <string, string>
        var itemsMetrics = new Dictionary<string, string>
        {
            {"AMMOUNT", ammount.ToString()},
            {"PLATFORM", platform},
            {"RECEIPT", receipt},
            {"SIGNATURE", signature},
            {"USER_GAME_DATA", userData.ToString()}
        };

        Util.Log("- LevelManager - BusinessEvent - ");
        
        Util.Log(" - " + itemsMetrics.ToString());
        
        // Subscribe PurchaseResp to handle the validation result
        Data.PurchaseResponseAction += PurchaseResp;

        // Subscribe ParsePurchaseResponse to parse the server response
        Data.ParsePurchaseResponseAction += ParsePurchaseResponse;
        
        // Enable Loader
        guiManager.EnableLoader(DataValues.LoaderTextsPurchase[0]);

        // Both handlers are subscribed before the request coroutine starts, so a reply that
        // arrives on its first frame still finds them. Platforms other than Android and iPhone
        // post nothing.
        switch (Application.platform)
        {
		case RuntimePlatform.Android:
                StartCoroutine(Data.SendPurchase(Data.PURCHASE_URL_ANDROID, itemsMetrics));
                break;

            case RuntimePlatform.IPhonePlayer:
                StartCoroutine(Data.SendPurchase(Data.PURCHASE_URL_IOS, itemsMetrics));
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// First stage of the purchase reply. It moves the loader to its second text, reads the
    /// VALIDATED flag from the response JSON and passes it to every PurchaseResponseAction
    /// subscriber, PurchaseResp among them.
    /// </summary>
    private void ParsePurchaseResponse(WWW www)
    {
        guiManager.SetLoaderText(DataValues.LoaderTextsPurchase[1]);

        Util.Log("Parse Purchase Resonse Started...");

        // Each BusinessEvent adds one subscription, and removing it here keeps to one parse per
        // request.
        Data.ParsePurchaseResponseAction -= ParsePurchaseResponse;

        var userGameDataParsed = JSON.Parse(www.text);

        Util.Log("Json parsed: " + userGameDataParsed.ToString());

        bool validated = userGameDataParsed["VALIDATED"].AsBool;
        Util.Log("VALIDATED: " + validated);


        Util.Log("Purchase Response Starting... ");
        // Invoked without a null check; BusinessEvent subscribes PurchaseResp together with this
        // handler, so the delegate is set here.
        Data.PurchaseResponseAction(validated);
    }

    /// <summary>
    /// Final stage of a purchase. It shows the accepted or denied loader text for a second and, if
    /// accepted, asks GManager to consume the product recorded in AnalyticsEvents.ProductPurchased.
    /// The coins arrive later through ConsumeProductAction and AddCoins.
    /// </summary>
    private void PurchaseResp(bool validated)
    {
        Util.Log("Purchase Response Started... ");

        Data.PurchaseResponseAction -= PurchaseResp;

        StartCoroutine(LoaderTimeout(validated));

        if (validated)
        {
            Util.Log("Purchase Response Successful!");
            GManager.ConsumeProduct(AnalyticsEvents.ProductPurchased);

        }
        else
        {
            Util.Log("Purchase Response Denied!");
        }
    }

    /// <summary>
    /// Text 2 of LoaderTextsPurchase is shown when validated and text 3 when not. The one-second
    /// wait leaves it on screen before the loader closes.
    /// </summary>
    private IEnumerator LoaderTimeout(bool validated)
    {
        guiManager.SetLoaderText(validated ? DataValues.LoaderTextsPurchase[2] : DataValues.LoaderTextsPurchase[3]);

        yield return new WaitForSeconds(1f);

        guiManager.DisableLoader();
    }

    /// <summary>
    /// Brings up the game after the server check. Mission and stats data are loaded before
    /// guiManager.Init, and then Facebook starts with the follow-up login handler already
    /// subscribed.
    /// </summary>
    private void Init()
    {
        // Called from ConnectionResult and DataResponse; the flag makes any repeat call only log.
        if (!isInited)
        {
            Util.Log(" --- LEVEL MANAGER INIT --- ");

            isInited = true;

            // Initiate and calculate next reset date
            missionManager.LoadData();

            playerStats.LoadData();

            // Init GUI
            guiManager.Init();

            // Subscribe to Login Finished(GooglePlay or IOS GameCenter)
            switch (Application.platform)
            {
                // The handler is subscribed before FBManager.Init below, so a login that finishes
                // at once still triggers it. iPhone goes on to the Game Center login, Android to
                // the Google Play auto-connect, and other platforms hide the loader after a
                // second.
                case RuntimePlatform.IPhonePlayer:
                    FBManager.LoginFinished += IOSLoginFinished;
                    break;

                case RuntimePlatform.Android:
                    FBManager.LoginFinished += GLoginFinished;
                    break;

                default:
                    FBManager.LoginFinished += StartLoaderCoroutine; 
                    break;
            }

            // Init Facebook
            FBManager.Init();
        }
        else
        {
            Util.Log(" --- LEVEL MANAGER ALREADY INIT --- ");
        }
    }

    /// <summary>
    /// Adapter so the parameterless LoginFinished event can start LoaderCoroutine.
    /// </summary>
    private void StartLoaderCoroutine()
    {
        StartCoroutine(LoaderCoroutine());
    }

    /// <summary>
    /// One-shot handler for Google's UID request. It removes itself and forwards the credentials
    /// tagged with the Google section.
    /// </summary>
    private void RequestUIDAndSetDataGPlay(object credentials, Action callback)
    {
        Util.Log("RequestUIDAndSetData FROM GOOGLE");

        GManager.RequestUIDAndSetData -= RequestUIDAndSetDataGPlay;

        RequestUIDAndSetData(credentials, callback, DataValues.GOOGLE_SECTION);
    }

    /// <summary>
    /// Same as RequestUIDAndSetDataGPlay, for Facebook and its section.
    /// </summary>
    private void RequestUIDAndSetDataFB(object credentials, Action callback)
    {
        Util.Log("RequestUIDAndSetData FROM FACEBOOK");

        FBManager.RequestUIDAndSetData -= RequestUIDAndSetDataFB;

        RequestUIDAndSetData(credentials, callback, DataValues.FACEBOOK_SECTION);
    }

    /// <summary>
    /// Snapshots SaveManager into a flat JSON object whose values are all strings and returns the
    /// serialised text, typed as object. The mission list is embedded under MISS_DATA_STR. The
    /// dictionary is kept in userDataDictionary, and its keys decide which fields ParseGameData
    /// reads back; a key with no case there is sent but never restored.
    /// </summary>
    private object CreateUserDataJson() {
        Util.Log("---------- CreateUserDataJson ----------");

        // Json for missions
        var missionData = CreateMissionJson();

        // Numbers go out as text through ToString: a best distance of 1200 is sent as "1200", and
        // ParseGameData reads it back with int.Parse.
        userDataDictionary = new Dictionary<string, object>{
            { "PLAYER_ID"		, SaveManager.UID},
            { "BEST_DISTANCE"	, SaveManager.bestDistance.ToString()},
            { "DISTANCE"		, SaveManager.totalDistance.ToString()},
            { "GAME_TIME"		, SaveManager.totalGameTime.ToString()},
            { "COINS_LIFETIME"	, SaveManager.coinsLifetime.ToString()},
            { "COINS_MAGNET"	, SaveManager.coinsWithMagnet.ToString()},
            { "POW_USED"		, SaveManager.powerupsLifetime.ToString()},
            { "SCREEN_TAPS"		, SaveManager.tapsLifetime.ToString()},
            { "CRASHES"			, SaveManager.crashes.ToString()},
            { "DEATH_TURTLE"	, SaveManager.deathsByTurtle.ToString()},
            { "DEATH_MINE"		, SaveManager.deathsByMine.ToString()},
            { "DEATH_LASER"		, SaveManager.deathsByLaser.ToString()},
            { "REVIVE_USED"		, SaveManager.reviveUsedLifetime.ToString()},
            { "POW_MAGNET"		, SaveManager.magnet.ToString()},
			{ "POW_MAGNET_DUR"	, SaveManager.magnetSeconds.ToString()},
            { "POW_MAGNET_CD"	, SaveManager.magnetCooldown.ToString()},
            { "POW_SPEED_NO"	, SaveManager.extraSpeed.ToString()},
            { "POW_WAVE_NO"		, SaveManager.sonicWave.ToString()},
            { "POW_WAVE_CD"		, SaveManager.sonicWaveCooldown.ToString()},
            { "POW_SHIELD_NO"	, SaveManager.shield.ToString()},
            { "POW_SHIELD_CD"	, SaveManager.shieldCooldown.ToString()},
            { "POW_REVIVE_NO"	, SaveManager.revive.ToString()},
            { "COINS_AMMOUNT"	, SaveManager.coinAmmount.ToString()},
            { "SKIN2_UN"		, SaveManager.skin2Unlocked.ToString()},
            { "SKIN3_UN"		, SaveManager.skin3Unlocked.ToString()},
            { "SKIN4_UN"		, SaveManager.skin4Unlocked.ToString()},
            { "SKIN5_UN"		, SaveManager.skin5Unlocked.ToString()},
            { "SKIN6_UN"		, SaveManager.skin6Unlocked.ToString()},
            { "SKIN7_UN"		, SaveManager.skin7Unlocked.ToString()},
        };

        // The mission list is already serialised text, so it is nested as a string value and needs
        // its own parse on the way back, which ParseMissionData does.
        userDataDictionary.Add("MISS_DATA_STR", missionData.ToString());

        return OneSignalPush.MiniJSON.Json.Serialize(userDataDictionary);
    }

    /// <summary>
    /// Builds the mission list as an array of four-number arrays, one per slot: id, progress, 1 or
    /// 0 for whether the slot's template is an achievement, and the template's progress ceiling.
    /// For example, id 12, progress 3, not an achievement and ceiling 10 gives [12,3,0,10].
    /// ParseMissionData reads back only the first two numbers.
    /// </summary>
    private object CreateMissionJson()
    {
        Util.Log("---------- CreateMissionJson ----------");
        List<List<int>> missionDataList= new List<List<int>>();

        // The loop bound is missionDataString.Length, and each index is also used on missionID,
        // missionData and GetMissionProgressLimit, so those must cover it.
        for (int i = 0; i < SaveManager.missionDataString.Length; i++) 
        {
            MissionTemplate missionTemplate = missionManager.GetMissionProgressLimit(i);

            List<int> mission = new List<int>();
            mission.Add(SaveManager.missionID[i]);
            mission.Add(SaveManager.missionData[i]);
            mission.Add(missionTemplate.Achievement ? 1 : 0);
            mission.Add(missionTemplate.GetProgressCeil());

            missionDataList.Add(mission);
        }

        return OneSignalPush.MiniJSON.Json.Serialize(missionDataList);
    }

    /// <summary>
    /// Runs when either the Google Play or the Game Center login ends. Both subscriptions are
    /// dropped so a second login event does not start another loader timer.
    /// </summary>
    private void CheckAchievements()
    {
        GManager.LoginFinished -= CheckAchievements;
        IOSManager.LoginFinished -= CheckAchievements;

        StartCoroutine(LoaderCoroutine());
    }

    /// <summary>
    /// Waits one second before hiding the loader; shared by the login completion paths.
    /// </summary>
    private IEnumerator LoaderCoroutine()
    {
        yield return new WaitForSeconds(1f);
        DisableLoader();
    }

    private void DisableLoader()
    {
        Util.Log("Disable loader!");
        guiManager.DisableLoader();
    }

    /// <summary>
    /// iPhone step after the Facebook login: it removes itself and starts the Game Center login,
    /// whose LoginFinished then reaches CheckAchievements.
    /// </summary>
    private void IOSLoginFinished()
    {
        FBManager.LoginFinished -= IOSLoginFinished;

        // Connect to Local GameCenter(Device)
        IOSManager.Init();
    }

    /// <summary>
    /// Outcome of the startup server test. A reachable server plus a saved UID that is neither
    /// empty nor "0" leads to SyncData, whose reply runs DataResponse and then Init. Every other
    /// case goes straight to Init and keeps the local data.
    /// </summary>
    private void ConnectionResult(bool reachable, string fromSection)
    {
        ConnectionAvailabillity.ConnectionResult -= ConnectionResult;

        if (reachable)
        {
            Util.Log("Connection with Server Successful!");

			// "0" counts as no id, so a player without a server id is not synced.
			if (!string.IsNullOrEmpty(SaveManager.UID) && SaveManager.UID != "0") 
			{
				SyncData (DataResponse, fromSection);
			} 
			else 
			{
				Init ();
			}
        }
        else
        {
            Util.Log("Connection with Server Failed!");

			Init ();
        }
    }

	/// <summary>
	/// Logs in with a social account. It sends the credentials and a snapshot of local data as a
	/// LOGIN_OLD_USER request, then passes the reply to ParseData and, after parsing, to the
	/// caller's callback through RespondAction. The callback stays subscribed until it removes
	/// itself, because each later reply raises RespondAction again.
	/// </summary>
	private void RequestUIDAndSetData(object user_credentials, Action callback, string fromSection)
    {
        Util.Log("---------- RequestUIDAndSetData ----------");

        // Create User Data
        var userData = CreateUserDataJson();

        // Create a dictionary of type <string, string>
		var parametersDictionary = new Dictionary<string, string>
		{
			{Data.REQUEST_TYPE, Data.LOGIN_OLD_USER},
            {Data.FROM_GAME_SECTION, fromSection},
			{"USER_GAME_CREDENTIALS", user_credentials.ToString()},
            {"USER_GAME_DATA" , userData.ToString()}
		};
		        
        // Subscribe ParseData to recover json from MESSAGE key
        Data.ParseData += ParseData;
        Data.RespondAction += callback;
        
        // Sent to Data.TEST_URL, the same endpoint SyncData uses; the REQUEST_TYPE field tells the
        // two apart.
        StartCoroutine(Data.SendRequest(Data.TEST_URL, parametersDictionary));
    }

	/// <summary>
	/// Sends the local snapshot as a SYNC_DATA request and merges the reply into SaveManager
	/// through ParseData. fromGameSection defaults to an empty string. responseAction may be null;
	/// the reply is then still parsed, but no callback is added.
	/// </summary>
	public void SyncData (Action responseAction, string fromGameSection="")
    {
        Util.Log("---------- RequestDataOldUser ----------");

        // Create User Data
        var userData = CreateUserDataJson();

        // Create a dictionary of type <string, string>
        var parametersDictionary = new Dictionary<string, string>
        {
            {Data.REQUEST_TYPE, Data.SYNC_DATA},
            {Data.FROM_GAME_SECTION, fromGameSection},
            {"USER_GAME_DATA" , userData.ToString()}
        };
        
        // Subscribe ParseData to recover json from MESSAGE key
		Data.ParseData += ParseData;


        // Without a callback, RespondAction is still raised after parsing and reaches whatever is
        // subscribed at that moment.
        if (responseAction != null)
        {
            Data.RespondAction += responseAction;
        }
        
        StartCoroutine(Data.SendRequest(Data.TEST_URL, parametersDictionary));
    }

    // API Response, Parsing WWW data 
    private void ParseData(WWW www)
    {
        // Each SendRequest caller adds this handler once, and it removes itself before parsing.
        Data.ParseData -= ParseData;

        Util.Log("------- PARSE JSON DATA -------");

        // An empty body or an empty MESSAGE skips all parsing but still raises RespondAction, so
        // the waiting caller, such as DataResponse at startup, still goes on to Init.
        if (!String.IsNullOrEmpty(www.text))
        {
			var response = JSON.Parse (www.text);

            Util.Log("------- PARSE DATA retrieving json MESSAGE... -------");

			// MESSAGE holds a JSON document as a string, which ParseMessage parses again.
			string messageString = response["MESSAGE"].Value;

			if (!String.IsNullOrEmpty (messageString)) 
			{
				Util.Log("------- PARSE DATA MESSAGE: " + messageString);
				StartCoroutine(ParseMessage(messageString));
			} 
			else 
			{
				Util.Log ("------- ParseData WWW.TEXT !! MESSAGE !! is empty or null! -------");
				Data.RespondAction ();
			}
        }
        else
        {
            Util.Log("------- ParseData WWW.TEXT is empty or null! -------");
               
            Data.RespondAction();
        }
    }

	/// <summary>
	/// Second stage of a reply. It parses the MESSAGE text and, if that text carries
	/// USER_GAME_DATA, waits for ParseGameData to finish before raising RespondAction, so callbacks
	/// run only after SaveManager holds the merged values.
	/// </summary>
	private IEnumerator ParseMessage(string message)
    {
        Util.Log("------- PARSING DATA MESSAGE... -------");

		var messageParsed = JSON.Parse (message);

		Util.Log ("------- PARSING DATA retrieving USER_GAME_DATA... -------");

		string userGameData = messageParsed["USER_GAME_DATA"].Value;

        if(!String.IsNullOrEmpty(userGameData))
        {
            // Yielding on the started coroutine suspends this one until ParseGameData finishes,
            // including its mission parse.
            yield return StartCoroutine(ParseGameData(userGameData));

            Util.Log("------- PARSING DATA ENDED-------");
        }
        else
        {
            Util.Log("------- PARSING DATA ENDED: no USER_GAME_DATA -------");
            yield return null;
        }

		Data.RespondAction ();
    }

	/// <summary>
	/// Third stage: copies each field of USER_GAME_DATA into SaveManager, driven by the keys of
	/// userDataDictionary from the last CreateUserDataJson call. Each field has its own try, so
	/// when Parse throws the local value is kept, the key name goes to Bugsnag and the other fields
	/// still load. Afterwards the merged data is saved and the coin, display, stats and shop views
	/// are refreshed.
	/// </summary>
	private IEnumerator ParseGameData(string userGameDataParsed)
    {
		var gameDataParsed = JSON.Parse (userGameDataParsed);

		Util.Log("------- PARSING USER_GAME_DATA... -------");        

		foreach (var node in userDataDictionary)
        {
            switch (node.Key)
            {
                case "DISTANCE":
					try
					{
						// The server value replaces the local one outright, even when it is lower.
						SaveManager.totalDistance = int.Parse(gameDataParsed["DISTANCE"].Value);
					}
					catch(Exception)
					{
						Bugsnag.Notify(new Exception("DISTANCE"));
					}
                    break;

                case "BEST_DISTANCE":
					try
					{
                    	// The best distance is also overwritten directly, with no comparison to
                    	// the local best.
                    	SaveManager.bestDistance = int.Parse(gameDataParsed["BEST_DISTANCE"].Value);
					}
					catch(Exception)
					{
						Bugsnag.Notify(new Exception("BEST_DISTANCE"));
					}
                    break;

                case "GAME_TIME":
					try
					{
                    	// Parsed as a float, unlike the integer fields around it.
                    	SaveManager.totalGameTime = float.Parse(gameDataParsed["GAME_TIME"].Value);
					}
					catch(Exception)
					{
						Bugsnag.Notify(new Exception("GAME_TIME"));
					}
                    break;

                case "COINS_LIFETIME":
					try
					{
                    	SaveManager.coinsLifetime = int.Parse(gameDataParsed["COINS_LIFETIME"].Value);
					}
					catch(Exception)
					{
						Bugsnag.Notify(new Exception("COINS_LIFETIME"));
					}
                    break;

                case "COINS_MAGNET":
					try
					{
                    	SaveManager.coinsWithMagnet = int.Parse(gameDataParsed["COINS_MAGNET"].Value);
					}
					catch(Exception)
					{
						Bugsnag.Notify(new Exception("COINS_MAGNET"));
					}
                    break;

                case "POW_USED":
					try
					{
                    	SaveManager.powerupsLifetime = int.Parse(gameDataParsed["POW_USED"].Value);
					}
					catch(Exception)
					{
						Bugsnag.Notify(new Exception("POW_USED"));
					}
                    break;

                case "SCREEN_TAPS":
					try
					{
                    	SaveManager.tapsLifetime = int.Parse(gameDataParsed["SCREEN_TAPS"].Value);
					}
					catch(Exception)
					{
						Bugsnag.Notify(new Exception("SCREEN_TAPS"));
					}
                    break;

                case "CRASHES":
					try
					{
                    	SaveManager.crashes = int.Parse(gameDataParsed["CRASHES"].Value);
					}
					catch(Exception)
					{
						Bugsnag.Notify(new Exception("CRASHES"));
					}
                    break;

                case "DEATH_TURTLE":
					try
					{
                    	SaveManager.deathsByTurtle = int.Parse(gameDataParsed["DEATH_TURTLE"].Value);
					}
					catch(Exception)
					{
						Bugsnag.Notify(new Exception("DEATH_TURTLE"));
					}
                    break;

                case "DEATH_MINE":
					try
					{
                    	SaveManager.deathsByMine = int.Parse(gameDataParsed["DEATH_MINE"].Value);
					}
					catch(Exception)
					{
						Bugsnag.Notify(new Exception("DEATH_MINE"));
					}
                    break;

                case "DEATH_LASER":
					try
					{
                    	SaveManager.deathsByLaser = int.Parse(gameDataParsed["DEATH_LASER"].Value);
					}
					catch(Exception)
					{
						Bugsnag.Notify(new Exception("DEATH_LASER"));
					}
                    break;

                case "REVIVE_USED":
					try
					{
                    	SaveManager.reviveUsedLifetime = int.Parse(gameDataParsed["REVIVE_USED"].Value);
					}
					catch(Exception)
					{
						Bugsnag.Notify(new Exception("REVIVE_USED"));
					}
                    break;

                case "POW_MAGNET":
					try
					{
						SaveManager.magnet = int.Parse(gameDataParsed["POW_MAGNET"].Value);
					}
					catch(Exception)
					{
						Bugsnag.Notify(new Exception("POW_MAGNET"));
					}
                    break;

                case "POW_MAGNET_DUR":
					try
					{
						SaveManager.magnetSeconds = int.Parse(gameDataParsed["POW_MAGNET_DUR"].Value);
					}
					catch(Exception)
					{
						Bugsnag.Notify(new Exception("POW_MAGNET_DUR"));
					}
                    break;

                case "POW_MAGNET_CD":
					try
					{
						SaveManager.magnetCooldown = int.Parse(gameDataParsed["POW_MAGNET_CD"].Value);
					}
					catch(Exception)
					{
						Bugsnag.Notify(new Exception("POW_MAGNET_CD"));
					}
                    break;

                case "POW_SPEED_NO":
					try
					{
						SaveManager.extraSpeed = int.Parse(gameDataParsed["POW_SPEED_NO"].Value);
					}
					catch(Exception)
					{
						Bugsnag.Notify(new Exception("POW_SPEED_NO"));
					}
                    break;

                case "POW_WAVE_NO":
					try
					{
						SaveManager.sonicWave = int.Parse(gameDataParsed["POW_WAVE_NO"].Value);
					}
					catch(Exception)
					{
						Bugsnag.Notify(new Exception("POW_WAVE_NO"));
					}
                    break;

                case "POW_WAVE_CD":
					try
					{
						SaveManager.sonicWaveCooldown = int.Parse(gameDataParsed["POW_WAVE_CD"].Value);
					}
					catch(Exception)
					{
						Bugsnag.Notify(new Exception("POW_WAVE_CD"));
					}
                    break;

                case "POW_SHIELD_NO":
					try
					{
						SaveManager.shield = int.Parse(gameDataParsed["POW_SHIELD_NO"].Value);
					}
					catch(Exception)
					{
						Bugsnag.Notify(new Exception("POW_SHIELD_NO"));
					}
                    break;

                case "POW_SHIELD_CD":
					try
					{
						SaveManager.shieldCooldown = int.Parse(gameDataParsed["POW_SHIELD_CD"].Value);
					}
					catch(Exception)
					{
						Bugsnag.Notify(new Exception("POW_SHIELD_CD"));
					}
                    break;

                case "POW_REVIVE_NO":
					try
					{
						SaveManager.revive = int.Parse(gameDataParsed["POW_REVIVE_NO"].Value);
					}
					catch(Exception)
					{
						Bugsnag.Notify(new Exception("POW_REVIVE_NO"));
					}
                    break;

                case "COINS_AMMOUNT":
					try
					{
						SaveManager.coinAmmount = int.Parse(gameDataParsed["COINS_AMMOUNT"].Value);
					}
					catch(Exception)
					{
						Bugsnag.Notify(new Exception("COINS_AMMOUNT"));
					}
                    break;
                
                case "SKIN2_UN":
					try
					{
						SaveManager.skin2Unlocked = int.Parse(gameDataParsed["SKIN2_UN"].Value);
					}
					catch(Exception)
					{
						Bugsnag.Notify(new Exception("SKIN2_UN"));
					}
                    break;

                case "SKIN3_UN":
					try
					{
						SaveManager.skin3Unlocked = int.Parse(gameDataParsed["SKIN3_UN"].Value);
					}
					catch(Exception)
					{
						Bugsnag.Notify(new Exception("SKIN3_UN"));
					}
                    break;

                case "SKIN4_UN":
					try
					{
						SaveManager.skin4Unlocked = int.Parse(gameDataParsed["SKIN4_UN"].Value);
					}
					catch(Exception)
					{
						Bugsnag.Notify(new Exception("SKIN4_UN"));
					}
                    break;

                case "SKIN5_UN":
					try
					{
						SaveManager.skin5Unlocked = int.Parse(gameDataParsed["SKIN5_UN"].Value);
					}
					catch(Exception)
					{
						Bugsnag.Notify(new Exception("SKIN5_UN"));
					}
                    break;

                case "SKIN6_UN":
					try
					{
						SaveManager.skin6Unlocked = int.Parse(gameDataParsed["SKIN6_UN"].Value);
					}
					catch(Exception)
					{
						Bugsnag.Notify(new Exception("SKIN6_UN"));
					}
					break;

                case "SKIN7_UN":
					try
					{
						SaveManager.skin7Unlocked = int.Parse(gameDataParsed["SKIN7_UN"].Value);
					}
					catch(Exception)
					{
						Bugsnag.Notify(new Exception("SKIN7_UN"));
					}
                    break;

                case "PLAYER_ID":
					try
					{
						// A missing id keeps the local one, as a missing number does.
						if (string.IsNullOrEmpty(gameDataParsed["PLAYER_ID"].Value)) throw new FormatException();
						// The server can assign or replace the player id here; later syncs send it
						// as PLAYER_ID, and ConnectionResult checks it at startup.
						SaveManager.UID = gameDataParsed["PLAYER_ID"].Value;
					}
					catch(Exception)
					{
						Bugsnag.Notify(new Exception("PLAYER_ID"));
					}
                    break;

                case "MISS_DATA_STR":
					// The mission list is JSON text of its own, so it gets a separate parse, and
					// the loop waits for that parse before moving to the next key.
					string missionDataString = gameDataParsed["MISS_DATA_STR"].Value;
					yield return StartCoroutine(ParseMissionData(missionDataString));
                    break;

                default:
                    break;
            }
        }

        Util.Log("------- PARSING USER_GAME_DATA ENDED -------");

        // Saved once after all keys, so a field that failed keeps its earlier local value in the
        // saved data.
        SaveManager.SaveData();

        guiManager.UpdateCoinText();
        guiManager.UpdateDisplay();
        guiManager.UpdatePlayerStats();
        guiManager.UpdateShopDisplay();
    }

	/// <summary>
	/// Restores mission slots from the server list. For each slot index below missionData.Length it
	/// reads entry [i][0] as the mission id and [i][1] as the progress, each in its own try, so a
	/// bad id does not block the progress and a bad progress does not block the id.
	/// missionDataString is cleared first and then receives one id per slot through
	/// SetMissionDataString.
	/// </summary>
	private IEnumerator ParseMissionData(string missionString)
    {
        Util.Log("------- PARSING USER_GAME_DATA !! MISS_DATA_STR !!... -------");

		var missionDataParsed = JSON.Parse (missionString);

        SaveManager.missionDataString = String.Empty;

        for (int i = 0; i < SaveManager.missionData.Length; i++)
        {
            // Mission ID.
            var missionId = string.Empty;

            try
            {
                // A JSONNode converts implicitly to its string value, so the entry [12,3,0,10]
                // gives "12" here.
                missionId = missionDataParsed[i][0];
                SaveManager.missionID[i] = int.Parse(missionId);

                missionManager.SetMissionDataString(missionId);
            }
            catch(Exception)
            {
                // A missing or malformed entry keeps the slot's local mission and is reported, as
                // the other fields are.
                missionManager.SetMissionDataString(SaveManager.missionID[i].ToString());
                Bugsnag.Notify(new Exception("MISS_DATA_STR"));
            }

            // Mission progress.
            var progress = string.Empty;

            try
            {
                progress = missionDataParsed[i][1];
                // If this parse fails, the slot keeps its local progress.
                SaveManager.missionData[i] = int.Parse(progress);
            }
            catch(Exception)
            {
                Bugsnag.Notify(new Exception("MISS_DATA_STR"));
            }
        }


        // Saves and then reloads, so the SaveManager arrays and the mission manager's state both
        // come from what was just written.
        SaveManager.SaveMissionData();
        SaveManager.LoadMissionData();
        missionManager.LoadData();

        Util.Log("------- PARSING USER_GAME_DATA !! MISS_DATA_STR !! ENDED -------");
        yield return null;
    }

    // Beginning
    private void DataResponse()
    {
        Util.Log("DATA RESPONSE");

        // Startup callback for SyncData. It removes itself from RespondAction so later replies do
        // not call Init again, then goes on to Init.
        Data.RespondAction -= DataResponse;

        Init();
    }
    
    /// <summary>
    /// Credits a consumed store product. It clears the recorded product, counts one bundle event
    /// for missions, adds the coins to both the balance and the lifetime total, saves, and plays
    /// the coin animation. For 500 coins on a balance of 200 and a lifetime total of 1000, the two
    /// become 700 and 1500.
    /// </summary>
    private void AddCoins(int consumableCoinsToAdd)
    {
        AnalyticsEvents.SetProductPurchased(String.Empty);

        missionManager.BundleEvent(1);

        SaveManager.coinAmmount += consumableCoinsToAdd;
        SaveManager.coinsLifetime += consumableCoinsToAdd;

        SaveManager.SaveData();
        guiManager.StartCoinsAnim(consumableCoinsToAdd);
    }
    
    /// <summary>
    /// Android step after the Facebook login: it removes itself and asks GManager to connect to
    /// Google Play, whose LoginFinished then reaches CheckAchievements.
    /// </summary>
    private void GLoginFinished()
    {
        FBManager.LoginFinished -= GLoginFinished;

        Util.Log("Level Manager - delegate - calling  GManager.AutoConnect");

        GManager.AutoConnect();
    }

    // Coin collecting
	public void CoinCollected(Vector3 contactPoint)
	{
		// Counts the coin for this run only; the saved balance changes only in SaveStats. Missions
		// get the running count and whether the player is already dead.
		collectedCoins++;
        guiManager.UpdateCoins(collectedCoins);
        levelGenerator.AddCoinParticle(contactPoint);

        missionManager.CoinEvent(collectedCoins, playerManager.isDead);
	}

    // Collisions
	public void Collision(string collidedWith, Vector2 contactPoint)
	{
        // Shows an explosion at the contact point, then passes the name of what was hit to the
        // mission system.
        levelGenerator.AddExplosionParticle(contactPoint);

		missionManager.CollisionEvent (collidedWith);
	}

    // Powerups
	public void PowerupPickup(String name)
    {
        Util.Log("Picked up " + name + " powerup!");

        // Powerup pickups reach missions through CollisionEvent with the powerup's name, the same
        // path that obstacle hits take.
        missionManager.CollisionEvent(name);

        guiManager.ShowPowerup(name);

        // Determine if tutorial should be shown.
        bool shouldShowTutorial = false;

        // Only ExtraSpeed, Shield and SonicBlast can trigger a tutorial here, and only while their
        // tutorial flag is not 1, the player is alive and the player can use powerups. Revive,
        // BuyRevive and Magnet never do; the magnet tutorial starts from ResumeLevel and
        // StartIntro instead.
        switch (name)
        {
            case "ExtraSpeed":
                if(SaveManager.speedTutorial != 1 && playerManager.isDead == false && playerManager.CanUsePowerup()) 
                    {
                        shouldShowTutorial = true;
                    }
                break;

            case "Shield":
                if(SaveManager.shieldTutorial != 1 && playerManager.isDead == false && playerManager.CanUsePowerup()) 
                    {
                        shouldShowTutorial = true;
                    }
                break;

            case "SonicBlast":
                if(SaveManager.sonicWaveTutorial != 1 && playerManager.isDead == false && playerManager.CanUsePowerup()) 
                    {
                        shouldShowTutorial = true;
                    }
                break;

            case "Revive":
                
                break;

            case "BuyRevive":
                
                break;

            case "Magnet":

                break;
        }

        // Call tutorial if needed.
        if (shouldShowTutorial)
        {
            CallPowerUpTutorial(name);
        }
    }

    /// <summary>
    /// ResumeLevel is subscribed before the pause, so closing the tutorial resumes the run, and
    /// ResumeLevel then removes that subscription itself.
    /// </summary>
    private void CallPowerUpTutorial(String name)
    {
        Util.Log("Calling tutorial for " + name);

        tutorialManager.CallbackAction += ResumeLevel;
        PauseLevel();

        tutorialManager.TutorialPowerUps(name);
    }

    // Quits
    public void Restart()
    {
        // Reset level
        levelGenerator.Reset();
        // Mission progress is saved after the level and player reset and before the next run
        // begins.
        playerManager.Reset();
        missionManager.SaveData();

        // Start next round
        StartLevel();
    }

    public void QuitToMain()
    {
        // Kills every DOTween tween in the game, not only this component's, before the scene
        // objects reset.
        DG.Tweening.DOTween.KillAll();

        playerStats.StopTimeCounter();

        playerManager.ResetToInit();
        levelGenerator.ResetToInit();

        touchToPlay.SetActive(true);

        // Adds this run's coins and distance to the saved totals, then saves and reloads the
        // missions.
        SaveLoadData();
    }
    
    /// <summary>
    /// Starts a run from the touch-to-play state. It hides the prompt, logs the run start, starts
    /// the play timer, zeroes the run's coins and reports 0 to missions, then enables the
    /// submarine, starts generation and shows the main UI.
    /// </summary>
    public void StartLevel()
    {
        touchToPlay.SetActive(false);

        AnalyticsEvents.DesignEvent(Util.ConcatStringsEventID(DataValues.GAME, DataValues.RUN, DataValues.START));

        playerStats.StartTimeCounter();

        collectedCoins = 0;

        missionManager.CoinEvent(collectedCoins, playerManager.isDead);

        playerManager.EnableSubmarine();

        levelGenerator.StartToGenerate();

        guiManager.ShowMainUI();
    }

    /// <summary>
    /// Waits 0.2 seconds so PauseLevel can cancel it in that gap through magnetTutorialEnumerator.
    /// When it fires, it subscribes ResumeLevel for the tutorial's close, pauses the run and opens
    /// the magnet tutorial.
    /// </summary>
    private IEnumerator MagnetTutorial()
    {
        yield return new WaitForSeconds(0.2f);
        tutorialManager.CallbackAction += ResumeLevel;
        PauseLevel();

        tutorialManager.TutorialPowerUps("Magnet");
        yield return null;
    }
    
    /// <summary>
    /// Freezes the run: stops the play timer and puts the player, the level generator and the
    /// powerup manager into their pause state.
    /// </summary>
    public void PauseLevel()
    {
        // Only the most recently started routine is tracked.
        if (magnetTutorialEnumerator != null) StopCoroutine(magnetTutorialEnumerator);

        AudioManager.Instance.PlaySonar();

        playerStats.StopTimeCounter();

		// Stop everything in scene
        playerManager.SetPauseState(true);
        levelGenerator.SetPauseState(true);
        powerupManager.SetPauseState(true);
    }

    /// <summary>
    /// Undoes PauseLevel and drops its own tutorial subscription. If the player owns a magnet
    /// (magnet not 0) and the magnet tutorial flag is not 1, it schedules MagnetTutorial, which
    /// pauses the run again 0.2 seconds later.
    /// </summary>
    public void ResumeLevel()
    {
        AudioManager.Instance.PlaySonar();

        tutorialManager.CallbackAction -= ResumeLevel;

		// Start everything in scene
        playerStats.StartTimeCounter();

        playerManager.SetPauseState(false);
        levelGenerator.SetPauseState(false);
        powerupManager.SetPauseState(false);

        if( SaveManager.magnet != 0 && SaveManager.magnetTutorial != 1 ) 
        {
            StartCoroutine(magnetTutorialEnumerator = MagnetTutorial());
        }
    }

    /// <summary>
    /// Ends a run after a crash: stops the timer, calls StopGeneration with 2 and shows the crash
    /// screen 2.5 seconds later.
    /// </summary>
    public void StopLevel()
    {
        playerStats.StopTimeCounter();

        levelGenerator.StopGeneration(2f);

        StartCoroutine(FunctionLibrary.CallWithDelay(guiManager.ShowCrashScreen, 2.5f));
    }
    
    /// <summary>
    /// The player is revived at once, but generation continues only after 0.75 seconds.
    /// </summary>
    public void ReviveUsed()
    {
        // Add revive to player
        playerManager.Revive();

        // Start generating
        StartCoroutine(FunctionLibrary.CallWithDelay(levelGenerator.ContinueGeneration, 0.75f));
    }

    // Called from pause menu in-game and when the level is stopped.
    public void SaveLoadData()
    {
        // Missions save and then reload, so the mission manager reflects what was just stored.
        SaveStats();
        missionManager.SaveData();
        missionManager.LoadData();
    }
    
    /// <summary>
    /// Read access to the current run's coin count.
    /// </summary>
    public int CollectedCoins()
    {
        return collectedCoins;
    }
    
    /// <summary>
    /// Merges the run into the saved stats. The best distance is replaced and submitted to GManager
    /// only when it is beaten; total distance and coins always grow. A run of 800 against a best of
    /// 1200 leaves the best alone and adds 800 to the total, while a run of 1500 sets the best to
    /// 1500 and submits it.
    /// </summary>
    private void SaveStats()
    {
		//Save distance
        if (SaveManager.bestDistance < levelGenerator.CurrentDistance())
        {
            SaveManager.bestDistance = levelGenerator.CurrentDistance();

            GManager.SubmitScore(SaveManager.bestDistance);
        }
		SaveManager.totalDistance += levelGenerator.CurrentDistance();

		//Save coins
		SaveManager.coinAmmount += collectedCoins;
        SaveManager.coinsLifetime += collectedCoins;

		//Save
		SaveManager.SaveData();
    }

	//Intro
	public void StartIntro()
    {
		// Same start-of-run steps as StartLevel: the analytics event, hiding the prompt, the
		// timer, and zeroing the run's coins.
		AnalyticsEvents.DesignEvent (Util.ConcatStringsEventID (DataValues.GAME, DataValues.RUN, DataValues.START));

        touchToPlay.SetActive(false);

        playerStats.StartTimeCounter();

        collectedCoins = 0;

        missionManager.CoinEvent(collectedCoins, playerManager.isDead);

		// If the controls tutorial is not yet marked 1, it waits for the player's CallbackAction
		// to start it. Otherwise the main UI opens when the player raises InitUiEvent.
		if (SaveManager.controlsTutorial != 1) 
		{
            playerManager.CallbackAction += StartTutorial;
        } 
		else 
		{
            playerManager.InitUiEvent += InitMainUI;
        }

        // A magnet tutorial is queued here only when the controls tutorial flag is not 0, the
        // player owns a magnet and the magnet tutorial is not done. With the flag at 0, the
        // controls tutorial runs alone, and the magnet tutorial can follow through ResumeLevel
        // once it ends.
        if ( SaveManager.controlsTutorial != 0 && SaveManager.magnet != 0 && SaveManager.magnetTutorial != 1) 
        {
            playerManager.CallbackAction += StartMagnetTutorial;
        }

        // The player's intro movement and the level intro start together. Powerups are unpaused
        // here because StartIntro does not call ResumeLevel.
        StartCoroutine(playerManager.WaitToMoveSub());
        levelGenerator.StartIntro();
        powerupManager.SetPauseState(false);

        AudioManager.Instance.PlaySonar();
    }

    /// <summary>
    /// One-shot handler that removes itself before opening the main UI.
    /// </summary>
    private void InitMainUI()
    {
        playerManager.InitUiEvent -= InitMainUI;
        guiManager.InitMainUI (true);
    }

    /// <summary>
    /// One-shot handler that starts MagnetTutorial and keeps its enumerator for PauseLevel.
    /// </summary>
    private void StartMagnetTutorial()
    {
        playerManager.CallbackAction -= StartMagnetTutorial;
        StartCoroutine(magnetTutorialEnumerator = MagnetTutorial());
    }

    /// <summary>
    /// One-shot handler; the controls tutorial itself runs in the Tutorial coroutine.
    /// </summary>
    private void StartTutorial()
    {
        playerManager.CallbackAction -= StartTutorial;
        StartCoroutine(Tutorial());
    }

    /// <summary>
    /// Waits 0.1 seconds, subscribes EndTutorialControls for the tutorial's close, pauses the run,
    /// hides the main UI and opens the controls tutorial.
    /// </summary>
    private IEnumerator Tutorial()
    {
        yield return new WaitForSeconds(0.1f);
        tutorialManager.CallbackAction += EndTutorialControls;
        PauseLevel();
        guiManager.HideMainUI();
        tutorialManager.TutorialControls();
        yield return null;
    }
    
    private void EndTutorialControls()
    {
        // One-shot, so later tutorials only resume the level.
        tutorialManager.CallbackAction -= EndTutorialControls;

        guiManager.ShowMainUI();
        // ResumeLevel unpauses the run and may queue the magnet tutorial.
        ResumeLevel();
    }
}
