// Stand-in for the Facebook SDK (Facebook.Unity): FB, FB.Mobile and AccessToken. It signs in the one
// local account of StubAccounts.facebook and answers each call at once through its callback: the
// graph paths the game asks for, the invite dialog, link shares (kept in FB.Posts) and the
// deferred app link. Anything that needs a signed-in user answers with an Error while logged out.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using UnityEngine;

namespace Facebook.Unity
{
    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }

        public string TokenString { get; private set; }
        public string UserId { get; private set; }
        public DateTime ExpirationTime { get; private set; }

        public AccessToken(string tokenString, string userId, DateTime expirationTime)
        {
            TokenString = tokenString;
            UserId = userId;
            ExpirationTime = expirationTime;
        }
    }

    /// <summary>A link or picture posted to the account's feed.</summary>
    public class FacebookPost
    {
        public string id;
        public string title;
        public Texture2D picture;
    }

    public static class FB
    {
        /// <summary>Every post shared through the stand-in, oldest first.</summary>
        public static readonly List<FacebookPost> Posts = new List<FacebookPost>();

        /// <summary>The ids of the app requests deleted through the graph.</summary>
        public static readonly List<string> DeletedRequests = new List<string>();

        static readonly JsonSerializerOptions jsonOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        static int postCount, requestCount;

        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn
        {
            get { return AccessToken.CurrentAccessToken != null; }
        }

        /// <summary>Path of the blank picture that every profile picture query answers.</summary>
        public static string PlaceholderPicturePath
        {
            get { return Path.Combine(AppContext.BaseDirectory, "placeholder.png"); }
        }

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            IsInitialized = true;
            Debug.Log("[facebook] initialized");
            if (onInitComplete != null) onInitComplete();
        }

        /// <summary>
        /// The body is empty here, whereas the SDK logs an app activation event to Facebook's app
        /// analytics.
        /// </summary>
        public static void ActivateApp()
        {
        }

        /// <summary>
        /// The permissions are ignored and no login dialog opens, so a login here is never
        /// cancelled, whereas the SDK asks the user to grant the listed read permissions.
        /// </summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            FBResult result;
            if (!IsInitialized)
            {
                result = FBResult.Failed("FB.Init has not been called");
            }
            else
            {
                StubAccounts.FacebookAccount account = StubAccounts.facebook;
                AccessToken.CurrentAccessToken = new AccessToken(account.token, account.userId, DateTime.Now.AddDays(60));
                Debug.Log("[facebook] logged in as " + account.name);
                result = Answer(new JsonObject { ["user_id"] = account.userId, ["access_token"] = account.token });
            }
            if (callback != null) callback(result);
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
            Debug.Log("[facebook] logged out");
        }

        /// <summary>Answers "/me?", a ".../picture..." query, "/me/apprequests" and a DELETE of "/REQUEST_ID?...".</summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null)
        {
            FBResult result = Graph(query ?? "", method);
            Debug.Log("[facebook] " + method + " " + query + (result.Error != null ? " -> error: " + result.Error : ""));
            if (callback != null) callback(result);
        }

        static FBResult Graph(string query, HttpMethod method)
        {
            if (!IsLoggedIn) return FBResult.Failed("An active access token must be used to query information about the current user.");
            StubAccounts.FacebookAccount account = StubAccounts.facebook;
            string path = "/" + query.Split('?')[0].Trim('/');

            if (method == HttpMethod.DELETE)
            {
                StubAccounts.FacebookRequest request = account.requests.FirstOrDefault(r => "/" + r.id == path);
                if (request == null) return FBResult.Failed("Unsupported delete request: " + path);
                account.requests.Remove(request);
                DeletedRequests.Add(request.id);
                return Answer(new JsonObject { ["success"] = true });
            }
            if (method != HttpMethod.GET) return FBResult.Failed("Unsupported request: " + method + " " + path);

            if (path.Contains("/picture"))
            {
                return Answer(new JsonObject { ["data"] = new JsonObject { ["url"] = new Uri(PlaceholderPicturePath).AbsoluteUri } });
            }
            if (path == "/me/apprequests")
            {
                var data = new JsonArray();
                foreach (StubAccounts.FacebookRequest request in account.requests)
                {
                    StubAccounts.FacebookFriend from = request.from ?? new StubAccounts.FacebookFriend();
                    data.Add(new JsonObject
                    {
                        ["id"] = request.id,
                        ["application"] = new JsonObject(),
                        ["created_time"] = DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:ss'+0000'"),
                        ["data"] = request.data,
                        ["message"] = request.message,
                        ["from"] = new JsonObject { ["id"] = from.id, ["name"] = from.name },
                        ["to"] = new JsonObject { ["id"] = account.userId, ["name"] = account.name }
                    });
                }
                return Answer(new JsonObject { ["data"] = data });
            }
            if (path == "/me")
            {
                return Answer(new JsonObject { ["id"] = account.userId, ["name"] = account.name });
            }
            return FBResult.Failed("Unsupported get request: " + path);
        }

        static FBResult Answer(JsonObject raw)
        {
            return new FBResult(raw.ToJsonString(jsonOptions));
        }

        /// <summary>
        /// contentURL and photoURL are ignored and no share dialog opens, so the link is posted at
        /// once and never cancelled, whereas the SDK shows a dialog in which the user may cancel.
        /// </summary>
        public static void ShareLink(Uri contentURL = null, string contentTitle = "", string contentDescription = "", Uri photoURL = null, FacebookDelegate<IShareResult> callback = null)
        {
            FBResult result;
            if (!IsLoggedIn)
            {
                result = FBResult.Failed("The user is not logged in");
            }
            else
            {
                string postId = Post(contentTitle, contentDescription, null);
                result = Answer(new JsonObject { ["id"] = postId, ["posted"] = true });
            }
            if (callback != null) callback(result);
        }

        /// <summary>Records a post on the account's feed and gives its id.</summary>
        internal static string Post(string title, string description, Texture2D picture)
        {
            postCount++;
            var post = new FacebookPost
            {
                id = StubAccounts.facebook.userId + "_" + (900000000 + postCount),
                title = title,
                picture = picture
            };
            Posts.Add(post);
            Debug.Log("[facebook] posted " + post.id + ": " + title + " " + description);
            return post.id;
        }

        /// <summary>The invite dialog, answered as if the user picked every friend not in excludeIds.</summary>
        public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null, IEnumerable<string> excludeIds = null, int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
        {
            FBResult result;
            if (!IsLoggedIn)
            {
                result = FBResult.Failed("The user is not logged in");
            }
            else
            {
                // filters and title are ignored here, unlike the SDK, whose request dialog uses
                // them.
                var excluded = new HashSet<string>(excludeIds ?? new string[0]);
                List<string> chosen = (to ?? StubAccounts.facebook.friends).Where(id => !excluded.Contains(id)).ToList();
                if (maxRecipients.HasValue) chosen = chosen.Take(maxRecipients.Value).ToList();
                Debug.Log("[facebook] app request \"" + message + "\" (" + data + ") to " + chosen.Count + " friends");
                requestCount++;
                result = Answer(new JsonObject { ["request"] = (800000000 + requestCount).ToString(), ["to"] = string.Join(",", chosen) });
                result.To = chosen;
            }
            if (callback != null) callback(result);
        }

        public static class Mobile
        {
            public static ShareDialogMode ShareDialogMode { get; set; }

            /// <summary>Answers the account's deferred app link, or an empty TargetUrl when it has none.</summary>
            public static void FetchDeferredAppLinkData(FacebookDelegate<IAppLinkResult> callback = null)
            {
                StubAccounts.FacebookAppLink link = StubAccounts.facebook.appLink;
                FBResult result;
                if (link == null || string.IsNullOrEmpty(link.targetUrl))
                {
                    result = new FBResult("{}") { TargetUrl = "" };
                }
                else
                {
                    var extras = new JsonObject();
                    foreach (KeyValuePair<string, string> pair in link.extras) extras[pair.Key] = pair.Value;
                    result = Answer(new JsonObject { ["target_url"] = link.targetUrl, ["extras"] = extras });
                    result.TargetUrl = link.targetUrl;
                    result.Extras = result.ResultDictionary["extras"] as Dictionary<string, object>;
                }
                if (callback != null) callback(result);
            }
        }
    }
}
