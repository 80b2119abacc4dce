// Stand-in for Unity's JsonUtility on top of System.Text.Json, with Unity's rules: fields only
// (public, or private with [SerializeField]; not static, const or [NonSerialized]), no properties, no
// fields of UnityEngine.Object types; classes without a parameterless constructor are made without
// running one; a field missing from the JSON keeps its initial value (a missing array stays null).
// Integer fields also take numbers written with a fraction (truncated).
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
    public static class JsonUtility
    {
        private static readonly JsonSerializerOptions s_Options = MakeOptions();

        private static JsonSerializerOptions MakeOptions()
        {
            DefaultJsonTypeInfoResolver resolver = new DefaultJsonTypeInfoResolver();
            resolver.Modifiers.Add(UnityContract);
            JsonSerializerOptions o = new JsonSerializerOptions
            {
                IncludeFields = true,
                AllowTrailingCommas = true,
                ReadCommentHandling = JsonCommentHandling.Skip,
                Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
                TypeInfoResolver = resolver,
            };
            o.Converters.Add(new LenientInt32());
            o.Converters.Add(new LenientInt64());
            return o;
        }

        private static bool Serialized(FieldInfo f)
        {
            return Object.IsSerialized(f) && !f.IsLiteral && !typeof(Object).IsAssignableFrom(f.FieldType);
        }

        private static void UnityContract(JsonTypeInfo ti)
        {
            if (ti.Kind != JsonTypeInfoKind.Object) return;
            for (int i = ti.Properties.Count - 1; i >= 0; i--)
            {
                FieldInfo f = ti.Properties[i].AttributeProvider as FieldInfo;
                if (f == null || !Serialized(f)) ti.Properties.RemoveAt(i);
            }
            foreach (FieldInfo f in Object.AllFields(ti.Type, null))
            {
                if (f.IsPublic || !Serialized(f)) continue;
                FieldInfo field = f;
                JsonPropertyInfo p = ti.CreateJsonPropertyInfo(f.FieldType, f.Name);
                p.Get = o => field.GetValue(o);
                p.Set = (o, v) => field.SetValue(o, v);
                ti.Properties.Add(p);
            }
            Type t = ti.Type;
            if (!t.IsValueType && !t.IsAbstract && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
                ti.CreateObject = () => RuntimeHelpers.GetUninitializedObject(t);
        }

        public static string ToJson(object obj)
        {
            if (obj == null) return string.Empty;
            // A null field of a [Serializable] class type is written here as null, while Unity
            // writes an object holding that class's default values.
            return JsonSerializer.Serialize(obj, obj.GetType(), s_Options);
        }

        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrWhiteSpace(json)) return default(T);
            // No check on T here: Unity throws an ArgumentException for a type derived from
            // UnityEngine.Object, such as a MonoBehaviour, while this stub tries to build one.
            return JsonSerializer.Deserialize<T>(json, s_Options);
        }

        private sealed class LenientInt32 : JsonConverter<int>
        {
            public override int Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
            {
                int i;
                return reader.TryGetInt32(out i) ? i : (int)reader.GetDouble();
            }

            public override void Write(Utf8JsonWriter writer, int value, JsonSerializerOptions options) { writer.WriteNumberValue(value); }
        }

        private sealed class LenientInt64 : JsonConverter<long>
        {
            public override long Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
            {
                long i;
                return reader.TryGetInt64(out i) ? i : (long)reader.GetDouble();
            }

            public override void Write(Utf8JsonWriter writer, long value, JsonSerializerOptions options) { writer.WriteNumberValue(value); }
        }
    }
}
