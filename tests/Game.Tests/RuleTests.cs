/*
 * Checks single rules in isolation. Mission components are built on bare objects and fed progress
 * by direct calls. Other tests cover server data with bad or absent fields, purchases that are
 * unpaid, unvalidated or consumed without the server, invalid or reused deep links, level parsing
 * under a German culture, power-up cooldowns, and a start with the server closed. Most of these
 * launch through the base class and then read the saves file, the analytics events and the error
 * notifications. The mission tests call the components without any launch.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using GameAnalyticsSDK;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The rules, branches and error paths that the jobs rest on.</summary>
public class RuleTests : GameTest
{
    /// <summary>
    /// Each mission gets its own new object named after its type, so its fields start at their
    /// defaults and only what the test sets differs.
    /// </summary>
    static T Mission<T>() where T : MissionTemplate, new()
    {
        return new GameObject(typeof(T).Name).AddComponent<T>();
    }

    [Fact]
    public void Obstacle_missions_count_their_obstacle_in_one_run_or_across_runs()
    {
        var oneRun = Mission<ObstacleMission>();
        oneRun.missionType = ObstacleMission.MissionType.InOneRun;
        oneRun.crashedBy = "Mine";
        oneRun.requiredCrashes = 2;
        oneRun.requiredDistance = 100;
        // The first call reaches two mines at distance 50, and the second passes 100 with the
        // wrong obstacle. Neither completes the mission, though the status already reads 2/2.
        oneRun.UpdateMission(50, "Mine", 2, false);
        oneRun.UpdateMission(150, "Rock", 3, false);
        Assert.False(oneRun.IsCompleted());
        Assert.Equal("2/2", oneRun.MissionStatus());
        // Only this call, with both targets met and the last argument true, completes it. An
        // in-one-run mission reports 0 as its data to keep.
        oneRun.UpdateMission(150, "Mine", 2, true);
        Assert.True(oneRun.IsCompleted());
        Assert.Equal(0, oneRun.MissionData());

        var runs = Mission<ObstacleMission>();
        runs.missionType = ObstacleMission.MissionType.InMultipleRun;
        runs.crashedBy = "Mine";
        runs.requiredCrashes = 5;
        // Across runs, the stored 3 plus one mine gives 4/5 and data 4. Two more mines reach 6,
        // past the 5 required, and the status is then expected to read 2/5.
        runs.SetStoredValue(3);
        runs.UpdateMission(0, "Mine", 1, false);
        Assert.Equal("4/5", runs.MissionStatus());
        Assert.Equal(4, runs.MissionData());
        runs.UpdateMission(0, "Mine", 2, false);
        Assert.True(runs.IsCompleted());
        Assert.Equal("2/5", runs.MissionStatus());
    }

    [Fact]
    public void Power_up_missions_count_their_power_up_in_one_run_or_across_runs()
    {
        var oneRun = Mission<PowerUpMission>();
        oneRun.powerUpType = "Shield";
        oneRun.requiredUse = 2;
        // A single-run power-up mission ignores its stored 5 and reports 0 to keep. One shield
        // plus one magnet does not meet the 2 shields required.
        oneRun.SetStoredValue(5);
        oneRun.UpdateMission("Shield", 1);
        oneRun.UpdateMission("Magnet", 4);
        Assert.False(oneRun.IsCompleted());
        Assert.Equal(0, oneRun.MissionData());

        var runs = Mission<PowerUpMission>();
        runs.missionType = PowerUpMission.MissionType.InMultipleRun;
        runs.powerUpType = "Shield";
        runs.requiredUse = 2;
        // Across runs, the stored 1 shows as 1/2, and one more shield completes it with 2 to keep.
        runs.SetStoredValue(1);
        Assert.Equal("1/2", runs.MissionStatus());
        runs.UpdateMission("Shield", 1);
        Assert.True(runs.IsCompleted());
        Assert.Equal(2, runs.MissionData());
    }

    [Fact]
    public void Social_missions_keep_invites_as_received_and_shares_as_stored()
    {
        var invites = Mission<SocialMission>();
        invites.missionType = "invite";
        invites.requiredShares = 3;
        // An invite mission takes the count as received: stored 2, then 2 invites, still reads
        // 2/3. Share events leave it unchanged.
        invites.SetStoredValue(2);
        invites.UpdateMission("invite", 2);
        Assert.Equal("2/3", invites.MissionStatus());
        invites.UpdateMission("share", 9);
        Assert.False(invites.IsCompleted());

        var shares = Mission<SocialMission>();
        shares.missionType = "share";
        shares.requiredShares = 3;
        // A share mission adds to its store: 2 + 4 = 6 is kept as data, while the status stops at
        // 3/3.
        shares.SetStoredValue(2);
        shares.UpdateMission("share", 4);
        Assert.True(shares.IsCompleted());
        Assert.Equal("3/3", shares.MissionStatus());
        Assert.Equal(6, shares.MissionData());
    }

    [Fact]
    public void Tap_missions_take_the_latest_value_and_keep_nothing_from_one_run()
    {
        var oneRun = Mission<TapMission>();
        oneRun.requiredTaps = 10;
        // The one-run tap mission shows the latest count passed in and keeps 0. Once 10 taps with
        // true have completed it, a later 3 no longer lowers the status.
        oneRun.inOneRune = true;
        oneRun.UpdateMission(7, false);
        Assert.Equal("7/10", oneRun.MissionStatus());
        Assert.Equal(0, oneRun.MissionData());
        oneRun.UpdateMission(10, true);
        oneRun.UpdateMission(3, false);
        Assert.True(oneRun.IsCompleted());
        Assert.Equal("10/10", oneRun.MissionStatus());

        var runs = Mission<TapMission>();
        runs.requiredTaps = 10;
        // Without inOneRune, the stored value is kept as data.
        runs.SetStoredValue(4);
        Assert.Equal(4, runs.MissionData());
    }

    [Fact]
    public void A_missing_or_non_numeric_field_keeps_its_value_while_the_others_load()
    {
        PlayerPrefs.SetString("UID", "1005");
        PlayerPrefs.SetInt("bestDistance", 55);
        PlayerPrefs.SetInt("totalDistance", 70);
        // DISTANCE holds a non-number, and BEST_DISTANCE and PLAYER_ID are absent. So the saved
        // id, best and total keep their local values while coins and mission progress load, and
        // each distance field that could not be read is reported by its key.
        string data = "{\"DISTANCE\":\"far\",\"COINS_AMMOUNT\":\"321\",\"MISS_DATA_STR\":\"[[0,1],[1,0],[2,0]]\"}";
        ServerHolds("FACEBOOK", StubAccounts.facebook.userId, data);
        server.Players["1001"].data = data;
        Launch();
        Do("FacebookManager.FBLogin", "wait 2");

        Assert.Equal("1005", Saved("UID"));
        Assert.Equal("55", Saved("bestDistance"));
        Assert.Equal("70", Saved("totalDistance"));
        Assert.Equal("321", Saved("coinAmmount"));
        Assert.Equal("1", Saved("missionData0"));
        Assert.Contains(Bugsnag.Notified, e => e.Message == "DISTANCE");
        Assert.Contains(Bugsnag.Notified, e => e.Message == "BEST_DISTANCE");
    }

    [Fact]
    public void A_missing_mission_entry_keeps_the_slots_mission_and_the_sign_in_still_ends()
    {
        // The Google account's data lists only one mission pair. Slot 0 takes mission 4 with
        // progress 1, giving 412 and missionData0 1, while the other slots keep theirs. The key is
        // reported, and the loader still closes.
        ServerHolds("GOOGLE", StubAccounts.google.playerId, "{\"COINS_AMMOUNT\":\"321\",\"MISS_DATA_STR\":\"[[4,1]]\"}");
        Launch("android");

        Assert.False(Shown("LoaderPanel"));
        Assert.Equal("321", Saved("coinAmmount"));
        Assert.Equal("412", Saved("missionDataString"));
        Assert.Equal("1", Saved("missionData0"));
        Assert.Contains(Bugsnag.Notified, e => e.Message == "MISS_DATA_STR");
    }

    [Fact]
    public void An_unpaid_purchase_or_a_denied_one_adds_no_coins()
    {
        // Removing the app link means no starter coins, so any coins could only come from a
        // purchase. An unpaid purchase never reaches the server.
        StubAccounts.facebook.appLink = null;
        Launch("android");
        Do("GoogleManager.Purchase 099coinbundle", "wait 2");
        Assert.Empty(server.Purchases);

        // A paid purchase without server validation shows the fourth purchase loader text, then
        // closes the loader with coins still 0.
        UM_InAppPurchaseManager.PayNextPurchase();
        Do("GoogleManager.Purchase 099coinbundle", "wait 0.5");
        Assert.Equal(DataValues.LoaderTextsPurchase[3], Text("LoaderText"));
        Do("wait 1");
        Assert.False(Shown("LoaderPanel"));
        Assert.Equal(0, SaveManager.coinAmmount);
    }

    [Fact]
    public void Amazons_paid_purchases_are_consumed_at_once_and_counted_once_and_an_iphone_restore_fails()
    {
        StubAccounts.facebook.appLink = null;
        PlayerPrefs.SetInt("missionID0", 5);
        Launch("amazon");
        // On amazon a paid purchase is consumed at once with no server validation: 0999coinbundle
        // adds 15000 coins and logs a business event. The bundle mission's target is set to 3
        // after launch, so each purchase shows as one step: 1/3, then 2/3.
        Get<SocialMission>("BundleMission").requiredShares = 3;
        SA_AmazonBillingManager.PayNextPurchase();
        Do("GoogleManager.Purchase 0999coinbundle");
        Assert.Equal(15000, SaveManager.coinAmmount);
        Assert.Contains("business USD 999 Coin_Bundle BundlePurchase 0999coinbundle", GameAnalytics.Events);
        Assert.Empty(server.Purchases);
        Assert.Equal("1/3", Get<SocialMission>("BundleMission").MissionStatus());

        Do("LevelManager.QuitToMain");
        SA_AmazonBillingManager.PayNextPurchase();
        Do("GoogleManager.Purchase 0999coinbundle");
        Assert.Equal("2/3", Get<SocialMission>("BundleMission").MissionStatus());

        Relaunch("iphone");
        // On iphone, restoring purchases is expected to print a failure.
        Do("GoogleManager.RestorePurchase");
        Assert.Contains("Restore failed!", output.ToString());
    }

    [Fact]
    public void Consuming_a_known_product_adds_its_coins_and_an_unknown_one_is_reported()
    {
        StubAccounts.facebook.appLink = null;
        Launch("android");
        // Consuming 999coinbundle adds 15000 coins. The unknown id adds nothing and logs the no-id
        // error event.
        Do("GoogleManager.ConsumeProduct 999coinbundle", "GoogleManager.ConsumeProduct 42coinbundle");

        Assert.Equal(15000, SaveManager.coinAmmount);
        Assert.Contains("error Error " + DataValues.ERROR_NOID_BUNDLE, GameAnalytics.Events);
    }

    [Fact]
    public void A_deferred_link_with_an_invalid_value_or_already_used_adds_no_coins()
    {
        // A non-numeric coins value in the deferred link adds nothing and logs an invalid-value
        // error. The relaunch still finds the bonus marked as received and adds nothing.
        StubAccounts.facebook.appLink.extras[DataValues.APPLINK_NATIVE_URL] = "submarine://startercoins/lots";
        Launch("android");
        Assert.Equal(0, SaveManager.coinAmmount);
        Assert.Contains("error Error DeepLink starter coins value invalid", GameAnalytics.Events);

        Relaunch("android");
        Assert.Equal(0, SaveManager.coinAmmount);
        Assert.Contains(GameAnalytics.Events, e => e.StartsWith("error Error User already received bonus"));
    }

    [Fact]
    public void Level_groups_keep_only_the_known_obstacle_keys_they_have_read_in_any_locale()
    {
        Scene.Build();
        var factory = Get<LevelFactory>("LevelFactory");
        // The static dictionary is replaced, so only this parse fills it. ParseData is private and
        // is called by reflection under de-DE, where 1.5 must still be read as one and a half.
        LevelFactory.benchmarkDictionary = new Dictionary<string, List<List<System.Collections.IDictionary>>>();
        CultureInfo culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            typeof(LevelFactory).GetMethod("ParseData", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(factory, new object[]
            {
                "{\"elements\":[{\"bench\":\"50\",\"groups\":[{\"Whale\":[{\"x\":\"1\",\"y\":\"1\",\"rotY\":\"0\",\"rotZ\":\"0\"}],\"Rock\":[{\"x\":\"1.5\",\"y\":\"2\",\"rotY\":\"0\",\"rotZ\":\"45\"}]},{}]}]}"
            });
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }

        // Whale is not a known key and is dropped. Rock keeps its x and y with z 0, the empty
        // second group stays empty, and bench 50 is added to the money maker's benchmarks.
        List<List<System.Collections.IDictionary>> groups = LevelFactory.benchmarkDictionary["50"];
        System.Collections.IDictionary group = Assert.Single(groups[0]);
        Assert.Equal("Rock", group.Keys.Cast<string>().Single());
        Assert.Equal(new Vector3(1.5f, 2, 0), ((List<Vector3>)((System.Collections.IList)group["Rock"])[0])[0]);
        Assert.Empty(groups[1]);
        Assert.Equal(50, factory.moneyMaker.benchmarks.Single());
    }

    [Fact]
    public void A_power_up_cooldown_needs_a_charge_and_is_not_cut_short()
    {
        // With no shield charges the shield button cannot leave its cooldown: after 11 s it is
        // still disabled with a full fill. The speed button, checked 2 s into its cooldown, stays
        // disabled, so a check does not end a cooldown early.
        PlayerPrefs.SetInt("shield", 0);
        Launch();
        Do("GUIManager.ShowMainUI", "wait 0.1", "SpeedButton.reset", "ShieldButton.reset", "wait 2", "SpeedButton.CheckCooldown");
        Assert.False(Get<Button>("SpeedButton").interactable);

        Do("wait 9", "ShieldButton.CheckCooldown");
        Assert.False(Get<Button>("ShieldButton").interactable);
        Assert.Equal(1f, Get<PowerUpButton>("ShieldButton").CdTimerImage.fillAmount);
    }

    [Fact]
    public void Without_the_server_the_game_still_starts_and_closes_the_loader()
    {
        PlayerPrefs.SetString("UID", "1005");
        // The server is closed before launch, so its requests fail. The game must still close the
        // loader, show the first mission and print the failure line.
        server.Dispose();
        Launch();

        Assert.False(Shown("LoaderPanel"));
        Assert.Equal("Mine sweeper", Text("Mission0Title"));
        Assert.Contains("Connection with Server Failed!", output.ToString());
    }
}
