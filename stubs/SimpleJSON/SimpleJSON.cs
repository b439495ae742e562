// Stand-in for the SimpleJSON library: a tree of nodes (JSONClass, JSONArray, JSONData) read with
// the framework's JSON parser. A missing key or index reads as an empty node: Value "", AsBool
// false, AsInt 0, AsArray empty.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.Json;

namespace SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string aJSON)
        {
            return JSONNode.Parse(aJSON);
        }
    }

    public class JSONNode : IEnumerable<JSONNode>
    {
        /// <summary>
        /// Read-only here; SimpleJSON's indexers can also set values.
        /// </summary>
        public virtual JSONNode this[string aKey] { get { return new JSONNode(); } }

        public virtual JSONNode this[int aIndex] { get { return new JSONNode(); } }

        public virtual string Value { get { return ""; } }

        public virtual int Count { get { return 0; } }

        /// <summary>
        /// A value that is neither true nor false reads false here, while SimpleJSON reads any such
        /// non-empty value as true.
        /// </summary>
        public bool AsBool { get { return bool.TryParse(Value, out bool v) && v; } }

        /// <summary>
        /// Decimals are truncated here, so "1.9" gives 1, while SimpleJSON parses with int.TryParse
        /// and gives 0 for it.
        /// </summary>
        public int AsInt { get { return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out double v) ? (int)v : 0; } }

        public JSONArray AsArray { get { return this as JSONArray ?? new JSONArray(); } }

        public JSONClass AsObject { get { return this as JSONClass ?? new JSONClass(); } }

        public virtual IEnumerator<JSONNode> GetEnumerator() { return Enumerable.Empty<JSONNode>().GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

        public override string ToString() { return "\"\""; }

        public static implicit operator string(JSONNode d) { return d == null ? null : d.Value; }

        public static JSONNode Parse(string aJSON)
        {
            using (JsonDocument document = JsonDocument.Parse(aJSON))
            {
                return From(document.RootElement);
            }
        }

        static JSONNode From(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    var o = new JSONClass();
                    foreach (JsonProperty p in e.EnumerateObject()) o.Add(p.Name, From(p.Value));
                    return o;
                case JsonValueKind.Array:
                    var a = new JSONArray();
                    foreach (JsonElement item in e.EnumerateArray()) a.Add(From(item));
                    return a;
                case JsonValueKind.String:
                    return new JSONData(e.GetString(), true);
                default:
                    return new JSONData(e.GetRawText(), false);
            }
        }
    }

    public class JSONData : JSONNode
    {
        readonly string data;
        readonly bool quoted;

        public JSONData(string aData, bool isString = true)
        {
            data = aData;
            quoted = isString;
        }

        public override string Value { get { return data; } }

        public override string ToString() { return quoted ? JsonSerializer.Serialize(data) : data; }
    }

    public class JSONArray : JSONNode
    {
        readonly List<JSONNode> list = new List<JSONNode>();

        public override JSONNode this[int aIndex] { get { return aIndex >= 0 && aIndex < list.Count ? list[aIndex] : new JSONNode(); } }

        public override int Count { get { return list.Count; } }

        public void Add(JSONNode aItem) { list.Add(aItem); }

        public override IEnumerator<JSONNode> GetEnumerator() { return list.GetEnumerator(); }

        public override string ToString() { return "[" + string.Join(",", list.Select(n => n.ToString())) + "]"; }
    }

    public class JSONClass : JSONNode
    {
        readonly List<KeyValuePair<string, JSONNode>> members = new List<KeyValuePair<string, JSONNode>>();

        public override JSONNode this[string aKey]
        {
            get { return members.Where(m => m.Key == aKey).Select(m => m.Value).FirstOrDefault() ?? new JSONNode(); }
        }

        public override JSONNode this[int aIndex] { get { return aIndex >= 0 && aIndex < members.Count ? members[aIndex].Value : new JSONNode(); } }

        public override int Count { get { return members.Count; } }

        /// <summary>
        /// Duplicate keys are kept side by side here and the indexer finds the first, while
        /// SimpleJSON's Add replaces the earlier value, so the last one wins.
        /// </summary>
        public void Add(string aKey, JSONNode aItem) { members.Add(new KeyValuePair<string, JSONNode>(aKey, aItem)); }

        public override IEnumerator<JSONNode> GetEnumerator() { return members.Select(m => m.Value).GetEnumerator(); }

        public override string ToString()
        {
            var sb = new StringBuilder("{");
            foreach (KeyValuePair<string, JSONNode> m in members)
            {
                if (sb.Length > 1) sb.Append(',');
                sb.Append(JsonSerializer.Serialize(m.Key)).Append(':').Append(m.Value.ToString());
            }
            return sb.Append('}').ToString();
        }
    }
}
