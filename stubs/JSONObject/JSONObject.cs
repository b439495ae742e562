// Stand-in for the JSONObject library, as the level exporter uses it: objects and arrays built
// with AddField and Add, written out as JSON by ToString.
using System.Text.Json.Nodes;

public class JSONObject
{
    public enum Type
    {
        OBJECT,
        ARRAY
    }

    readonly JsonNode node;

    public JSONObject() : this(Type.OBJECT) { }

    public JSONObject(Type t)
    {
        node = t == Type.ARRAY ? (JsonNode)new JsonArray() : new JsonObject();
    }

    public void AddField(string name, string val)
    {
        node.AsObject()[name] = val;
    }

    public void AddField(string name, JSONObject obj)
    {
        node.AsObject()[name] = obj.node;
    }

    public void Add(JSONObject obj)
    {
        node.AsArray().Add(obj.node);
    }

    public override string ToString()
    {
        return node.ToJsonString();
    }
}
