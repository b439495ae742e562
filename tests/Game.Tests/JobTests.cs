/*
 * Plays each job of the game end to end. A test seeds the saves file or the server, launches on a
 * platform, and drives the scene with command lines and timed waits. It then checks the scene, the
 * saves file, the server's records and the recorded service calls. Checks placed between wait
 * lines depend on the seconds waited before them, so changing a wait can move a threshold. The
 * base class rebuilds a first-start state for each test, and Relaunch carries only the saves and
 * the server from one launch to the next.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using DG.Tweening;
using Facebook.Unity;
using ParticlePlayground;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;
using URandom;
using Xunit;

/// <summary>One test for each job of the game, played through the example's scene and commands.</summary>
public class JobTests : GameTest
{
    /// <summary>
    /// Runs once for each platform. Only the iphone launch is expected to print the local sign-in
    /// line, and only the android launch to leave Google Play connected.
    /// </summary>
    [Theory]
    [InlineData("desktop")]
    [InlineData("android")]
    [InlineData("iphone")]
    public void Start_syncs_the_saved_player_and_closes_the_loader(string platform)
    {
        // A saved id and coin count must reach the server at start, so player 1005's record has to
        // carry COINS_AMMOUNT 40.
        PlayerPrefs.SetString("UID", "1005");
        PlayerPrefs.SetInt("coinAmmount", 40);
        Launch(platform);

        Assert.Contains("\"COINS_AMMOUNT\":\"40\"", server.Players["1005"].data);
        Assert.False(Shown("LoaderPanel"));
        Assert.Equal("Mine sweeper", Text("Mission0Title"));
        Assert.Equal(platform == "iphone", output.ToString().Contains("Local game service sign-in: "));
        Assert.Equal(platform == "android", GooglePlayConnection.State == GPConnectionState.STATE_CONNECTED);
    }

    /// <summary>
    /// The crash screen is expected between two and three seconds after StopLevel: it is absent
    /// after wait 2 and shown after one more second.
    /// </summary>
    [Fact]
    public void A_run_plays_from_the_intro_to_the_crash_and_saves_on_quit()
    {
        Launch();
        Do("LevelManager.StartIntro", "wait 2");
        Assert.True(Shown("ControlsTutorial"));
        // The two coin pickups set the run counter to 2, and that same 2 is what the saves must
        // hold as coinAmmount after quitting.
        Do("TutorialManager.CloseTutorial", "wait 3", "LevelManager.CoinCollected", "LevelManager.CoinCollected");
        Assert.Equal("2", Text("RunCoins"));

        Do("LevelManager.PowerupPickup Shield", "wait 1");
        Assert.True(Shown("ShieldTutorial"));
        // While the shield tutorial is open, the obstacle layer is expected to be paused.
        Assert.True(Get<MovingObstacleLayerTEST>("Obstacles").paused);
        Do("TutorialManager.CloseTutorial", "wait 5", "PlayerManager.isDead=true", "LevelManager.StopLevel", "wait 2");
        Assert.False(Shown("CrashScreen"));
        Do("wait 1");
        Assert.True(Shown("CrashScreen"));

        // The run's distance is read before quitting. The saved best must equal it exactly, and
        // the run is expected to have covered 50 to 120 by then.
        int distance = Get<LevelGenerator>("LevelGenerator").CurrentDistance();
        Do("LevelManager.QuitToMain");
        Assert.InRange(distance, 50, 120);
        Assert.Equal(distance.ToString(), Saved("bestDistance"));
        Assert.Equal("2", Saved("coinAmmount"));
        Assert.True(Shown("TouchToPlay"));
    }

    [Fact]
    public void Obstacle_groups_come_from_the_benchmark_the_distance_reached()
    {
        Launch();
        Do("LevelManager.StartIntro", "wait 2", "TutorialManager.CloseTutorial", "wait 3");
        // Right after the intro, the newest group comes from benchmark 0.
        Assert.Equal(0, NewestGroup().BenchmarkIndex);

        // After 30 more seconds the distance has passed the next benchmark. The newest group then
        // has index 1, and all its prefabs come from that benchmark's list.
        Do("wait 30");
        ObstacleContainer group = NewestGroup();
        Assert.Equal(1, group.BenchmarkIndex);
        string[] bench300 = { "Laser", "MineChain", "Coin", "HindgeMine", "LaserBeamSmall", "SubmarineWreck" };
        Assert.NotEmpty(group.Prefabs);
        Assert.All(group.Prefabs, p => Assert.Contains(p.name, bench300));
    }

    /// <summary>
    /// The last of the layer's active elements is taken as the newest group spawned.
    /// </summary>
    static ObstacleContainer NewestGroup()
    {
        return Get<MovingObstacleLayerTEST>("Obstacles").activeElements.Last().GetComponent<ObstacleContainer>();
    }

    [Fact]
    public void Level_export_writes_the_containers_layout_in_the_format_the_factory_reads()
    {
        // The export writes into Assets/Resources under the working directory, so the test points
        // that directory at a new temporary project. It restores both the directory and the
        // culture in finally, because later tests share the process.
        string project = Directory.CreateTempSubdirectory().FullName;
        Directory.CreateDirectory(Path.Combine(project, "Assets", "Resources"));
        string working = Environment.CurrentDirectory;
        CultureInfo culture = CultureInfo.CurrentCulture;
        Environment.CurrentDirectory = project;
        try
        {
            Scene.Build();
            Host.Load(false);
            // Moves the first obstacle of the first group of the first container to y 2.5, which
            // is read back from the file below.
            Get<JSONLevelCreator>("JSONLevelCreator").Container.GetChild(0).GetChild(0).GetChild(0).localPosition = new Vector3(0, 2.5f, 0);
            // Under de-DE a culture-aware format would write 2,5, but the file must still hold
            // 2.5.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            Do("JSONLevelCreator.Do");
        }
        finally
        {
            Environment.CurrentDirectory = working;
            CultureInfo.CurrentCulture = culture;
        }

        JSONNode level = JSON.Parse(File.ReadAllText(Path.Combine(project, "Assets", "Resources", "Level.json")));
        Assert.Equal("0", level["elements"][0]["bench"].Value);
        Assert.Equal("2.5", level["elements"][0]["groups"][0]["Mine"][0]["y"].Value);
        // The first group is expected to hold two coins, and the second container's first laser a
        // rotZ of 90.
        Assert.Equal(2, level["elements"][0]["groups"][0]["Coin"].Count);
        Assert.Equal("90", level["elements"][1]["groups"][0]["Laser"][0]["rotZ"].Value);
    }

    /// <summary>
    /// The slot string and the missionID2 key seed the three missions. Two mine hits then make 2/3,
    /// one speed pickup 1/2, and ten coins 10/10, which also shows that slot's share button.
    /// </summary>
    [Fact]
    public void Missions_progress_complete_and_keep_their_progress_across_runs()
    {
        PlayerPrefs.SetString("missionDataString", "013");
        PlayerPrefs.SetInt("missionID2", 3);
        Launch();
        Do("LevelManager.StartIntro", "wait 2", "TutorialManager.CloseTutorial", "wait 1",
            "LevelManager.Collision Mine", "LevelManager.Collision Mine", "LevelManager.PowerupPickup ExtraSpeed", "wait 1", "TutorialManager.CloseTutorial");
        for (int i = 0; i < 10; i++) Do("LevelManager.CoinCollected");
        Do("PlayerManager.isDead=true", "LevelManager.StopLevel", "wait 3");
        Assert.Equal("2/3", Text("Mission0Status"));
        Assert.Equal("1/2", Text("Mission1Status"));
        Assert.Equal("10/10", Text("Mission2Status"));
        Assert.True(Shown("Mission2ShareButton"));
        Do("LevelManager.QuitToMain");

        // After the relaunch the first slot counts only the new run's single mine (1/3), and the
        // second restarts at 0/2. The third keeps 10/10, because its progress carries across runs.
        Relaunch();
        Do("LevelManager.StartIntro", "wait 2", "LevelManager.Collision Mine", "PlayerManager.isDead=true", "LevelManager.StopLevel", "wait 3");
        Assert.Equal("1/3", Text("Mission0Status"));
        Assert.True(Get<ObstacleMission>("MineMission").IsCompleted());
        Assert.Equal("0/2", Text("Mission1Status"));
        Assert.Equal("10/10", Text("Mission2Status"));
    }

    [Fact]
    public void Sign_in_restores_every_field_that_the_server_holds_for_the_account()
    {
        // Another device stores this data under the Facebook account first. The sign-in must then
        // copy each field into the saves. MISS_DATA_STR [[3,5],[1,1],[4,0]] becomes
        // missionDataString 314, made from the first number of each pair. missionData0 becomes 5,
        // the first pair's second number, so slot 0 shows mission 3's title.
        ServerHolds("FACEBOOK", StubAccounts.facebook.userId,
            "{\"PLAYER_ID\":\"1001\",\"BEST_DISTANCE\":\"900\",\"COINS_AMMOUNT\":\"777\",\"POW_SHIELD_NO\":\"4\",\"MISS_DATA_STR\":\"[[3,5],[1,1],[4,0]]\"}");
        Launch();
        Do("FacebookManager.FBLogin", "wait 2");

        // The server's PLAYER_ID replaces the local id.
        Assert.Equal("1001", SaveManager.UID);
        Assert.Equal("777", Saved("coinAmmount"));
        Assert.Equal("900", Saved("bestDistance"));
        Assert.Equal("4", Text("ShieldCount"));
        Assert.Equal("314", Saved("missionDataString"));
        Assert.Equal("5", Saved("missionData0"));
        Assert.Equal("Treasure", Text("Mission0Title"));
    }

    [Fact]
    public void Facebook_sign_in_shows_the_player_keeps_the_server_id_and_signs_out()
    {
        Launch();
        // Signing in records the Facebook medium under server id 1001 and saves that id. The
        // account's name and picture must also be shown.
        Do("FacebookManager.FBLogin", "wait 2");

        Assert.Equal("Alex Local", Text("ProfileName"));
        Assert.NotNull(Get<Image>("ProfilePicture").sprite.texture.bytes);
        Assert.Equal("FACEBOOK", server.Players["1001"].medium);
        Assert.Equal("1001", Saved("UID"));
        Assert.True(Shown("FacebookLogoutButton") && Shown("FacebookInviteButton") && !Shown("FacebookLoginButton"));

        // Calling FBLogin again while signed in signs out and swaps the buttons back.
        Do("FacebookManager.FBLogin");
        Assert.False(FB.IsLoggedIn);
        Assert.True(Shown("FacebookLoginButton") && !Shown("FacebookLogoutButton"));
    }

    [Fact]
    public void Invites_record_the_new_friends_and_advance_the_invite_mission()
    {
        // One friend is already in the saved invite list. After the invite, the list must equal
        // the friend list exactly, with no duplicate, and missionData2 must read 3.
        PlayerPrefs.SetString("FBInvitesList", StubAccounts.facebook.friends[0]);
        Launch();
        Do("FacebookManager.FBLogin", "wait 2", "FacebookManager.InviteFBFriends");

        Assert.Equal(StubAccounts.facebook.friends, SaveManager.FBInvitesList);
        Assert.Equal("3", Saved("missionData2"));
        Assert.True(Get<SocialMission>("InviteMission").IsCompleted());
    }

    [Fact]
    public void Sharing_a_completed_mission_posts_it_and_advances_the_share_mission()
    {
        // Slot 0 holds mission 0 with progress 3, and slot 1 holds mission 4, so
        // Mission0ShareButton is available. Sharing posts mission 0's title, moves slot 1 to 1/1
        // and hides the button.
        PlayerPrefs.SetString("missionDataString", "041");
        PlayerPrefs.SetInt("missionID1", 4);
        PlayerPrefs.SetInt("missionData0", 3);
        Launch("android");
        Do("FacebookManager.FBLogin", "wait 2", "FacebookManager.FBShare Mission0ShareButton");

        Assert.Equal("Mine sweeper", FB.Posts.Single().title);
        Assert.Equal("1/1", Text("Mission1Status"));
        Assert.False(Shown("Mission0ShareButton"));
        Assert.Equal("1", Saved("missionData1"));
    }

    [Fact]
    public void An_invite_request_gives_the_invite_bonus_and_is_deleted()
    {
        Launch();
        // Sign-in handles the pending invite request. It saves the invite reward flag and deletes
        // exactly that request.
        Do("FacebookManager.FBLogin", "wait 2");

        Assert.Equal("1", Saved("rewardFromFacebookInvite"));
        Assert.Equal(new[] { "700000000000001_100000000000001" }, FB.DeletedRequests);
    }

    [Fact]
    public void A_starter_coins_link_adds_its_coins_once()
    {
        // The android launch follows the account's starter coins link and saves 250 coins. The
        // relaunch must not add them a second time.
        Launch("android");
        Assert.Equal("250", Saved("coinAmmount"));

        Relaunch("android");
        Assert.Equal(250, SaveManager.coinAmmount);
        Assert.Equal("250", Text("Coins"));
    }

    [Fact]
    public void The_submarine_post_and_the_picture_share_are_posted()
    {
        Launch("android");
        // Posts are recorded in order: the submarine post first, then the picture share, whose
        // texture is expected to be named blank.
        Do("FacebookManager.FBLogin", "wait 2", "FacebookManager.FBSubmarinePost", "FacebookShare.FacebookShare");

        Assert.Equal(DataValues.RUSTY_FBSHARE_CAPTION, FB.Posts[0].title);
        Assert.Contains("callback: ", output.ToString());
        Assert.Equal("blank", FB.Posts[1].picture.name);
    }

    [Fact]
    public void Google_sign_in_sends_the_credentials_and_follows_the_account_dialog()
    {
        // On android the launch signs in to Google with no command, so the server holds a GOOGLE
        // record under 1001 and that id is saved.
        Launch("android");
        Assert.Equal("Alex Local", Text("PlayerName"));
        Assert.Equal("GOOGLE", server.Players["1001"].medium);
        Assert.Equal("1001", SaveManager.UID);

        // Disconnecting restores the default name. The account dialog then prints the accounts and
        // leaves the connection up, and Connect while connected disconnects.
        Do("GoogleManager.DisconnectPlayer");
        Assert.Equal(DataValues.DEFAULT_PLAYER_NAME, Text("PlayerName"));
        Do("GoogleManager.GetAccs", "wait 0.1");
        Assert.Contains("alex.work@example.org", output.ToString());
        Assert.Equal(GPConnectionState.STATE_CONNECTED, GooglePlayConnection.State);
        Do("GoogleManager.Connect");
        Assert.Equal(GPConnectionState.STATE_DISCONNECTED, GooglePlayConnection.State);
    }

    [Fact]
    public void A_new_best_is_submitted_and_achievements_unlock_and_reset()
    {
        Launch("android");
        // The short run sets a best distance, and that best is submitted as the only score. The
        // one unlocked achievement is recorded and then cleared by the reset.
        Do("LevelManager.StartIntro", "wait 2", "TutorialManager.CloseTutorial", "wait 3", "LevelManager.QuitToMain",
            "GoogleManager.UnlockAchievement achievement_casper", "GoogleManager.ShowLeaderboard", "GoogleManager.showAchievementsUI");

        Assert.Equal(SaveManager.bestDistance, UM_GameServiceManager.Instance.submittedScores.Single().Value);
        Assert.Equal("achievement_casper", UM_GameServiceManager.Instance.unlockedAchievements.Single());
        Do("GoogleManager.ResetAchievements");
        Assert.Empty(UM_GameServiceManager.Instance.unlockedAchievements);

        // On amazon the same commands go to the Amazon manager, and the player's name is shown
        // without a space.
        Relaunch("amazon");
        Do("GoogleManager.SubmitScore 42", "GoogleManager.UnlockAchievement achievement_casper");
        Assert.Equal(42, SA_AmazonGameCircleManager.instance.submittedScores.Single().Value);
        Assert.Equal("AlexLocal", Text("PlayerName"));
    }

    [Fact]
    public void A_paid_and_validated_purchase_adds_the_bundles_coins()
    {
        Launch("android");
        int coins = SaveManager.coinAmmount;
        // The purchase needs both a payment and a server validation armed in advance.
        // 499coinbundle then sends AMMOUNT 499 to the server and adds 5000 coins.
        UM_InAppPurchaseManager.PayNextPurchase();
        server.ValidateNextPurchase();
        Do("GoogleManager.Purchase 499coinbundle", "wait 2", "GoogleManager.ListProducts");

        Assert.Contains("Id: 2999coinbundle", output.ToString());
        Assert.Equal("499", server.Purchases.Single().fields["AMMOUNT"]);
        Assert.Equal((coins + 5000).ToString(), Saved("coinAmmount"));
        // Once the purchase is handled, the recorded product is expected to be back to an empty
        // string and the loader closed.
        Assert.Equal("", AnalyticsEvents.ProductPurchased);
        Assert.False(Shown("LoaderPanel"));
    }

    [Fact]
    public void The_interstitial_is_shown_when_it_loads_if_asked()
    {
        // Built without Launch, so no platform is chosen and the game has not yet run. Setting the
        // flag and waiting a second shows one interstitial and clears the flag.
        Scene.Build();
        Host.Load();
        Do("GoogleManager.showInterstitialOnLoad=true", "wait 1");

        Assert.Equal(1, GoogleMobileAd.InterstitialsShown);
        Assert.False(GoogleManager.showInterstitialOnLoad);
    }

    [Fact]
    public void The_reminder_is_scheduled_and_a_launch_from_it_pays_100_coins()
    {
        // A launch from notification 7 adds 100 coins on top of the 250 from the android starter
        // link, giving 350. It also schedules one reminder three days out: 3 × 24 × 3600 = 259200
        // seconds, with a text from the known list.
        UM_NotificationController.LaunchNotificationId = 7;
        Launch("android");

        UM_LocalNotification reminder = UM_NotificationController.Instance.scheduled.Single();
        Assert.Equal(3 * 24 * 3600, reminder.delaySeconds);
        Assert.Contains(reminder.text, DataValues.LocalNotificationTexts);
        Assert.Equal(350, SaveManager.coinAmmount);
    }

    [Fact]
    public void A_power_up_button_cools_down_glows_and_counts_its_charges()
    {
        Launch();
        // The speed button starts with one charge and is usable.
        Do("GUIManager.ShowMainUI", "wait 0.1", "SpeedButton.Initialize");
        var button = Get<PowerUpButton>("SpeedButton");
        Assert.True(button.GetComponent<Button>().interactable);
        Assert.Equal("1", Text("SpeedAmmount"));

        // Reset starts a cooldown with a glow, and the glow is visible after 0.25 s. At 5 s in
        // total the button is disabled and the fill is near 0.5, which puts the whole cooldown
        // near 10 s. By 10.1 s it is usable again.
        Do("SpeedButton.reset", "wait 0.25");
        Assert.NotEqual(0f, button.glow.color.a);
        Do("wait 4.75");
        Assert.False(button.GetComponent<Button>().interactable);
        Assert.InRange(button.CdTimerImage.fillAmount, 0.45f, 0.55f);
        Do("wait 5.1");
        Assert.True(button.GetComponent<Button>().interactable);

        // Stopping the glow clears its alpha, and EnableButton false sets the animator's Visible
        // to false.
        Do("SpeedButton.StopGlow", "wait 1", "SpeedButton.EnableButton false");
        Assert.Equal(0f, button.glow.color.a);
        Assert.False(button.GetComponent<Animator>().GetBool("Visible"));
    }

    [Fact]
    public void Jellyfish_swim_stop_when_paused_and_swim_again_on_resume()
    {
        Launch();
        Do("LevelManager.StartIntro", "wait 2", "TutorialManager.CloseTutorial", "wait 3");
        var layer = Get<JellyFishLayer>("JellyFishLayer");
        // The first jellyfish's child is away from the origin while it swims.
        Transform body = layer.activeElements[0].GetChild(0);
        Assert.NotEqual(Vector3.zero, body.localPosition);

        // Pausing must hold the child's position for a full second, and resuming must move it
        // within half a second.
        Do("LevelManager.PauseLevel");
        Vector3 paused = body.localPosition;
        Do("wait 1");
        Assert.Equal(paused, body.localPosition);
        Do("LevelManager.ResumeLevel", "wait 0.5");
        Assert.NotEqual(paused, body.localPosition);

        // With spawning off, every jellyfish is expected to have left the layer within 20 s.
        Do("JellyFishLayer.EnableSpawning false", "wait 20");
        Assert.Empty(layer.activeElements);
    }

    [Fact]
    public void Loader_spins_render_orders_are_set_and_the_torpedo_indicator_shortens()
    {
        // Without Launch the loader stays up. Its icon's z angle is expected between -359 and -1
        // while it spins, and exactly 0 once the loader is off.
        Scene.Build();
        Host.Load();
        Do("wait 0.5");
        Transform icon = Get<Transform>("LoaderIcon");
        Assert.InRange(icon.localEulerAngles.z, -359f, -1f);
        Do("GUIManager.DisableLoader", "wait 0.5");
        Assert.Equal(0f, icon.localEulerAngles.z);
        Assert.Equal(-10, Get<Renderer>("Background").sortingOrder);
        Assert.Equal(5, Get<Renderer>("Bubbles").sortingOrder);

        // After StartUpdate the lifetimes halve on a timer: 1 at the start, 0.5 on the main
        // particle by 2.1 s, and 0.25 on the child by 3.1 s.
        Do("TorpedoIndicator.StartUpdate");
        var torpedo = Get<TorpedoIndicatorParticleScript>("TorpedoIndicator");
        Assert.Equal(1f, torpedo.childParticle.lifetime);
        Do("wait 2.1");
        Assert.Equal(0.5f, torpedo.thisParticle.lifetime);
        Do("wait 1");
        Assert.Equal(0.25f, torpedo.childParticle.lifetime);
    }

    [Fact]
    public void Exponential_and_gamma_deviates_are_transformed()
    {
        // Normalize(0.5, 2) must equal -ln(1 - 0.5) / 2 = ln 2 / 2 ≈ 0.34657 to five places.
        Assert.Equal(Math.Log(2) / 2, ExponentialDistribution.Normalize(0.5f, 2f), 5);

        // The fixed seed makes the draws repeatable. The mean of 2000 gamma draws must lie near
        // the shape, 3 or 9, and shape 0 must be rejected.
        var twister = new NPack.MersenneTwister(7);
        double small = Enumerable.Range(0, 2000).Average(i => GammaDistribution.Normalize(ref twister, 3));
        double large = Enumerable.Range(0, 2000).Average(i => GammaDistribution.Normalize(ref twister, 9));
        Assert.InRange(small, 2.8, 3.2);
        Assert.InRange(large, 8.6, 9.4);
        Assert.Throws<ArgumentException>(() => GammaDistribution.Normalize(ref twister, 0));
    }
}
