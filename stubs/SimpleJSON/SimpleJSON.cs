// Stand-in for the SimpleJSON script: JSON.Parse, node["key"], Childs and (string)node, with the
// parsing handed on to System.Text.Json.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace SimpleJSON
{
    public static class JSON
    {
        /// <summary>Throws a JsonException on text that is not JSON.</summary>
        public static JSONNode Parse(string text)
        {
            using (var document = JsonDocument.Parse(text))
            {
                return new JSONNode(document.RootElement.Clone());
            }
        }
    }

    public class JSONNode
    {
        readonly JsonElement element;

        internal JSONNode(JsonElement element) { this.element = element; }

        /// <summary>A key that is missing gives null.</summary>
        public JSONNode this[string key]
        {
            get { return element.ValueKind == JsonValueKind.Object && element.TryGetProperty(key, out var v) ? new JSONNode(v) : null; }
        }

        /// <summary>The items of an array, or the values of an object.</summary>
        public IEnumerable<JSONNode> Childs
        {
            get
            {
                if (element.ValueKind == JsonValueKind.Array) return element.EnumerateArray().Select(e => new JSONNode(e));
                if (element.ValueKind == JsonValueKind.Object) return element.EnumerateObject().Select(p => new JSONNode(p.Value));
                return Enumerable.Empty<JSONNode>();
            }
        }

        /// <summary>A string's text, or a number's or literal's JSON text.</summary>
        public string Value { get { return element.ValueKind == JsonValueKind.String ? element.GetString() : element.GetRawText(); } }

        public static implicit operator string(JSONNode node) { return node == null ? null : node.Value; }
    }
}
