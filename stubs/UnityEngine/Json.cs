// Stand-in for UnityEngine's JsonUtility: serialized fields only, handed on to System.Text.Json (see README).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        static readonly Dictionary<Type, FieldInfo[]> cache = new Dictionary<Type, FieldInfo[]>();
        static readonly Assembly corelib = typeof(object).Assembly;

        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint)
        {
            // An engine object other than a MonoBehaviour or ScriptableObject, such as a
            // Transform, gets its fields written out here, whereas Unity's ToJson throws an
            // ArgumentException for such engine types.
            if (obj == null) return "";
            using var ms = new MemoryStream();
            using (var w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = prettyPrint, IndentSize = 4, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
                WriteObject(w, obj, 0);
            return Encoding.UTF8.GetString(ms.ToArray());
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (typeof(Object).IsAssignableFrom(type)) throw new ArgumentException($"Cannot deserialize JSON to new instances of type '{type.Name}.'");
            object o = New(type);
            // Malformed JSON makes JsonDocument.Parse throw System.Text.Json's JsonException,
            // which is not an ArgumentException, whereas Unity's JsonUtility reports a JSON parse
            // error as an ArgumentException.
            using var doc = JsonDocument.Parse(json);
            return ReadObject(doc.RootElement, o, 0);
        }
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json) || objectToOverwrite == null) return;
            // Malformed JSON surfaces as a JsonException here too, not as the ArgumentException
            // that Unity's FromJsonOverwrite throws.
            using var doc = JsonDocument.Parse(json);
            ReadObject(doc.RootElement, objectToOverwrite, 0);
        }

        static object New(Type t)
        {
            try { return Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(t); }
        }

        static FieldInfo[] Fields(Type type)
        {
            if (cache.TryGetValue(type, out var f)) return f;
            var chain = new List<Type>();
            for (Type t = type; t != null && t.Assembly != corelib && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
                chain.Insert(0, t);
            var l = new List<FieldInfo>();
            foreach (var t in chain)
                foreach (var fi in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!fi.IsInitOnly && !fi.IsNotSerialized && (fi.IsPublic || fi.IsDefined(typeof(SerializeField))) && Supported(fi.FieldType)) l.Add(fi);
            return cache[type] = l.ToArray();
        }

        static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
        static Type Element(Type t) => t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
        static bool Simple(Type t) => t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal);
        static bool Supported(Type t)
        {
            if (t.IsArray || IsList(t)) { var e = Element(t); return !(e.IsArray || IsList(e)) && Supported(e); }
            return Simple(t) || typeof(Object).IsAssignableFrom(t) || (t.IsSerializable && !t.IsAbstract && !t.IsInterface && t.Assembly != corelib && !typeof(Delegate).IsAssignableFrom(t));
        }

        static void WriteObject(Utf8JsonWriter w, object o, int depth)
        {
            (o as ISerializationCallbackReceiver)?.OnBeforeSerialize();
            w.WriteStartObject();
            foreach (var f in Fields(o.GetType()))
            {
                w.WritePropertyName(f.Name);
                WriteValue(w, f.GetValue(o), f.FieldType, depth);
            }
            w.WriteEndObject();
        }

        static void WriteValue(Utf8JsonWriter w, object v, Type t, int depth)
        {
            if (t == typeof(string)) { w.WriteStringValue((string)v ?? ""); return; }
            if (t.IsEnum) { w.WriteNumberValue(Convert.ToInt64(v, CultureInfo.InvariantCulture)); return; }
            if (t == typeof(bool)) { w.WriteBooleanValue((bool)v); return; }
            if (t == typeof(float)) { WriteFloat(w, (float)v); return; }
            if (t == typeof(double)) { double d = (double)v; if (double.IsFinite(d)) w.WriteNumberValue(d); else w.WriteNumberValue(0); return; }
            if (t == typeof(char)) { w.WriteNumberValue((char)v); return; }
            if (t == typeof(ulong)) { w.WriteNumberValue((ulong)v); return; }
            if (t.IsPrimitive || t == typeof(decimal)) { w.WriteNumberValue(Convert.ToDecimal(v, CultureInfo.InvariantCulture)); return; }
            if (t.IsArray || IsList(t))
            {
                w.WriteStartArray();
                if (v != null) foreach (var e in (IEnumerable)v) WriteValue(w, e, Element(t), depth + 1);
                w.WriteEndArray();
                return;
            }
            if (typeof(Object).IsAssignableFrom(t))
            {
                w.WriteStartObject();
                w.WriteNumber("instanceID", v is Object uo && uo ? uo.GetInstanceID() : 0);
                w.WriteEndObject();
                return;
            }
            if (depth > 10) { w.WriteStartObject(); w.WriteEndObject(); return; }
            WriteObject(w, v ?? New(t), depth + 1);
        }

        static void WriteFloat(Utf8JsonWriter w, float f)
        {
            if (!float.IsFinite(f)) { w.WriteNumberValue(0); return; }
            w.WriteRawValue(f.ToString("R", CultureInfo.InvariantCulture).Replace("E+", "e+").Replace("E-", "e-"));
        }

        static object ReadObject(JsonElement e, object o, int depth)
        {
            if (e.ValueKind != JsonValueKind.Object) return o;
            foreach (var f in Fields(o.GetType()))
            {
                if (!e.TryGetProperty(f.Name, out var p)) continue;
                bool ok;
                var v = ReadValue(p, f.FieldType, f.GetValue(o), depth, out ok);
                if (ok) f.SetValue(o, v);
            }
            (o as ISerializationCallbackReceiver)?.OnAfterDeserialize();
            return o;
        }

        static object ReadValue(JsonElement e, Type t, object existing, int depth, out bool ok)
        {
            ok = true;
            try
            {
                if (t == typeof(string)) return e.ValueKind == JsonValueKind.String ? e.GetString() : e.ValueKind == JsonValueKind.Null ? "" : e.ToString();
                if (t.IsEnum) return e.ValueKind == JsonValueKind.String ? Enum.Parse(t, e.GetString(), true) : Enum.ToObject(t, e.GetInt64());
                if (t == typeof(bool)) return e.ValueKind == JsonValueKind.True || (e.ValueKind == JsonValueKind.Number && e.GetDouble() != 0);
                if (t == typeof(char)) return (char)e.GetInt32();
                if (t.IsPrimitive || t == typeof(decimal))
                {
                    double d = e.ValueKind == JsonValueKind.String ? double.Parse(e.GetString(), CultureInfo.InvariantCulture) : e.GetDouble();
                    return Convert.ChangeType(t == typeof(float) || t == typeof(double) || t == typeof(decimal) ? d : Math.Round(d), t, CultureInfo.InvariantCulture);
                }
                if (t.IsArray || IsList(t))
                {
                    var et = Element(t);
                    var items = new List<object>();
                    if (e.ValueKind == JsonValueKind.Array)
                        foreach (var x in e.EnumerateArray()) { var v = ReadValue(x, et, null, depth + 1, out bool k); items.Add(k ? v : et.IsValueType ? Activator.CreateInstance(et) : null); }
                    if (t.IsArray) { var a = Array.CreateInstance(et, items.Count); for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i); return a; }
                    var l = (IList)Activator.CreateInstance(t);
                    foreach (var x in items) l.Add(x);
                    return l;
                }
                if (typeof(Object).IsAssignableFrom(t)) { ok = false; return null; }
                if (depth > 10 || e.ValueKind != JsonValueKind.Object) { ok = false; return null; }
                return ReadObject(e, existing ?? New(t), depth + 1);
            }
            catch (Exception ex) when (ex is FormatException || ex is InvalidOperationException || ex is OverflowException || ex is ArgumentException)
            {
                ok = false;
                return null;
            }
        }
    }
}
