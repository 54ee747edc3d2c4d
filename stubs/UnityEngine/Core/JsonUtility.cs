// Stands in for the engine's JsonUtility: public and [SerializeField] fields, [Serializable] classes,
// arrays and List<T>, enums as numbers, as the engine's serializer does. Parsing and writing are
// handed on to System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
	public static class JsonUtility
	{
		public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }

		public static object FromJson(string json, Type type)
		{
			if (string.IsNullOrEmpty(json)) return null;
			// Any type is created here, components included, while Unity's FromJson throws for
			// MonoBehaviour and ScriptableObject types, which only FromJsonOverwrite can fill.
			object target = Create(type);
			FromJsonOverwrite(json, target);
			return target;
		}

		public static void FromJsonOverwrite(string json, object objectToOverwrite)
		{
			var options = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };
			using (JsonDocument doc = JsonDocument.Parse(json, options))
			{
				if (doc.RootElement.ValueKind != JsonValueKind.Object)
					throw new ArgumentException("JSON must represent an object type.");
				Fill(doc.RootElement, objectToOverwrite);
			}
		}

		public static string ToJson(object obj) { return ToJson(obj, false); }

		public static string ToJson(object obj, bool prettyPrint)
		{
			if (obj == null) return string.Empty;
			using (var stream = new MemoryStream())
			{
				using (var writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = prettyPrint }))
					Write(writer, obj, obj.GetType());
				return Encoding.UTF8.GetString(stream.ToArray());
			}
		}

		/// <summary>As the engine's serializer, a class needs no parameterless constructor.</summary>
		private static object Create(Type t)
		{
			if (t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
				return Activator.CreateInstance(t, true);
			return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
		}

		private static IEnumerable<FieldInfo> Fields(Type t)
		{
			var chain = new List<Type>();
			for (; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(ScriptableObject); t = t.BaseType)
				chain.Insert(0, t);
			foreach (Type c in chain)
				foreach (FieldInfo f in c.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsNotSerialized && !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && Serializable(f.FieldType))
						yield return f;
		}

		private static bool Serializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
			if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract && !typeof(Object).IsAssignableFrom(t)) return false;
			// Fields holding engine objects are skipped here, whereas Unity's ToJson writes each
			// such reference as an instanceID entry.
			if (typeof(Object).IsAssignableFrom(t)) return false;
			return t.IsSerializable || t.Assembly == typeof(Vector2).Assembly && t.IsValueType;
		}

		private static void Fill(JsonElement e, object target)
		{
			foreach (FieldInfo f in Fields(target.GetType()))
			{
				if (!e.TryGetProperty(f.Name, out JsonElement v)) continue;
				f.SetValue(target, Read(v, f.FieldType, f.GetValue(target)));
			}
			(target as ISerializationCallbackReceiver)?.OnAfterDeserialize();
		}

		private static object Read(JsonElement v, Type t, object existing)
		{
			if (t == typeof(string)) return v.ValueKind == JsonValueKind.String ? v.GetString() : v.ValueKind == JsonValueKind.Null ? null : v.ToString();
			if (t == typeof(bool)) return v.ValueKind == JsonValueKind.True || (v.ValueKind == JsonValueKind.Number && v.GetDouble() != 0);
			if (t.IsEnum)
			{
				if (v.ValueKind == JsonValueKind.String) return Enum.Parse(t, v.GetString(), true);
				return Enum.ToObject(t, v.GetInt64());
			}
			if (t.IsPrimitive)
			{
				if (v.ValueKind == JsonValueKind.String) return Convert.ChangeType(v.GetString(), t, System.Globalization.CultureInfo.InvariantCulture);
				if (t == typeof(char)) return (char)v.GetInt32();
				return Convert.ChangeType(v.GetDouble(), t, System.Globalization.CultureInfo.InvariantCulture);
			}
			if (t.IsArray)
			{
				Type et = t.GetElementType();
				if (v.ValueKind != JsonValueKind.Array) return Array.CreateInstance(et, 0);
				Array arr = Array.CreateInstance(et, v.GetArrayLength());
				int i = 0;
				foreach (JsonElement item in v.EnumerateArray()) arr.SetValue(Read(item, et, null), i++);
				return arr;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				Type et = t.GetGenericArguments()[0];
				var list = (IList)Activator.CreateInstance(t);
				if (v.ValueKind == JsonValueKind.Array)
					foreach (JsonElement item in v.EnumerateArray()) list.Add(Read(item, et, null));
				return list;
			}
			if (v.ValueKind != JsonValueKind.Object) return existing ?? Create(t);
			object target = existing ?? Create(t);
			Fill(v, target);
			return target;
		}

		private static void Write(Utf8JsonWriter w, object value, Type t)
		{
			if (value == null)
			{
				if (t == typeof(string)) w.WriteStringValue(string.Empty);
				else if (t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))) { w.WriteStartArray(); w.WriteEndArray(); }
				else { w.WriteStartObject(); w.WriteEndObject(); }
				return;
			}
			switch (value)
			{
				case string s: w.WriteStringValue(s); return;
				case bool b: w.WriteBooleanValue(b); return;
				case Enum en: w.WriteNumberValue(Convert.ToInt64(en)); return;
				case float f: w.WriteNumberValue(f); return;
				case double d: w.WriteNumberValue(d); return;
				case char c: w.WriteNumberValue((int)c); return;
			}
			if (t.IsPrimitive) { w.WriteNumberValue(Convert.ToDecimal(value)); return; }
			if (value is IList items)
			{
				Type et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
				w.WriteStartArray();
				foreach (object item in items) Write(w, item, et);
				w.WriteEndArray();
				return;
			}
			(value as ISerializationCallbackReceiver)?.OnBeforeSerialize();
			w.WriteStartObject();
			foreach (FieldInfo f in Fields(value.GetType()))
			{
				w.WritePropertyName(f.Name);
				Write(w, f.GetValue(value), f.FieldType);
			}
			w.WriteEndObject();
		}
	}
}
