// Stand-in for the LitJson library: JsonData over System.Text.Json nodes.
using System.Text.Json.Nodes;

namespace LitJson
{
    public class JsonData
    {
        internal JsonNode node;

        public JsonData()
        {
            this.node = new JsonObject();
        }

        internal JsonData(JsonNode node)
        {
            this.node = node;
        }

        public JsonData this[string key]
        {
            // A missing key gives a JsonData over null here, where LitJson throws
            // KeyNotFoundException.
            get { return new JsonData(this.node[key]); }
        }

        public bool ContainsKey(string key)
        {
            return this.node is JsonObject obj && obj.ContainsKey(key);
        }

        public string AsString
        {
            get { return this.node?.GetValue<string>(); }
        }

        public string ToJson()
        {
            return this.node.ToJsonString();
        }
    }

    public static class JsonMapper
    {
        public static JsonData ToObject(string json)
        {
            return new JsonData(JsonNode.Parse(json));
        }
    }
}
