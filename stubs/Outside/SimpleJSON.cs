// Stand-in for the SimpleJSON library: a read-only wrapper around System.Text.Json nodes.
using System.Text.Json.Nodes;

namespace SimpleJSON
{
    public class JSONNode
    {
        readonly JsonNode node;

        JSONNode(JsonNode node) { this.node = node; }

        public static JSONNode Parse(string json) => new JSONNode(JsonNode.Parse(json));

        public JSONNode this[string key] => new JSONNode((node as JsonObject)?[key]);

        public JSONNode this[int i] => new JSONNode(node is JsonArray a && i >= 0 && i < a.Count ? a[i] : null);

        public int Count => node is JsonArray a ? a.Count : node is JsonObject o ? o.Count : 0;

        /// <summary>
        /// A missing key or out-of-range index gives null here, and an object or array gives its
        /// JSON text, where SimpleJSON gives an empty string.
        /// </summary>
        public string Value => node is JsonValue v && v.TryGetValue(out string s) ? s : node?.ToJsonString();

        public long AsLong => long.TryParse(Value, out long l) ? l : 0;

        public static implicit operator string(JSONNode n) => n?.Value;

        public static bool operator ==(JSONNode a, string b) => (string)a == b;

        public static bool operator !=(JSONNode a, string b) => (string)a != b;

        public override bool Equals(object o) => o is string s ? Value == s : ReferenceEquals(this, o);

        public override int GetHashCode() => Value?.GetHashCode() ?? 0;

        public override string ToString() => node?.ToJsonString() ?? "";
    }

    public static class JSON
    {
        public static JSONNode Parse(string json) => JSONNode.Parse(json);
    }
}
