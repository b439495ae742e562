// Stand-in for the accounts that the real sign-in services and the store would hold: the one local
// account of Facebook, Google Play and Amazon GameCircle, and the store's products, read from
// Accounts.json beside the built program. Tests may change these objects in memory or Load again.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

public static class StubAccounts
{
    public class FacebookFriend
    {
        public string id;
        public string name;
    }

    public class FacebookRequest
    {
        public string id;
        public string data;
        public string message;
        public FacebookFriend from;
    }

    public class FacebookAppLink
    {
        public string targetUrl;
        public Dictionary<string, string> extras = new Dictionary<string, string>();
    }

    public class FacebookAccount
    {
        public string userId;
        public string name;
        public string token;
        public List<string> friends = new List<string>();
        public List<FacebookRequest> requests = new List<FacebookRequest>();
        public FacebookAppLink appLink;
    }

    public class GoogleAccount
    {
        public string playerId;
        public string name;
        public string authToken;
        public List<string> deviceAccounts = new List<string>();
    }

    public class AmazonAccount
    {
        public string alias;
    }

    public class StoreProduct
    {
        public string id;
        public string title;
        public string description;
        public string localizedPrice;
    }

    public class StoreSettings
    {
        public List<StoreProduct> products = new List<StoreProduct>();
    }

    public static FacebookAccount facebook;
    public static GoogleAccount google;
    public static AmazonAccount amazon;
    public static StoreSettings store;

    class AccountsFile
    {
        public FacebookAccount facebook = new FacebookAccount();
        public GoogleAccount google = new GoogleAccount();
        public AmazonAccount amazon = new AmazonAccount();
        public StoreSettings store = new StoreSettings();
    }

    public static string DefaultPath
    {
        get { return Path.Combine(AppContext.BaseDirectory, "Accounts.json"); }
    }

    static StubAccounts()
    {
        Load(DefaultPath);
    }

    /// <summary>Replaces every account with the ones in the file (Accounts.json beside the program by default).</summary>
    public static void Load(string path = null)
    {
        path = path ?? DefaultPath;
        if (!File.Exists(path))
        {
            throw new FileNotFoundException("The stand-in accounts file is missing", path);
        }
        var options = new JsonSerializerOptions { IncludeFields = true, ReadCommentHandling = JsonCommentHandling.Skip };
        AccountsFile file = JsonSerializer.Deserialize<AccountsFile>(File.ReadAllText(path), options);
        facebook = file.facebook;
        google = file.google;
        amazon = file.amazon;
        store = file.store;
    }
}
