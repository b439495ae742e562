using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using DG.Tweening;
using Facebook.Unity;
using GameAnalyticsSDK;
using TMPro;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test plays the game as the example does, in a new scene with the server stand-in; every
/// static is put back as it was when the program first started, so each launch is a new start.
/// </summary>
public abstract class GameTest : IDisposable
{
    const BindingFlags Statics = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
    static readonly Assembly game = typeof(LevelManager).Assembly, stubs = typeof(Host).Assembly;
    static readonly List<KeyValuePair<FieldInfo, object>> firstStart = Snapshot();

    readonly TextWriter console = Console.Out;
    protected readonly StringWriter output = new StringWriter();
    protected readonly GameServer server = new GameServer();
    protected readonly string prefs = Path.GetTempFileName();
    protected bool exceptionsExpected;

    protected GameTest()
    {
        File.Delete(prefs);
        Console.SetOut(TextWriter.Synchronized(output));
        Reset();
        FB.Posts.Clear();
        FB.DeletedRequests.Clear();
        GameAnalytics.Events.Clear();
        Bugsnag.Notified.Clear();
    }

    static List<KeyValuePair<FieldInfo, object>> Snapshot()
    {
        RuntimeHelpers.RunClassConstructor(typeof(DOTween).TypeHandle);
        return game.GetTypes().Concat(stubs.GetTypes()).Where(t => !t.ContainsGenericParameters)
            .SelectMany(t => t.GetFields(Statics)).Where(f => !f.IsLiteral && !f.IsInitOnly)
            .Select(f => new KeyValuePair<FieldInfo, object>(f, f.GetValue(null))).ToList();
    }

    /// <summary>Puts the statics, the service singletons and the accounts back as at the first start.</summary>
    protected void Reset()
    {
        foreach (KeyValuePair<FieldInfo, object> field in firstStart) field.Key.SetValue(null, field.Value);
        foreach (Type t in stubs.GetTypes().Where(t => t.Namespace == null && !t.ContainsGenericParameters && t.IsClass && !t.IsAbstract && !t.Name.StartsWith("<") && t.GetConstructor(Type.EmptyTypes) != null))
        {
            typeof(SA_Singleton<>).MakeGenericType(t).GetField("current", Statics).SetValue(null, null);
        }
        StubAccounts.Load();
        Host.Reset();
        DOTween.KillAll();
        PlayerPrefs.FilePath = prefs;
        Data.SERVER_URL = server.BaseUrl;
    }

    /// <summary>Starts the game as the example does and lets it run its first seconds.</summary>
    protected void Launch(string platform = "desktop")
    {
        Commands.UsePlatform(platform);
        Scene.Build();
        Host.Load();
        Host.Run(3f);
    }

    /// <summary>Quits and starts the program again, keeping the saves and the server.</summary>
    protected void Relaunch(string platform = "desktop")
    {
        Reset();
        Launch(platform);
    }

    protected void Do(params string[] lines)
    {
        foreach (string line in lines) Commands.Execute(line);
    }

    protected static T Get<T>(string name) { return Scene.Get<T>(name); }

    protected static string Text(string name) { return Get<TextMeshProUGUI>(name).text; }

    protected static bool Shown(string name) { return Host.Objects.First(o => o.name == name).activeInHierarchy; }

    /// <summary>What the saves file holds for a key.</summary>
    protected string Saved(string key)
    {
        return System.Text.Json.JsonDocument.Parse(File.ReadAllText(prefs)).RootElement.GetProperty(key).ToString();
    }

    /// <summary>Another device signs in to the server with an account, holding this data there.</summary>
    protected void ServerHolds(string medium, string userId, string data)
    {
        var fields = new Dictionary<string, string>
        {
            { "REQUEST_TYPE", "LOGIN_OLD_USER" },
            { "USER_GAME_CREDENTIALS", "{\"MEDIUM\":\"" + medium + "\",\"USER_ID\":\"" + userId + "\"}" },
            { "USER_GAME_DATA", data }
        };
        using (var client = new System.Net.Http.HttpClient())
        {
            client.PostAsync(server.BaseUrl + "api", new System.Net.Http.FormUrlEncodedContent(fields)).Result.EnsureSuccessStatusCode();
        }
    }

    public void Dispose()
    {
        Console.SetOut(console);
        server.Dispose();
        File.Delete(prefs);
        if (!exceptionsExpected) Assert.DoesNotContain("EXCEPTION", output.ToString());
    }
}
