// Stand-in for the SimpleJSON plugin: JSON.Parse over System.Text.Json into JSONNode trees.
// A missing key or index gives a node that equals null, whose Value is "" and whose string is null.
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;

namespace SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string text)
        {
            using (JsonDocument document = JsonDocument.Parse(text))
                return JSONNode.From(document.RootElement);
        }
    }

    public class JSONNode
    {
        public virtual JSONNode this[string key]
        {
            get { return new JSONNull(); }
        }

        public virtual JSONNode this[int index]
        {
            get { return new JSONNull(); }
        }

        public virtual int Count
        {
            get { return 0; }
        }

        public virtual string Value
        {
            get { return ""; }
        }

        public int AsInt
        {
            get
            {
                int value;
                int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
                return value;
            }
        }

        public bool AsBool
        {
            get
            {
                bool value;
                // A value that is neither "true" nor "false" counts as true here only when it
                // parses as a nonzero integer, so "yes" or "1.5" gives false, whereas SimpleJSON
                // itself treats any non-empty value as true.
                return bool.TryParse(Value, out value) ? value : AsInt != 0;
            }
        }

        public static implicit operator string(JSONNode node)
        {
            return node == null ? null : node.Value;
        }

        public static bool operator ==(JSONNode node, object other)
        {
            if (other == null)
                return ReferenceEquals(node, null) || node is JSONNull;
            return ReferenceEquals(node, other);
        }

        public static bool operator !=(JSONNode node, object other)
        {
            return !(node == other);
        }

        public override bool Equals(object other)
        {
            return this == other;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        internal static JSONNode From(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    JSONClass node = new JSONClass();
                    foreach (JsonProperty property in element.EnumerateObject())
                        node.items[property.Name] = From(property.Value);
                    return node;
                case JsonValueKind.Array:
                    JSONArray array = new JSONArray();
                    foreach (JsonElement item in element.EnumerateArray())
                        array.items.Add(From(item));
                    return array;
                case JsonValueKind.String:
                    return new JSONData(element.GetString());
                case JsonValueKind.Null:
                    return new JSONNull();
                default:
                    return new JSONData(element.GetRawText());
            }
        }
    }

    public class JSONArray : JSONNode
    {
        internal readonly List<JSONNode> items = new List<JSONNode>();

        public override JSONNode this[int index]
        {
            get { return index >= 0 && index < items.Count ? items[index] : new JSONNull(); }
        }

        public override int Count
        {
            get { return items.Count; }
        }
    }

    internal class JSONClass : JSONNode
    {
        internal readonly Dictionary<string, JSONNode> items = new Dictionary<string, JSONNode>();

        public override JSONNode this[string key]
        {
            get { return items.ContainsKey(key) ? items[key] : new JSONNull(); }
        }

        public override int Count
        {
            get { return items.Count; }
        }
    }

    internal class JSONData : JSONNode
    {
        private readonly string value;

        internal JSONData(string value)
        {
            this.value = value;
        }

        public override string Value
        {
            get { return value; }
        }
    }

    internal class JSONNull : JSONNode
    {
    }
}
