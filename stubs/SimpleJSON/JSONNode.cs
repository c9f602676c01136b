// Stand-in for the SimpleJSON library (namespace SimpleJSON): a parsed JSON value; the parsing is done by System.Text.Json.
using System.Text.Json;

namespace SimpleJSON
{
    public class JSONNode
    {
        readonly JsonElement element;
        readonly bool exists;

        internal JSONNode(JsonElement element, bool exists)
        {
            this.element = element;
            this.exists = exists;
        }

        /// <summary>The text of a string, the literal of a number or bool, "" otherwise.</summary>
        public string Value
        {
            get
            {
                if (!exists)
                {
                    return "";
                }
                switch (element.ValueKind)
                {
                    case JsonValueKind.String:
                        return element.GetString();
                    case JsonValueKind.Number:
                    case JsonValueKind.True:
                    case JsonValueKind.False:
                        return element.GetRawText();
                    // A JSON null gives "" here, while SimpleJSON's null node gives "null".
                    default:
                        return "";
                }
            }
        }

        public int Count
        {
            get
            {
                if (!exists)
                {
                    return 0;
                }
                if (element.ValueKind == JsonValueKind.Array)
                {
                    return element.GetArrayLength();
                }
                if (element.ValueKind == JsonValueKind.Object)
                {
                    int count = 0;
                    foreach (JsonProperty unused in element.EnumerateObject())
                    {
                        count++;
                    }
                    return count;
                }
                return 0;
            }
        }

        public JSONNode this[string key]
        {
            get
            {
                JsonElement child;
                if (exists && element.ValueKind == JsonValueKind.Object && element.TryGetProperty(key, out child))
                {
                    return new JSONNode(child, true);
                }
                // A missing key gives a node that does not compare equal to null in this stub,
                // while SimpleJSON's placeholder node does compare equal to null.
                return new JSONNode(default(JsonElement), false);
            }
        }

        public JSONNode this[int index]
        {
            get
            {
                if (exists && element.ValueKind == JsonValueKind.Array && index >= 0 && index < element.GetArrayLength())
                {
                    return new JSONNode(element[index], true);
                }
                return new JSONNode(default(JsonElement), false);
            }
        }

        /// <summary>The value as JSON text.</summary>
        public override string ToString()
        {
            return exists ? element.GetRawText() : "null";
        }
    }

    public static class JSON
    {
        /// <summary>Parses JSON text; text that is not JSON gives null.</summary>
        public static JSONNode Parse(string text)
        {
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(text ?? ""))
                {
                    return new JSONNode(doc.RootElement.Clone(), true);
                }
            }
            catch (JsonException)
            {
                return null;
            }
        }
    }
}
