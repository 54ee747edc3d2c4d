// Stands in for the engine's coroutine types: Coroutine, YieldInstruction, WaitForSeconds(Realtime),
// WaitForFixedUpdate, WaitForEndOfFrame, WaitUntil, WaitWhile, CustomYieldInstruction and AsyncOperation.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal enum WaitKind { Frame, FixedUpdate, EndOfFrame }

		internal readonly MonoBehaviour Owner;
		internal readonly IEnumerator Routine;
		internal readonly string MethodName;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal bool done;

		private WaitKind kind;
		private Func<bool> until;
		private int startFrame;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			Owner = owner;
			Routine = routine;
			MethodName = methodName;
			stack.Push(routine);
		}

		internal void Wait(object y)
		{
			startFrame = Time.frameCount;
			until = null;
			kind = WaitKind.Frame;
			switch (y)
			{
				case WaitForSeconds w:
					float end = Time.time + w.seconds;
					until = () => Time.time >= end;
					break;
				case WaitForSecondsRealtime r:
					float rend = Time.unscaledTime + r.waitTime;
					until = () => Time.unscaledTime >= rend;
					break;
				case WaitForFixedUpdate _:
					kind = WaitKind.FixedUpdate;
					break;
				case WaitForEndOfFrame _:
					kind = WaitKind.EndOfFrame;
					break;
				case CustomYieldInstruction c:
					until = () => !c.keepWaiting;
					break;
				case Coroutine other:
					until = () => other.done;
					break;
				case AsyncOperation op:
					until = () => op.isDone;
					break;
			}
		}

		internal bool Ready(WaitKind phase)
		{
			if (phase != kind) return false;
			if (kind == WaitKind.Frame && Time.frameCount == startFrame) return false;
			if (kind == WaitKind.EndOfFrame) return true;
			return until == null || until();
		}
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public virtual void Reset() { }
	}

	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		private float endTime = -1f;
		public float waitTime { get; set; }
		public WaitForSecondsRealtime(float time) { waitTime = time; }
		public override bool keepWaiting
		{
			get
			{
				if (endTime < 0f) endTime = Time.unscaledTime + waitTime;
				if (Time.unscaledTime < endTime) return true;
				endTime = -1f;
				return false;
			}
		}
	}

	public sealed class WaitUntil : CustomYieldInstruction
	{
		private readonly Func<bool> predicate;
		public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
		public override bool keepWaiting { get { return !predicate(); } }
	}

	public sealed class WaitWhile : CustomYieldInstruction
	{
		private readonly Func<bool> predicate;
		public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
		public override bool keepWaiting { get { return predicate(); } }
	}

	public class AsyncOperation : YieldInstruction
	{
		internal bool done;
		public bool isDone { get { return done; } }
		/// <summary>
		/// This is only ever 0 or 1 here; Unity reports values in between, such as up to 0.9 on a
		/// scene load held back by allowSceneActivation.
		/// </summary>
		public float progress { get { return done ? 1f : 0f; } }
		public bool allowSceneActivation { get; set; } = true;
		public int priority { get; set; }
		/// <summary>
		/// A handler added after Complete never runs here, while Unity calls it at once. Because an
		/// AssetBundleCreateRequest completes in its constructor, its completed event never fires.
		/// </summary>
		public event Action<AsyncOperation> completed;

		internal void Complete()
		{
			done = true;
			completed?.Invoke(this);
		}
	}
}
