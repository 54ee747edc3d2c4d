// Stands in for the engine's GameObject: name, tag, layer, active state, components, the finders,
// and SendMessage. Lifecycle messages (Awake, OnEnable, OnDisable) are sent as the engine sends them.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public sealed class GameObject : Object
	{
		private static readonly List<GameObject> all = new List<GameObject>();

		private readonly List<Component> components = new List<Component>();
		private Transform m_Transform;
		private bool m_Active = true;
		private bool constructing;
		internal bool dontDestroyOnLoad;
		internal bool isAsset;
		internal Scene m_Scene;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, false) { FinishConstruction(); }
		public GameObject(string name, params Type[] components) : this(name, true)
		{
			foreach (Type t in components) AddComponentQuiet(t);
			FinishConstruction();
		}

		internal GameObject(string name, bool quiet)
		{
			constructing = true;
			this.name = name;
			m_Transform = new Transform();
			m_Transform.Attach(this);
			components.Add(m_Transform);
			m_Scene = SceneManager.GetActiveScene();
			all.Add(this);
		}

		/// <summary>A placeholder asset (a prefab): not in any scene and never run.</summary>
		internal static GameObject CreateAsset(string name)
		{
			var go = new GameObject(name, true);
			go.isAsset = true;
			all.Remove(go);
			go.constructing = false;
			return go;
		}

		internal void FinishConstruction()
		{
			foreach (Transform t in m_Transform.SelfAndDescendants())
				t.gameObject.constructing = false;
			if (isAsset) return;
			if (activeInHierarchy) EngineLoop.Activate(this);
		}

		internal List<Component> ComponentList { get { return components; } }

		internal static IEnumerable<GameObject> SceneObjects()
		{
			foreach (GameObject go in all.ToArray())
				if (!go.isDestroyed && !go.isAsset) yield return go;
		}

		public Transform transform { get { return m_Transform; } }
		public GameObject gameObject { get { return this; } }
		/// <summary>
		/// Any string is accepted as a tag here, whereas Unity throws a UnityException when the tag
		/// is not defined in the project's tag list.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		/// <summary>
		/// Any int is stored here, whereas Unity logs an error for a layer outside 0 to 31.
		/// </summary>
		public int layer { get; set; }
		public bool isStatic { get; set; }
		public Scene scene { get { return m_Scene; } }
		public bool activeSelf { get { return m_Active; } }
		public bool activeInHierarchy
		{
			get
			{
				if (isAsset || isDestroyed || constructing) return false;
				for (Transform t = m_Transform; t != null; t = t.parent)
					if (!t.gameObject.m_Active) return false;
				return true;
			}
		}

		internal void SetActiveQuiet(bool value) { m_Active = value; }

		public void SetActive(bool value)
		{
			if (m_Active == value || isDestroyed) return;
			bool before = activeInHierarchy;
			m_Active = value;
			bool after = activeInHierarchy;
			if (before == after) return;
			if (after) EngineLoop.Activate(this);
			else EngineLoop.Deactivate(this);
		}

		public bool CompareTag(string tag) { return this.tag == tag; }

		// ---- Components --------------------------------------------------------------------

		internal Transform ReplaceTransform(Type type)
		{
			Transform old = m_Transform;
			var t = (Transform)Activator.CreateInstance(type, true);
			t.Attach(this);
			t.TakeOver(old);
			components[components.IndexOf(old)] = t;
			m_Transform = t;
			old.isDestroyed = true;
			return t;
		}

		internal Component AddComponentQuiet(Type type)
		{
			if (typeof(Transform).IsAssignableFrom(type))
				return type == m_Transform.GetType() ? m_Transform : ReplaceTransform(type);
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type r in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
					if (r != null && GetComponent(r) == null) AddComponentQuiet(r);
			var c = (Component)Activator.CreateInstance(type, true);
			c.Attach(this);
			FillSerializedDefaults(c);
			components.Add(c);
			return c;
		}

		public Component AddComponent(Type componentType)
		{
			Component c = AddComponentQuiet(componentType);
			if (!constructing && activeInHierarchy) EngineLoop.Activate(c);
			return c;
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		internal void RemoveComponent(Component c) { components.Remove(c); }

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
				if (!c.isDestroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(string type)
		{
			foreach (Component c in components)
				if (!c.isDestroyed && c.GetType().Name == type) return c;
			return null;
		}
		public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null; }

		public Component[] GetComponents(Type type)
		{
			var list = new List<Component>();
			foreach (Component c in components)
				if (!c.isDestroyed && type.IsInstanceOfType(c)) list.Add(c);
			return list.ToArray();
		}
		public T[] GetComponents<T>()
		{
			var list = new List<T>();
			GetComponents(list);
			return list.ToArray();
		}
		public void GetComponents<T>(List<T> results)
		{
			results.Clear();
			foreach (Component c in components)
				if (!c.isDestroyed && c is T t) results.Add(t);
		}

		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }
		public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }
		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			foreach (Transform t in m_Transform.SelfAndDescendants())
			{
				if (!includeInactive && !t.gameObject.activeInHierarchy) continue;
				Component c = t.gameObject.GetComponent(type);
				if (c != null) return c;
			}
			return null;
		}

		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			var list = new List<T>();
			GetComponentsInChildren(includeInactive, list);
			return list.ToArray();
		}
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
		{
			results.Clear();
			foreach (Transform t in m_Transform.SelfAndDescendants())
			{
				if (!includeInactive && !t.gameObject.activeInHierarchy) continue;
				foreach (Component c in t.gameObject.components)
					if (!c.isDestroyed && c is T tc) results.Add(tc);
			}
		}
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
		{
			var list = new List<Component>();
			foreach (Transform t in m_Transform.SelfAndDescendants())
			{
				if (!includeInactive && !t.gameObject.activeInHierarchy) continue;
				list.AddRange(t.gameObject.GetComponents(type));
			}
			return list.ToArray();
		}

		public T GetComponentInParent<T>() { return GetComponentInParent<T>(false); }
		public T GetComponentInParent<T>(bool includeInactive) { return (T)(object)GetComponentInParent(typeof(T), includeInactive); }
		public Component GetComponentInParent(Type type) { return GetComponentInParent(type, false); }
		public Component GetComponentInParent(Type type, bool includeInactive)
		{
			for (Transform t = m_Transform; t != null; t = t.parent)
			{
				if (!includeInactive && !t.gameObject.activeInHierarchy) continue;
				Component c = t.gameObject.GetComponent(type);
				if (c != null) return c;
			}
			return null;
		}
		public T[] GetComponentsInParent<T>(bool includeInactive = false)
		{
			var list = new List<T>();
			for (Transform t = m_Transform; t != null; t = t.parent)
			{
				if (!includeInactive && !t.gameObject.activeInHierarchy) continue;
				list.AddRange(t.gameObject.GetComponents<T>());
			}
			return list.ToArray();
		}

		// ---- Messages ----------------------------------------------------------------------

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (Component c in components.ToArray())
				if (c is MonoBehaviour mb && !mb.isDestroyed)
					received |= EngineLoop.Send(mb, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		/// <summary>
		/// The options argument is ignored and each object is sent DontRequireReceiver, so no error
		/// is ever logged here; Unity, given RequireReceiver, logs an error when nothing in the
		/// hierarchy has the method.
		/// </summary>
		public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			foreach (Transform t in m_Transform.SelfAndDescendants())
				t.gameObject.SendMessage(methodName, parameter, SendMessageOptions.DontRequireReceiver);
		}
		/// <summary>
		/// Options is ignored here too, so a message with no receiver anywhere up the parent chain
		/// logs nothing, unlike Unity with RequireReceiver.
		/// </summary>
		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			for (Transform t = m_Transform; t != null; t = t.parent)
				t.gameObject.SendMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
		}

		// ---- Finders -----------------------------------------------------------------------

		public static GameObject Find(string name)
		{
			if (name.Contains("/"))
			{
				string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
				foreach (GameObject go in SceneObjects())
					if (go.transform.parent == null && go.name == parts[0] && go.activeInHierarchy)
					{
						Transform t = go.transform.Find(parts[1]);
						if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
					}
				return null;
			}
			foreach (GameObject go in SceneObjects())
				if (go.name == name && go.activeInHierarchy) return go;
			return null;
		}

		public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
		/// <summary>
		/// A tag that is not defined just finds nothing and gives null in this stub, while Unity
		/// throws a UnityException for it.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag)
		{
			foreach (GameObject go in SceneObjects())
				if (go.tag == tag && go.activeInHierarchy) return go;
			return null;
		}
		/// <summary>
		/// A tag that is not defined gives an empty array here, where Unity throws.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			var list = new List<GameObject>();
			foreach (GameObject go in SceneObjects())
				if (go.tag == tag && go.activeInHierarchy) list.Add(go);
			return list.ToArray();
		}

		/// <summary>
		/// Only a named GameObject with its Transform is made, while Unity's primitive also gets a
		/// MeshFilter, a MeshRenderer and a collider fitting the shape.
		/// </summary>
		public static GameObject CreatePrimitive(PrimitiveType type) { return new GameObject(type.ToString()); }

		// ---- Destruction -------------------------------------------------------------------

		internal override void DestroyNow()
		{
			if (isDestroyed) return;
			var order = new List<Transform>(m_Transform.SelfAndDescendants());
			if (activeInHierarchy) EngineLoop.Deactivate(this);
			for (int i = order.Count - 1; i >= 0; i--)
			{
				GameObject go = order[i].gameObject;
				foreach (Component c in go.components.ToArray())
					if (c is MonoBehaviour mb) EngineLoop.SendDestroy(mb);
			}
			m_Transform.SetParentQuiet(null);
			foreach (Transform t in order)
			{
				GameObject go = t.gameObject;
				foreach (Component c in go.components) c.isDestroyed = true;
				go.isDestroyed = true;
				all.Remove(go);
			}
		}

		/// <summary>Host side: forgets every object (a new run of the program).</summary>
		internal static void ClearAll()
		{
			foreach (GameObject go in all) { go.isDestroyed = true; foreach (Component c in go.components) c.isDestroyed = true; }
			all.Clear();
		}
	}

	public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }
}
