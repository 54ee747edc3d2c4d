// Host side of the engine stand-in: the frame loop that the start and the tests call to step frames.
// It sends the lifecycle messages (Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate,
// OnDisable, OnDestroy), runs coroutines and Invoke, steps 2D physics, ends destroys and scene loads.
// An exception in a callback is logged and the loop goes on, as the engine does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class EngineLoop
	{
		/// <summary>The length of one frame in unscaled seconds.</summary>
		public static float frameStep = 1f / 60f;

		private static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		private static readonly List<Coroutine> coroutines = new List<Coroutine>();
		private static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
		private static readonly List<Object> destroyQueue = new List<Object>();
		private static readonly List<KeyValuePair<float, Object>> timedDestroys = new List<KeyValuePair<float, Object>>();
		private static readonly Dictionary<(Type, string), MethodInfo> methodCache = new Dictionary<(Type, string), MethodInfo>();
		private static readonly List<Action> endOfFrameActions = new List<Action>();

		private class InvokeEntry
		{
			public MonoBehaviour target;
			public string method;
			public float time;
			public float repeat;
		}

		/// <summary>Where Application.persistentDataPath points; the host may set it (tests use a temp folder).</summary>
		public static string persistentDataPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-persistent");

		/// <summary>Forgets every object, coroutine and input state, and resets time: a fresh start of the program.</summary>
		public static void Reset()
		{
			GameObject.ClearAll();
			behaviours.Clear();
			coroutines.Clear();
			invokes.Clear();
			destroyQueue.Clear();
			timedDestroys.Clear();
			endOfFrameActions.Clear();
			Time.ResetClock();
			Input.ResetState();
			InControl.InputManager.ResetState();
			Physics2D.ResetState();
			SceneManager.ResetState();
		}

		/// <summary>Steps the given number of frames.</summary>
		public static void Step(int frames = 1)
		{
			for (int i = 0; i < frames; i++) StepFrame();
		}

		/// <summary>Steps frames until the given unscaled seconds have passed.</summary>
		public static void RunFor(float seconds)
		{
			int frames = Mathf.Max(1, Mathf.CeilToInt(seconds / frameStep));
			Step(frames);
		}

		/// <summary>Host side: the program's window gains or loses the focus (OnApplicationFocus to the active behaviours).</summary>
		public static void SetFocus(bool focused)
		{
			BroadcastToAll("OnApplicationFocus", focused);
		}

		/// <summary>Steps frames until the condition holds or the frame budget runs out; answers whether it held.</summary>
		public static bool RunUntil(Func<bool> condition, int maxFrames = 6000)
		{
			for (int i = 0; i < maxFrames; i++)
			{
				if (condition()) return true;
				StepFrame();
			}
			return condition();
		}

		private static void StepFrame()
		{
			Time.BeginFrame(frameStep);
			Input.BeginFrame();
			StartPending();

			while (Time.NextFixedStep())
			{
				ForEachBehaviour("FixedUpdate");
				Physics2D.Simulate(Time.fixedDeltaTime);
				ResumeCoroutines(Coroutine.WaitKind.FixedUpdate);
			}
			Time.EndFixedSteps();

			ForEachBehaviour("Update");
			RunInvokes();
			ResumeCoroutines(Coroutine.WaitKind.Frame);
			ForEachBehaviour("LateUpdate");
			// End-of-frame waits resume right after LateUpdate here, since nothing is rendered; in
			// Unity they resume after the cameras and GUI have rendered.
			ResumeCoroutines(Coroutine.WaitKind.EndOfFrame);

			foreach (Action a in endOfFrameActions.ToArray()) { endOfFrameActions.Remove(a); Guard(a); }
			RunTimedDestroys();
			FlushDestroys();
			SceneManager.ProcessPending();
			FlushDestroys();
		}

		internal static void AtEndOfFrame(Action action) { endOfFrameActions.Add(action); }

		/// <summary>The engine calls Start on every behaviour that has none yet before the frame's first update.</summary>
		private static void StartPending()
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
			{
				if (mb.started || mb.isDestroyed || !mb.enabled || !mb.gameObject.activeInHierarchy) continue;
				mb.started = true;
				Send(mb, "Start", null);
			}
		}

		private static void ForEachBehaviour(string message)
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
			{
				if (mb.isDestroyed || !mb.enabled || !mb.gameObject.activeInHierarchy) continue;
				if (!mb.started)
				{
					mb.started = true;
					Send(mb, "Start", null);
					if (mb.isDestroyed || !mb.enabled || !mb.gameObject.activeInHierarchy) continue;
				}
				Send(mb, message, null);
			}
		}

		// ---- Messages ----------------------------------------------------------------------

		internal static MethodInfo FindMethod(Type type, string name)
		{
			if (methodCache.TryGetValue((type, name), out MethodInfo m)) return m;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
			{
				foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (mi.Name == name && mi.GetParameters().Length <= 1 && !mi.IsAbstract)
					{
						if (m == null || mi.GetParameters().Length < m.GetParameters().Length) m = mi;
					}
				if (m != null) break;
			}
			methodCache[(type, name)] = m;
			return m;
		}

		/// <summary>Calls the named message on the target if it has one; answers whether it did.</summary>
		internal static bool Send(object target, string name, object arg)
		{
			MethodInfo m = FindMethod(target.GetType(), name);
			if (m == null) return false;
			object result = null;
			try
			{
				object[] args = m.GetParameters().Length == 0 ? null : new[] { arg ?? DefaultArg(m.GetParameters()[0]) };
				result = m.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			if (result is IEnumerator routine && target is MonoBehaviour mb && (name == "Start" || name.StartsWith("On", StringComparison.Ordinal)))
				StartCoroutine(mb, routine, name);
			return true;
		}

		private static object DefaultArg(ParameterInfo p)
		{
			if (p.HasDefaultValue) return p.DefaultValue;
			return p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null;
		}

		internal static object Call(MonoBehaviour target, string name, object arg)
		{
			MethodInfo m = FindMethod(target.GetType(), name);
			if (m == null) return null;
			object[] args = m.GetParameters().Length == 0 ? null : new[] { arg ?? DefaultArg(m.GetParameters()[0]) };
			try { return m.Invoke(target, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return null; }
		}

		private static void Guard(Action a)
		{
			try { a(); }
			catch (Exception e) { Debug.LogException(e); }
		}

		// ---- Lifecycle ---------------------------------------------------------------------

		/// <summary>A GameObject became active in the hierarchy: Awake (first time) and OnEnable, parents first.</summary>
		internal static void Activate(GameObject go)
		{
			var list = new List<MonoBehaviour>();
			foreach (Transform t in go.transform.SelfAndDescendants())
			{
				if (!t.gameObject.activeInHierarchy) continue;
				foreach (Component c in t.gameObject.ComponentList.ToArray())
					if (c is MonoBehaviour mb) list.Add(mb);
			}
			foreach (MonoBehaviour mb in list) Awaken(mb);
			foreach (MonoBehaviour mb in list)
				if (!mb.isDestroyed && mb.enabled && mb.gameObject.activeInHierarchy) Send(mb, "OnEnable", null);
		}

		internal static void Activate(Component c)
		{
			if (!(c is MonoBehaviour mb)) return;
			Awaken(mb);
			if (!mb.isDestroyed && mb.enabled && mb.gameObject.activeInHierarchy) Send(mb, "OnEnable", null);
		}

		private static void Awaken(MonoBehaviour mb)
		{
			if (!behaviours.Contains(mb)) behaviours.Add(mb);
			if (mb.awoken || mb.isDestroyed) return;
			mb.awoken = true;
			Send(mb, "Awake", null);
		}

		/// <summary>A GameObject stopped being active in the hierarchy: OnDisable, and its coroutines stop.</summary>
		internal static void Deactivate(GameObject go)
		{
			foreach (Transform t in go.transform.SelfAndDescendants())
				foreach (Component c in t.gameObject.ComponentList.ToArray())
					if (c is MonoBehaviour mb && mb.awoken)
					{
						if (mb.enabled) Send(mb, "OnDisable", null);
						StopCoroutines(mb, x => true);
					}
		}

		internal static void Deactivate(Component c)
		{
			if (c is MonoBehaviour mb && mb.awoken) Send(mb, "OnDisable", null);
		}

		internal static void SendDestroy(MonoBehaviour mb)
		{
			if (mb.awoken) Send(mb, "OnDestroy", null);
			Forget(mb);
		}

		internal static void Forget(Component c)
		{
			if (c is MonoBehaviour mb)
			{
				behaviours.Remove(mb);
				StopCoroutines(mb, x => true);
				CancelInvoke(mb, null);
			}
		}

		internal static void BroadcastToAll(string message, object arg)
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (!mb.isDestroyed && mb.isActiveAndEnabled) Send(mb, message, arg);
		}

		// ---- Destroy -----------------------------------------------------------------------

		internal static void QueueDestroy(Object obj)
		{
			if (!destroyQueue.Contains(obj)) destroyQueue.Add(obj);
		}

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			timedDestroys.Add(new KeyValuePair<float, Object>(Time.time + delay, obj));
		}

		private static void RunTimedDestroys()
		{
			foreach (KeyValuePair<float, Object> p in timedDestroys.ToArray())
				if (Time.time >= p.Key)
				{
					timedDestroys.Remove(p);
					QueueDestroy(p.Value);
				}
		}

		internal static void FlushDestroys()
		{
			while (destroyQueue.Count > 0)
			{
				Object o = destroyQueue[0];
				destroyQueue.RemoveAt(0);
				if (o) Guard(o.DestroyNow);
			}
		}

		// ---- Coroutines --------------------------------------------------------------------

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			var co = new Coroutine(owner, routine, methodName);
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return co;
			}
			coroutines.Add(co);
			Advance(co);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
		{
			foreach (Coroutine co in coroutines.ToArray())
				if (co.Owner == owner && match(co)) Finish(co);
		}

		private static void Finish(Coroutine co)
		{
			co.done = true;
			coroutines.Remove(co);
		}

		private static void ResumeCoroutines(Coroutine.WaitKind phase)
		{
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co.done) continue;
				if (co.Owner.isDestroyed) { Finish(co); continue; }
				if (co.Ready(phase)) Advance(co);
			}
		}

		private static void Advance(Coroutine co)
		{
			while (!co.done)
			{
				IEnumerator top = co.stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e)
				{
					Debug.LogException(e);
					Finish(co);
					return;
				}
				if (co.done) return;
				if (!moved)
				{
					co.stack.Pop();
					if (co.stack.Count == 0) { Finish(co); return; }
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator nested && !(y is CustomYieldInstruction))
				{
					co.stack.Push(nested);
					continue;
				}
				co.Wait(y);
				return;
			}
		}

		// ---- Invoke ------------------------------------------------------------------------

		internal static void Invoke(MonoBehaviour target, string method, float time, float repeat)
		{
			invokes.Add(new InvokeEntry { target = target, method = method, time = Time.time + time, repeat = repeat });
		}

		internal static void CancelInvoke(MonoBehaviour target, string method)
		{
			invokes.RemoveAll(e => e.target == (object)target && (method == null || e.method == method));
		}

		internal static bool IsInvoking(MonoBehaviour target, string method)
		{
			return invokes.Exists(e => e.target == (object)target && (method == null || e.method == method));
		}

		private static void RunInvokes()
		{
			foreach (InvokeEntry e in invokes.ToArray())
			{
				if (!invokes.Contains(e) || Time.time < e.time) continue;
				if (e.target.isDestroyed) { invokes.Remove(e); continue; }
				if (e.repeat > 0f) e.time += e.repeat;
				else invokes.Remove(e);
				if (e.target.isActiveAndEnabled || e.repeat <= 0f) Send(e.target, e.method, null);
			}
		}
	}
}
