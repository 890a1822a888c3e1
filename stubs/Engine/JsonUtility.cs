// Stand-in of the Unity engine's JsonUtility: reads and writes the public (or [SerializeField])
// fields of [Serializable] classes and structs, nested classes, arrays and lists, enums as
// numbers, Vector3 as {"x","y","z"}. FromJson throws on text that isn't JSON, as the engine's does.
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
        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrEmpty(json)) return default(T);
            using (JsonDocument doc = JsonDocument.Parse(json))
            {
                if (doc.RootElement.ValueKind != JsonValueKind.Object) throw new ArgumentException("JSON must represent an object type.");
                return (T)Read(doc.RootElement, typeof(T));
            }
        }

        public static string ToJson(object obj) { return ToJson(obj, false); }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            MemoryStream stream = new MemoryStream();
            using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = prettyPrint, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
                WriteObject(writer, obj, obj.GetType());
            return Encoding.UTF8.GetString(stream.ToArray());
        }

        /// <summary>
        /// Fields whose type is an engine Object are left out when reading and writing here. The
        /// engine's JsonUtility writes such fields as instance IDs instead.
        /// </summary>
        internal static IEnumerable<FieldInfo> Fields(Type type)
        {
            List<Type> chain = new List<Type>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType) chain.Insert(0, t);
            foreach (Type t in chain)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (Cloner.Serialized(f) && !typeof(Object).IsAssignableFrom(f.FieldType)) yield return f;
        }

        static object Read(JsonElement e, Type type)
        {
            if (type == typeof(string)) return e.ValueKind == JsonValueKind.String ? e.GetString() : e.ValueKind == JsonValueKind.Null ? "" : e.GetRawText();
            if (type == typeof(bool)) return e.ValueKind == JsonValueKind.True || (e.ValueKind == JsonValueKind.Number && e.GetDouble() != 0);
            if (type.IsEnum)
                return e.ValueKind == JsonValueKind.String ? Enum.Parse(type, e.GetString()) : Enum.ToObject(type, (int)Number(e));
            if (type.IsPrimitive) return Convert.ChangeType(Number(e), type, CultureInfo.InvariantCulture);
            if (type.IsArray)
            {
                Type et = type.GetElementType();
                if (e.ValueKind != JsonValueKind.Array) return Array.CreateInstance(et, 0);
                Array a = Array.CreateInstance(et, e.GetArrayLength());
                int i = 0;
                foreach (JsonElement item in e.EnumerateArray()) a.SetValue(Read(item, et), i++);
                return a;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(type);
                if (e.ValueKind == JsonValueKind.Array)
                    foreach (JsonElement item in e.EnumerateArray()) list.Add(Read(item, type.GetGenericArguments()[0]));
                return list;
            }
            object obj = Activator.CreateInstance(type);
            if (e.ValueKind != JsonValueKind.Object) return obj;
            foreach (FieldInfo f in Fields(type))
                if (e.TryGetProperty(f.Name, out JsonElement v)) f.SetValue(obj, Read(v, f.FieldType));
            return obj;
        }

        static double Number(JsonElement e)
        {
            if (e.ValueKind == JsonValueKind.Number) return e.GetDouble();
            if (e.ValueKind == JsonValueKind.String && double.TryParse(e.GetString(), NumberStyles.Float, CultureInfo.InvariantCulture, out double d)) return d;
            if (e.ValueKind == JsonValueKind.True) return 1;
            return 0;
        }

        static void WriteObject(Utf8JsonWriter w, object obj, Type type)
        {
            if (obj == null) obj = Activator.CreateInstance(type);
            w.WriteStartObject();
            foreach (FieldInfo f in Fields(type))
            {
                w.WritePropertyName(f.Name);
                WriteValue(w, f.GetValue(obj), f.FieldType);
            }
            w.WriteEndObject();
        }

        static void WriteValue(Utf8JsonWriter w, object v, Type type)
        {
            if (type == typeof(string)) w.WriteStringValue((string)v ?? "");
            else if (type == typeof(bool)) w.WriteBooleanValue((bool)v);
            else if (type.IsEnum) w.WriteNumberValue(Convert.ToInt64(v));
            else if (type == typeof(float)) w.WriteNumberValue((float)v);
            else if (type == typeof(double)) w.WriteNumberValue((double)v);
            else if (type.IsPrimitive) w.WriteNumberValue(Convert.ToInt64(v));
            else if (type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
            {
                Type et = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                w.WriteStartArray();
                if (v != null) foreach (object item in (IEnumerable)v) WriteValue(w, item, et);
                w.WriteEndArray();
            }
            else WriteObject(w, v, type);
        }
    }
}
