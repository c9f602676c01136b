// Stand-in for the Unity "JSONObject" library (global namespace): a JSON tree parsed by System.Text.Json and written back as JSON.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;

public class JSONObject
{
    public enum Type
    {
        NULL,
        STRING,
        NUMBER,
        OBJECT,
        ARRAY,
        BOOL
    }

    Type type = Type.NULL;

    /// <summary>Children of an ARRAY or OBJECT, in document order.</summary>
    List<JSONObject> list;

    /// <summary>Field names of an OBJECT, parallel to list.</summary>
    List<string> keys;

    /// <summary>The unescaped text of a STRING (null for other types).</summary>
    public string str;

    /// <summary>The value of a NUMBER as a float.</summary>
    public float n;

    /// <summary>The value of a NUMBER as an integer (truncated when it has a fraction).</summary>
    public long i;

    /// <summary>The value of a BOOL.</summary>
    public bool b;

    // The exact number, and whether it was written without a fraction, for ToString.
    double number;
    bool isInteger;

    public JSONObject()
    {
    }

    public JSONObject(Type t)
    {
        type = t;
        if (t == Type.ARRAY || t == Type.OBJECT)
        {
            list = new List<JSONObject>();
            if (t == Type.OBJECT)
            {
                keys = new List<string>();
            }
        }
    }

    /// <summary>
    /// Parses the text. Text that is not JSON gives a NULL object. maxDepth, storeExcessLevels and
    /// strict are accepted for the callers' sake; the whole document is always read.
    /// </summary>
    public JSONObject(string text, int maxDepth = -2, bool storeExcessLevels = false, bool strict = false)
    {
        if (string.IsNullOrWhiteSpace(text))
        {
            return;
        }
        try
        {
            var options = new JsonDocumentOptions
            {
                AllowTrailingCommas = true,
                CommentHandling = JsonCommentHandling.Skip,
                MaxDepth = 256
            };
            using (JsonDocument doc = JsonDocument.Parse(text, options))
            {
                Load(doc.RootElement);
            }
        }
        catch (JsonException)
        {
            type = Type.NULL;
            list = null;
            keys = null;
        }
    }

    JSONObject(JsonElement element)
    {
        Load(element);
    }

    void Load(JsonElement e)
    {
        switch (e.ValueKind)
        {
            case JsonValueKind.Object:
                type = Type.OBJECT;
                list = new List<JSONObject>();
                keys = new List<string>();
                foreach (JsonProperty p in e.EnumerateObject())
                {
                    keys.Add(p.Name);
                    list.Add(new JSONObject(p.Value));
                }
                break;
            case JsonValueKind.Array:
                type = Type.ARRAY;
                list = new List<JSONObject>();
                foreach (JsonElement c in e.EnumerateArray())
                {
                    list.Add(new JSONObject(c));
                }
                break;
            case JsonValueKind.String:
                type = Type.STRING;
                str = e.GetString();
                break;
            case JsonValueKind.Number:
                long whole;
                if (e.TryGetInt64(out whole))
                {
                    SetNumber(whole);
                }
                else
                {
                    SetNumber(e.GetDouble());
                }
                break;
            case JsonValueKind.True:
            case JsonValueKind.False:
                type = Type.BOOL;
                b = e.ValueKind == JsonValueKind.True;
                break;
            default:
                type = Type.NULL;
                break;
        }
    }

    void SetNumber(long value)
    {
        type = Type.NUMBER;
        number = value;
        isInteger = true;
        i = value;
        n = value;
    }

    void SetNumber(double value)
    {
        type = Type.NUMBER;
        number = value;
        isInteger = false;
        n = (float)value;
        i = double.IsNaN(value) ? 0 : (long)value;
    }

    /// <summary>The value of a NUMBER as a float (same as n).</summary>
    public float f
    {
        get { return n; }
    }

    /// <summary>Number of children of an ARRAY or OBJECT; 0 for other types.</summary>
    public int Count
    {
        get { return list == null ? 0 : list.Count; }
    }

    public JSONObject this[int index]
    {
        get
        {
            if (list == null || index < 0 || index >= list.Count)
            {
                throw new ArgumentOutOfRangeException(nameof(index), "JSONObject has no element " + index + " (type " + type + ", count " + Count + ")");
            }
            return list[index];
        }
    }

    /// <summary>The field's value, or null when the object has no such field.</summary>
    public JSONObject this[string key]
    {
        get { return GetField(key); }
    }

    public bool HasField(string key)
    {
        return type == Type.OBJECT && keys != null && keys.IndexOf(key) >= 0;
    }

    JSONObject GetField(string key)
    {
        if (type != Type.OBJECT || keys == null)
        {
            return null;
        }
        int index = keys.IndexOf(key);
        return index < 0 ? null : list[index];
    }

    /// <summary>Adds a field; a NULL object becomes an OBJECT.</summary>
    public void AddField(string key, int value)
    {
        var child = new JSONObject();
        child.SetNumber((long)value);
        MakeObject();
        keys.Add(key);
        list.Add(child);
    }

    /// <summary>Appends an element; a NULL object becomes an ARRAY.</summary>
    public void Add(JSONObject value)
    {
        if (type == Type.OBJECT)
        {
            keys.Add(list.Count.ToString(CultureInfo.InvariantCulture));
            list.Add(value);
            return;
        }
        if (type != Type.ARRAY)
        {
            type = Type.ARRAY;
            list = new List<JSONObject>();
            keys = null;
        }
        list.Add(value);
    }

    void MakeObject()
    {
        if (type == Type.OBJECT)
        {
            return;
        }
        // An ARRAY turned into an OBJECT keeps its elements under their index as key.
        var old = type == Type.ARRAY ? list : null;
        type = Type.OBJECT;
        list = new List<JSONObject>();
        keys = new List<string>();
        if (old != null)
        {
            for (int k = 0; k < old.Count; k++)
            {
                keys.Add(k.ToString(CultureInfo.InvariantCulture));
                list.Add(old[k]);
            }
        }
    }

    /// <summary>The value as compact JSON text.</summary>
    public override string ToString()
    {
        var sb = new StringBuilder();
        Write(sb);
        return sb.ToString();
    }

    void Write(StringBuilder sb)
    {
        switch (type)
        {
            case Type.STRING:
                WriteString(sb, str ?? "");
                break;
            case Type.NUMBER:
                if (isInteger)
                {
                    sb.Append(i.ToString(CultureInfo.InvariantCulture));
                }
                else if (double.IsNaN(number) || double.IsInfinity(number))
                {
                    sb.Append("null");
                }
                else
                {
                    sb.Append(number.ToString("R", CultureInfo.InvariantCulture));
                }
                break;
            case Type.BOOL:
                sb.Append(b ? "true" : "false");
                break;
            case Type.ARRAY:
                sb.Append('[');
                for (int k = 0; k < list.Count; k++)
                {
                    if (k > 0)
                    {
                        sb.Append(',');
                    }
                    WriteChild(sb, list[k]);
                }
                sb.Append(']');
                break;
            case Type.OBJECT:
                sb.Append('{');
                for (int k = 0; k < list.Count; k++)
                {
                    if (k > 0)
                    {
                        sb.Append(',');
                    }
                    WriteString(sb, keys[k]);
                    sb.Append(':');
                    WriteChild(sb, list[k]);
                }
                sb.Append('}');
                break;
            default:
                sb.Append("null");
                break;
        }
    }

    static void WriteChild(StringBuilder sb, JSONObject child)
    {
        if (child == null)
        {
            sb.Append("null");
        }
        else
        {
            child.Write(sb);
        }
    }

    static void WriteString(StringBuilder sb, string s)
    {
        sb.Append('"');
        foreach (char c in s)
        {
            switch (c)
            {
                case '"': sb.Append("\\\""); break;
                case '\\': sb.Append("\\\\"); break;
                case '\n': sb.Append("\\n"); break;
                case '\r': sb.Append("\\r"); break;
                case '\t': sb.Append("\\t"); break;
                case '\b': sb.Append("\\b"); break;
                case '\f': sb.Append("\\f"); break;
                default:
                    if (c < ' ')
                    {
                        sb.Append("\\u").Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
                    }
                    else
                    {
                        sb.Append(c);
                    }
                    break;
            }
        }
        sb.Append('"');
    }
}
