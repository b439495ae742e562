// Stand-in for MiniJSON, which the Facebook and OneSignal plug-ins each ship under their own
// namespace: one code, two names. Objects read as Dictionary<string, object>, arrays as
// List<object>, whole numbers as long, other numbers as double.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Facebook.MiniJSON
{
    public static class Json
    {
        public static object Deserialize(string json)
        {
            if (string.IsNullOrEmpty(json)) return null;
            // Malformed text makes JsonDocument.Parse throw a JsonException here, while MiniJSON's
            // own parser returns null for it.
            using (JsonDocument document = JsonDocument.Parse(json))
            {
                return Read(document.RootElement);
            }
        }

        static object Read(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    return e.EnumerateObject().ToDictionary(p => p.Name, p => Read(p.Value));
                case JsonValueKind.Array:
                    return e.EnumerateArray().Select(Read).ToList();
                case JsonValueKind.String:
                    return e.GetString();
                case JsonValueKind.Number:
                    return e.TryGetInt64(out long l) ? (object)l : e.GetDouble();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                default:
                    return null;
            }
        }

        public static string Serialize(object obj)
        {
            JsonNode node = Write(obj);
            return node == null ? "null" : node.ToJsonString();
        }

        static JsonNode Write(object value)
        {
            switch (value)
            {
                case null:
                    return null;
                case string s:
                    return JsonValue.Create(s);
                case bool b:
                    return JsonValue.Create(b);
                case IDictionary dictionary:
                    var o = new JsonObject();
                    foreach (DictionaryEntry entry in dictionary) o[entry.Key.ToString()] = Write(entry.Value);
                    return o;
                case IEnumerable list:
                    var a = new JsonArray();
                    foreach (object item in list) a.Add(Write(item));
                    return a;
                case int _:
                case long _:
                case float _:
                case double _:
                case decimal _:
                    return JsonNode.Parse(System.Convert.ToString(value, CultureInfo.InvariantCulture));
                // Integer types other than int and long, such as byte, short, uint and ulong, land
                // here and come out as quoted strings, where MiniJSON writes them as bare numbers.
                default:
                    return JsonValue.Create(value.ToString());
            }
        }
    }
}

namespace OneSignalPush.MiniJSON
{
    public static class Json
    {
        public static string Serialize(object obj)
        {
            return Facebook.MiniJSON.Json.Serialize(obj);
        }
    }
}
