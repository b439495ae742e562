// Stand-in for the game's own server: an HTTP server on 127.0.0.1 (a free port) that answers the
// ping, the sign-in (LOGIN_OLD_USER) and sync (SYNC_DATA) requests posted to "api", keeping the
// players' data in memory, and the purchase validations posted to "purchase/android" and
// "purchase/ios", which it denies unless a test has called ValidateNextPurchase().
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Web;

public class GameServer : IDisposable
{
    public class Player
    {
        public string playerId;
        public string medium;
        public string userId;
        /// <summary>The player's data as the JSON text the game sends (all values strings).</summary>
        public string data;
    }

    public class PurchaseRecord
    {
        /// <summary>The posted fields: AMMOUNT, PLATFORM, RECEIPT, SIGNATURE, USER_GAME_DATA.</summary>
        public Dictionary<string, string> fields;
        public bool validated;
    }

    static readonly JsonSerializerOptions jsonOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    /// <summary>The players by PLAYER_ID.</summary>
    public readonly ConcurrentDictionary<string, Player> Players = new ConcurrentDictionary<string, Player>();

    /// <summary>Every purchase posted for validation, oldest first.</summary>
    public readonly ConcurrentQueue<PurchaseRecord> Purchases = new ConcurrentQueue<PurchaseRecord>();

    readonly HttpListener listener = new HttpListener();
    readonly Thread thread;
    readonly object gate = new object();
    int nextPlayerId = 1001;
    bool validateNext;

    public int Port { get; private set; }

    /// <summary>"http://127.0.0.1:PORT/"</summary>
    public string BaseUrl { get; private set; }

    public GameServer()
    {
        for (int attempt = 0; ; attempt++)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            BaseUrl = "http://127.0.0.1:" + Port + "/";
            listener.Prefixes.Clear();
            listener.Prefixes.Add(BaseUrl);
            try
            {
                listener.Start();
                break;
            }
            catch (HttpListenerException)
            {
                if (attempt == 4) throw;
            }
        }
        thread = new Thread(Serve) { IsBackground = true, Name = "GameServer" };
        thread.Start();
        Console.WriteLine("[server] listening on " + BaseUrl);
    }

    /// <summary>Makes the next purchase validation (one only) answer VALIDATED true. For tests.</summary>
    public void ValidateNextPurchase()
    {
        lock (gate) validateNext = true;
    }

    public void Dispose()
    {
        if (!listener.IsListening) return;
        listener.Stop();
        listener.Close();
        thread.Join(2000);
    }

    void Serve()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            try
            {
                context = listener.GetContext();
            }
            catch (Exception)
            {
                return;
            }
            Handle(context);
        }
    }

    void Handle(HttpListenerContext context)
    {
        string path = context.Request.Url.AbsolutePath.Trim('/');
        int status = 200;
        string answer;
        string note;
        try
        {
            Dictionary<string, string> form = ReadForm(context.Request);
            lock (gate)
            {
                switch (path)
                {
                    case "ping":
                        answer = "pong";
                        note = "";
                        break;
                    case "api":
                        answer = Api(form, out note);
                        break;
                    case "purchase/android":
                    case "purchase/ios":
                        answer = Purchase(form, out note);
                        break;
                    default:
                        status = 404;
                        answer = "{\"ERROR\": \"not found\"}";
                        note = "";
                        break;
                }
            }
        }
        catch (Exception e)
        {
            status = 400;
            answer = new JsonObject { ["ERROR"] = e.Message }.ToJsonString(jsonOptions);
            note = e.Message;
        }
        Console.WriteLine("[server] " + context.Request.HttpMethod + " /" + path + " " + status + " " + note);
        try
        {
            byte[] bytes = Encoding.UTF8.GetBytes(answer);
            context.Response.StatusCode = status;
            context.Response.ContentType = path == "ping" ? "text/plain; charset=utf-8" : "application/json; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
        catch (Exception e)
        {
            Console.WriteLine("[server] answer not sent: " + e.Message);
        }
    }

    static Dictionary<string, string> ReadForm(HttpListenerRequest request)
    {
        var form = new Dictionary<string, string>();
        if (!request.HasEntityBody) return form;
        using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
        {
            NameValueCollection fields = HttpUtility.ParseQueryString(reader.ReadToEnd());
            foreach (string key in fields.AllKeys) form[key ?? ""] = fields[key];
        }
        return form;
    }

    static string Field(Dictionary<string, string> form, string name, bool required = true)
    {
        string value;
        if (form.TryGetValue(name, out value) && value != "") return value;
        if (required) throw new InvalidDataException("missing " + name);
        return "";
    }

    static string Text(JsonObject json, string name)
    {
        JsonNode node = json[name];
        return node == null ? "" : node.ToString();
    }

    string Api(Dictionary<string, string> form, out string note)
    {
        string type = Field(form, "REQUEST_TYPE");
        string section = Field(form, "FROM_GAME_SECTION", false);
        JsonObject data = JsonNode.Parse(Field(form, "USER_GAME_DATA")).AsObject();
        Player player;

        if (type == "LOGIN_OLD_USER")
        {
            JsonObject credentials = JsonNode.Parse(Field(form, "USER_GAME_CREDENTIALS")).AsObject();
            string medium = Text(credentials, "MEDIUM");
            string userId = Text(credentials, "USER_ID");
            player = null;
            foreach (Player known in Players.Values)
            {
                if (known.medium == medium && known.userId == userId) player = known;
            }
            if (player == null)
            {
                while (Players.ContainsKey(nextPlayerId.ToString())) nextPlayerId++;
                player = new Player { playerId = nextPlayerId.ToString(), medium = medium, userId = userId };
                nextPlayerId++;
                data["PLAYER_ID"] = player.playerId;
                player.data = data.ToJsonString(jsonOptions);
                Players[player.playerId] = player;
                note = type + " " + medium + " " + userId + " new player " + player.playerId;
            }
            else
            {
                note = type + " " + medium + " " + userId + " known player " + player.playerId;
            }
        }
        else if (type == "SYNC_DATA")
        {
            string playerId = Text(data, "PLAYER_ID");
            if (playerId == "") throw new InvalidDataException("SYNC_DATA without PLAYER_ID");
            player = Players.GetOrAdd(playerId, id => new Player { playerId = id });
            player.data = data.ToJsonString(jsonOptions);
            note = type + " player " + playerId;
        }
        else
        {
            throw new InvalidDataException("unknown REQUEST_TYPE " + type);
        }

        note += section == "" ? "" : " from " + section;
        string message = new JsonObject { ["USER_GAME_DATA"] = player.data }.ToJsonString(jsonOptions);
        return new JsonObject { ["MESSAGE"] = message }.ToJsonString(jsonOptions);
    }

    string Purchase(Dictionary<string, string> form, out string note)
    {
        var record = new PurchaseRecord { fields = form, validated = validateNext };
        validateNext = false;
        Purchases.Enqueue(record);
        note = "purchase " + Field(form, "AMMOUNT", false) + " " + Field(form, "PLATFORM", false) + (record.validated ? " validated" : " denied");
        return new JsonObject { ["VALIDATED"] = record.validated }.ToJsonString(jsonOptions);
    }
}
