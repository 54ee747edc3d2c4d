// Stands in for the engine's Object: names, instance ids, the destroyed-equals-null rule,
// Instantiate (a copy of the object tree with its components' serialized fields), Destroy and the finders.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }

	public class Object
	{
		private static int nextInstanceId = 1;
		private readonly int instanceId;
		private string m_Name = string.Empty;
		internal bool isDestroyed;

		public Object()
		{
			instanceId = nextInstanceId++;
		}

		public virtual string name
		{
			get { return m_Name; }
			set { m_Name = value; }
		}

		public HideFlags hideFlags { get; set; }

		public int GetInstanceID() { return instanceId; }

		public override int GetHashCode() { return instanceId; }
		/// <summary>
		/// Equals compares references only, so a destroyed object does not Equals null in this
		/// stub, unlike Unity, whose Equals treats a destroyed object as equal to null just as ==
		/// does.
		/// </summary>
		public override bool Equals(object other) { return ReferenceEquals(this, other); }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		private static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.isDestroyed; }

		public static bool operator ==(Object x, Object y)
		{
			bool xn = IsNull(x), yn = IsNull(y);
			if (xn || yn) return xn && yn;
			return ReferenceEquals(x, y);
		}
		public static bool operator !=(Object x, Object y) { return !(x == y); }
		public static implicit operator bool(Object exists) { return !IsNull(exists); }

		// ---- Instantiate -------------------------------------------------------------------

		public static T Instantiate<T>(T original) where T : Object { return (T)CloneObject(original, null, false, null, null); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return Instantiate(original, parent, false); }
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)CloneObject(original, parent, worldPositionStays, null, null); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)CloneObject(original, null, true, position, rotation); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)CloneObject(original, parent, true, position, rotation); }
		public static Object Instantiate(Object original) { return CloneObject(original, null, false, null, null); }
		public static Object Instantiate(Object original, Transform parent) { return CloneObject(original, parent, false, null, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return CloneObject(original, null, true, position, rotation); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) { return CloneObject(original, parent, true, position, rotation); }

		private static Object CloneObject(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
		{
			if (IsNull(original))
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject sourceRoot;
			if (original is GameObject g) sourceRoot = g;
			else if (original is Component c) sourceRoot = c.gameObject;
			else return CloneAsset(original);

			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject clone = CloneTree(sourceRoot, map);
			clone.name = sourceRoot.name + "(Clone)";
			foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
				if (pair.Key is Component src && !(src is Transform))
				{
					(src as ISerializationCallbackReceiver)?.OnBeforeSerialize();
					CopyFields(src, pair.Value, map, 0);
					(pair.Value as ISerializationCallbackReceiver)?.OnAfterDeserialize();
				}

			Transform t = clone.transform;
			if (parent != null) t.SetParent(parent, worldPositionStays);
			if (position.HasValue) t.position = position.Value;
			if (rotation.HasValue) t.rotation = rotation.Value;
			clone.FinishConstruction();
			return original is Component oc ? (Object)map[oc] : clone;
		}

		private static GameObject CloneTree(GameObject source, Dictionary<object, object> map)
		{
			var clone = new GameObject(source.name, true);
			map[source] = clone;
			clone.tag = source.tag;
			clone.layer = source.layer;
			clone.SetActiveQuiet(source.activeSelf);
			Transform st = source.transform, ct = clone.transform;
			if (st.GetType() != ct.GetType()) ct = clone.ReplaceTransform(st.GetType());
			CopyFields(st, ct, map, 0);
			ct.localPosition = st.localPosition;
			ct.localRotation = st.localRotation;
			ct.localScale = st.localScale;
			map[st] = ct;
			foreach (Component comp in source.ComponentList)
			{
				if (comp is Transform) continue;
				Component cc = clone.AddComponentQuiet(comp.GetType());
				map[comp] = cc;
				if (comp is Behaviour b) ((Behaviour)cc).SetEnabledQuiet(b.enabled);
			}
			for (int i = 0; i < st.childCount; i++)
			{
				GameObject child = CloneTree(st.GetChild(i).gameObject, map);
				child.transform.SetParentQuiet(ct);
			}
			return clone;
		}

		private static Object CloneAsset(Object original)
		{
			Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			map[original] = copy;
			CopyFields(original, copy, map, 0);
			copy.name = original.name + "(Clone)";
			return copy;
		}

		internal static bool IsSerializedField(FieldInfo f)
		{
			if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) return false;
			if (typeof(Delegate).IsAssignableFrom(f.FieldType)) return false;
			return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
		}

		internal static IEnumerable<FieldInfo> AllFields(Type t)
		{
			for (; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					yield return f;
		}

		// The bookkeeping of the object model itself is never copied; the engine's own components copy
		// all their state; the game's scripts copy their serialized fields, as the engine serializes them.
		private static readonly HashSet<Type> bookkeeping = new HashSet<Type> { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform), typeof(GameObject) };

		private static void CopyFields(object source, object target, Dictionary<object, object> map, int depth)
		{
			foreach (FieldInfo f in AllFields(source.GetType()))
			{
				if (bookkeeping.Contains(f.DeclaringType) || f.IsStatic || f.IsLiteral) continue;
				bool engine = f.DeclaringType.Assembly == typeof(Object).Assembly;
				if (!engine && !IsSerializedField(f)) continue;
				// The engine serializes no field of a plain class that is not [Serializable]: the copy
				// keeps its own (its initializer's).
				if (!engine && IsUnserializedClass(f.FieldType)) continue;
				object value = f.GetValue(source);
				// Serialized data holds no null string, array or list: the copy gets an empty one.
				if (value == null && !engine) value = EmptyValue(f.FieldType);
				// A null field of a [Serializable] class type stays null in the copy here, whereas
				// Unity's deserializer fills such a field with a new instance.
				f.SetValue(target, CopyValue(value, map, depth));
			}
		}

		private static bool IsUnserializedClass(Type t)
		{
			return t.IsClass && !t.IsArray && !t.IsGenericType && t != typeof(string) && !typeof(Object).IsAssignableFrom(t) && !IsSerializableClass(t);
		}

		/// <summary>A script added at run time holds no null serialized string, array or list either.</summary>
		internal static void FillSerializedDefaults(Component c)
		{
			if (!(c is MonoBehaviour)) return;
			foreach (FieldInfo f in AllFields(c.GetType()))
				if (!bookkeeping.Contains(f.DeclaringType) && IsSerializedField(f) && f.GetValue(c) == null)
					f.SetValue(c, EmptyValue(f.FieldType));
		}

		private static object EmptyValue(Type t)
		{
			if (t == typeof(string)) return string.Empty;
			if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(t);
			return null;
		}

		// [Serializable] on the class or on a class it derives from.
		private static bool IsSerializableClass(Type t)
		{
			for (; t != null && t != typeof(object); t = t.BaseType)
				if (t.IsSerializable) return true;
			return false;
		}

		private static object CopyValue(object value, Dictionary<object, object> map, int depth)
		{
			if (value == null) return null;
			if (value is Object uo) return map.TryGetValue(uo, out object mapped) ? mapped : uo;
			Type t = value.GetType();
			if (t.IsPrimitive || t.IsEnum || value is string || depth > 8) return value;
			if (value is Array arr)
			{
				Array copy = Array.CreateInstance(t.GetElementType(), arr.Length);
				for (int i = 0; i < arr.Length; i++) copy.SetValue(CopyValue(arr.GetValue(i), map, depth + 1), i);
				return copy;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList copy = (IList)Activator.CreateInstance(t);
				foreach (object item in (IList)value) copy.Add(CopyValue(item, map, depth + 1));
				return copy;
			}
			// Dictionaries are copied into the clone here, while Unity does not serialize
			// Dictionary fields, so a Unity clone keeps the dictionary its own field initializer
			// made.
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>))
			{
				IDictionary copy = (IDictionary)Activator.CreateInstance(t);
				foreach (DictionaryEntry e in (IDictionary)value) copy[e.Key] = CopyValue(e.Value, map, depth + 1);
				return copy;
			}
			if (t.IsValueType || !IsSerializableClass(t) || t.Assembly == typeof(object).Assembly) return value;
			// A serializable class instance reached twice is copied once and then shared through
			// map, unlike Unity's serializer, which keeps no shared references for such classes
			// and gives each field its own copy.
			if (map.TryGetValue(value, out object done)) return done;
			// A serializable class without a parameterless constructor is still copied, made without
			// one as the engine's deserializer makes it, and told it was deserialized.
			object inst;
			try { inst = Activator.CreateInstance(t, true); }
			catch (MissingMethodException) { inst = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t); }
			map[value] = inst;
			(value as ISerializationCallbackReceiver)?.OnBeforeSerialize();
			CopyFields(value, inst, map, depth + 1);
			(inst as ISerializationCallbackReceiver)?.OnAfterDeserialize();
			return inst;
		}

		// ---- Destroy -----------------------------------------------------------------------

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj)) return;
			if (t > 0f) EngineLoop.ScheduleDestroy(obj, t);
			else EngineLoop.QueueDestroy(obj);
		}
		public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }
		/// <summary>
		/// allowDestroyingAssets is ignored and any object is marked destroyed, unlike Unity, which
		/// refuses to destroy an asset unless this is true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
		{
			if (IsNull(obj)) return;
			obj.DestroyNow();
		}

		internal virtual void DestroyNow() { isDestroyed = true; }

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null) go.transform.root.gameObject.dontDestroyOnLoad = true;
		}

		// ---- Finders -----------------------------------------------------------------------

		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static T FindObjectOfType<T>(bool includeInactive) where T : Object { return (T)FindObjectOfType(typeof(T), includeInactive); }
		public static Object FindObjectOfType(Type type) { return FindObjectOfType(type, false); }
		public static Object FindObjectOfType(Type type, bool includeInactive)
		{
			foreach (Object o in FindAll(type, includeInactive)) return o;
			return null;
		}
		public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType<T>(false); }
		public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object
		{
			var list = new List<T>();
			foreach (Object o in FindAll(typeof(T), includeInactive)) list.Add((T)o);
			return list.ToArray();
		}
		public static Object[] FindObjectsOfType(Type type)
		{
			return new List<Object>(FindAll(type, false)).ToArray();
		}

		private static IEnumerable<Object> FindAll(Type type, bool includeInactive)
		{
			foreach (GameObject go in GameObject.SceneObjects())
			{
				if (!includeInactive && !go.activeInHierarchy) continue;
				// When type is Object or another type GameObject derives from, only GameObjects
				// are yielded and no components, unlike Unity, where a search for Object also
				// returns components.
				if (type.IsAssignableFrom(typeof(GameObject))) { yield return go; continue; }
				foreach (Component c in go.ComponentList)
					if (type.IsInstanceOfType(c) && (includeInactive || !(c is Behaviour b) || b.enabled))
						yield return c;
			}
		}
	}
}
