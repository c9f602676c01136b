// Stand-in for Unity's UnityEngine.JsonUtility (headless): JSON for serialized fields (public or [SerializeField]) by Unity's rules, written with System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static string ToJson(object obj) => ToJson(obj, false);

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            // Unity's ToJson throws an ArgumentException for engine types, meaning any
            // UnityEngine.Object that is not a MonoBehaviour or ScriptableObject. This stub has no
            // such check and writes their serialized fields like those of any other object.
            Type t = obj.GetType();
            if (t.IsPrimitive || obj is string || t.IsArray || obj is IList)
            {
                return "{}";
            }
            using (MemoryStream ms = new MemoryStream())
            {
                using (Utf8JsonWriter w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = prettyPrint, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
                {
                    WriteObject(w, obj, t, 0);
                }
                return Encoding.UTF8.GetString(ms.ToArray());
            }
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            // Unity's FromJson also throws ArgumentNullException for a null type and
            // ArgumentException for an abstract type. This stub checks neither and passes such a
            // type straight on to Cloner.NewInstance.
            if (typeof(Object).IsAssignableFrom(type))
            {
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            }
            object target = Cloner.NewInstance(type);
            using (JsonDocument doc = Parse(json))
            {
                ReadInto(doc.RootElement, ref target, type, 0);
            }
            return target;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            // Outside the Editor, Unity's FromJsonOverwrite throws an ArgumentException for engine
            // types other than MonoBehaviour and ScriptableObject. This stub overwrites the fields
            // of any object it is given.
            if (objectToOverwrite == null) throw new ArgumentNullException(nameof(objectToOverwrite));
            if (string.IsNullOrEmpty(json)) return;
            object target = objectToOverwrite;
            using (JsonDocument doc = Parse(json))
            {
                ReadInto(doc.RootElement, ref target, objectToOverwrite.GetType(), 0);
            }
        }

        private static JsonDocument Parse(string json)
        {
            try
            {
                return JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip });
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message, e);
            }
        }

        // ---- which fields Unity serializes ----

        private static IEnumerable<FieldInfo> Fields(Type type)
        {
            List<Type> chain = new List<Type>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(ValueType); t = t.BaseType)
            {
                chain.Insert(0, t);
            }
            foreach (Type t in chain)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly && !t.IsValueType) continue;
                    if (f.IsStatic || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
                    if (!Supported(f.FieldType)) continue;
                    yield return f;
                }
            }
        }

        private static bool Supported(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && Element(t) is Type e && !e.IsArray && !IsList(e) && Supported(e);
            if (IsList(t)) return Element(t) is Type e2 && !e2.IsArray && !IsList(e2) && Supported(e2);
            return Cloner.IsUserSerializable(t);
        }

        private static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
        private static Type Element(Type t) => t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];

        // ---- writing ----

        private static void WriteObject(Utf8JsonWriter w, object obj, Type type, int depth)
        {
            w.WriteStartObject();
            if (depth <= 10)
            {
                foreach (FieldInfo f in Fields(type))
                {
                    w.WritePropertyName(f.Name);
                    WriteValue(w, f.GetValue(obj), f.FieldType, depth + 1);
                }
            }
            w.WriteEndObject();
        }

        private static void WriteValue(Utf8JsonWriter w, object v, Type t, int depth)
        {
            if (t == typeof(string))
            {
                w.WriteStringValue((string)v ?? "");
                return;
            }
            if (t == typeof(bool))
            {
                w.WriteBooleanValue((bool)v);
                return;
            }
            if (t.IsEnum)
            {
                w.WriteNumberValue(Convert.ToInt64(v, CultureInfo.InvariantCulture));
                return;
            }
            if (t == typeof(float))
            {
                float f = (float)v;
                w.WriteRawValue(float.IsFinite(f) ? f.ToString("R", CultureInfo.InvariantCulture) : "0");
                return;
            }
            if (t == typeof(double))
            {
                double d = (double)v;
                w.WriteRawValue(double.IsFinite(d) ? d.ToString("R", CultureInfo.InvariantCulture) : "0");
                return;
            }
            if (t == typeof(char))
            {
                w.WriteNumberValue((char)v);
                return;
            }
            if (t.IsPrimitive)
            {
                w.WriteRawValue(Convert.ToString(v, CultureInfo.InvariantCulture));
                return;
            }
            if (typeof(Object).IsAssignableFrom(t))
            {
                w.WriteStartObject();
                w.WriteNumber("instanceID", v is Object o && o ? o.GetInstanceID() : 0);
                w.WriteEndObject();
                return;
            }
            if (t.IsArray || IsList(t))
            {
                Type et = Element(t);
                w.WriteStartArray();
                if (v != null)
                {
                    foreach (object item in (IEnumerable)v) WriteValue(w, item, et, depth + 1);
                }
                w.WriteEndArray();
                return;
            }
            if (v == null)
            {
                v = depth <= 10 ? Cloner.NewInstance(t) : null;
                if (v == null)
                {
                    w.WriteStartObject();
                    w.WriteEndObject();
                    return;
                }
            }
            WriteObject(w, v, t, depth);
        }

        // ---- reading ----

        private static void ReadInto(JsonElement e, ref object target, Type type, int depth)
        {
            if (e.ValueKind != JsonValueKind.Object)
            {
                throw new ArgumentException("JSON must represent an object type.");
            }
            foreach (FieldInfo f in Fields(type))
            {
                if (!e.TryGetProperty(f.Name, out JsonElement v)) continue;
                if (TryRead(v, f.FieldType, f.GetValue(target), depth + 1, out object value)) f.SetValue(target, value);
            }
        }

        private static bool TryRead(JsonElement v, Type t, object current, int depth, out object value)
        {
            value = null;
            try
            {
                if (t == typeof(string))
                {
                    if (v.ValueKind == JsonValueKind.String) { value = v.GetString(); return true; }
                    if (v.ValueKind == JsonValueKind.Number) { value = v.GetRawText(); return true; }
                    if (v.ValueKind == JsonValueKind.Null) { value = ""; return true; }
                    return false;
                }
                if (t == typeof(bool))
                {
                    if (v.ValueKind == JsonValueKind.True || v.ValueKind == JsonValueKind.False) { value = v.GetBoolean(); return true; }
                    if (v.ValueKind == JsonValueKind.Number) { value = v.GetDouble() != 0; return true; }
                    return false;
                }
                if (t.IsEnum)
                {
                    if (v.ValueKind == JsonValueKind.Number) { value = Enum.ToObject(t, v.GetInt64()); return true; }
                    if (v.ValueKind == JsonValueKind.String && Enum.TryParse(t, v.GetString(), true, out object ev)) { value = ev; return true; }
                    return false;
                }
                if (t.IsPrimitive)
                {
                    double d;
                    if (v.ValueKind == JsonValueKind.Number) d = v.GetDouble();
                    else if (v.ValueKind == JsonValueKind.String && double.TryParse(v.GetString(), NumberStyles.Float, CultureInfo.InvariantCulture, out double ds)) d = ds;
                    else if (v.ValueKind == JsonValueKind.True || v.ValueKind == JsonValueKind.False) d = v.GetBoolean() ? 1 : 0;
                    else return false;
                    if (t == typeof(long) && v.ValueKind == JsonValueKind.Number && v.TryGetInt64(out long l)) { value = l; return true; }
                    if (t == typeof(ulong) && v.ValueKind == JsonValueKind.Number && v.TryGetUInt64(out ulong ul)) { value = ul; return true; }
                    if (t == typeof(char)) { value = (char)(int)d; return true; }
                    if (t == typeof(float) || t == typeof(double)) { value = Convert.ChangeType(d, t, CultureInfo.InvariantCulture); return true; }
                    value = Convert.ChangeType(Math.Truncate(d), t, CultureInfo.InvariantCulture);
                    return true;
                }
                if (typeof(Object).IsAssignableFrom(t))
                {
                    return false;
                }
                if (t.IsArray || IsList(t))
                {
                    if (v.ValueKind != JsonValueKind.Array) return false;
                    Type et = Element(t);
                    List<object> items = new List<object>();
                    foreach (JsonElement item in v.EnumerateArray())
                    {
                        items.Add(TryRead(item, et, null, depth + 1, out object iv) ? iv : (et.IsValueType ? Activator.CreateInstance(et) : null));
                    }
                    if (t.IsArray)
                    {
                        Array a = Array.CreateInstance(et, items.Count);
                        for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i);
                        value = a;
                    }
                    else
                    {
                        IList list = (IList)Activator.CreateInstance(t);
                        foreach (object item in items) list.Add(item);
                        value = list;
                    }
                    return true;
                }
                if (v.ValueKind != JsonValueKind.Object || depth > 10) return false;
                object target = current ?? Cloner.NewInstance(t);
                if (target == null) return false;
                ReadInto(v, ref target, t, depth);
                value = target;
                return true;
            }
            catch (Exception ex) when (ex is FormatException || ex is OverflowException || ex is InvalidCastException)
            {
                return false;
            }
        }
    }
}
