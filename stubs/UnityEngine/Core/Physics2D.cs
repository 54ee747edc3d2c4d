// Stands in for the engine's 2D physics, simply: circle, box and polygon colliders on active objects,
// Rigidbody2D velocity moved each fixed step, OnTrigger*2D / OnCollision*2D sent between overlapping
// colliders, and Raycast / Linecast / Overlap queries honouring layer masks. No contact solving.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum RigidbodyType2D { Dynamic = 0, Kinematic = 1, Static = 2 }
	public enum ForceMode2D { Force = 0, Impulse = 1 }
	public enum RigidbodyConstraints2D { None = 0, FreezePositionX = 1, FreezePositionY = 2, FreezePosition = 3, FreezeRotation = 4, FreezeAll = 7 }
	public enum RigidbodyInterpolation2D { None, Interpolate, Extrapolate }
	public enum CollisionDetectionMode2D { Discrete, Continuous }

	public class Rigidbody2D : Component
	{
		public Vector2 velocity { get; set; }
		public float angularVelocity { get; set; }
		public float drag { get; set; }
		public float angularDrag { get; set; } = 0.05f;
		public float mass { get; set; } = 1f;
		public float gravityScale { get; set; } = 1f;
		public RigidbodyType2D bodyType { get; set; }
		public bool isKinematic { get { return bodyType == RigidbodyType2D.Kinematic; } set { bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; } }
		public bool simulated { get; set; } = true;
		public bool freezeRotation { get; set; }
		public bool useFullKinematicContacts { get; set; }
		public RigidbodyConstraints2D constraints { get; set; }
		public RigidbodyInterpolation2D interpolation { get; set; }
		public CollisionDetectionMode2D collisionDetectionMode { get; set; }
		public Vector2 position { get { return transform.position; } set { transform.position = new Vector3(value.x, value.y, transform.position.z); } }
		public float rotation { get { return transform.eulerAngles.z; } set { transform.eulerAngles = new Vector3(0f, 0f, value); } }

		private Vector2? movePosition;
		private Vector2 force;

		/// <summary>Moves the body to the position at the next fixed step.</summary>
		public void MovePosition(Vector2 p) { movePosition = p; }
		/// <summary>
		/// The rotation is set at once, unlike Unity, which applies MoveRotation at the next
		/// physics step.
		/// </summary>
		public void MoveRotation(float angle) { rotation = angle; }
		public void AddForce(Vector2 f) { AddForce(f, ForceMode2D.Force); }
		public void AddForce(Vector2 f, ForceMode2D mode)
		{
			if (mode == ForceMode2D.Impulse) velocity += f / Mathf.Max(mass, 0.0001f);
			else force += f;
		}
		/// <summary>
		/// Torque is dropped, and Step never applies angularVelocity, so bodies in this stub never
		/// turn by themselves, unlike Unity.
		/// </summary>
		public void AddTorque(float torque) { }
		public void Sleep() { }
		public void WakeUp() { }
		/// <summary>
		/// Bodies never sleep in this stub, so IsAwake is always true and IsSleeping always false,
		/// while Unity lets resting bodies sleep.
		/// </summary>
		public bool IsAwake() { return true; }
		public bool IsSleeping() { return false; }

		internal void Step(float dt)
		{
			if (!simulated || bodyType == RigidbodyType2D.Static) return;
			if (movePosition.HasValue)
			{
				position = movePosition.Value;
				movePosition = null;
				return;
			}
			if (bodyType == RigidbodyType2D.Dynamic)
			{
				velocity += (Physics2D.gravity * gravityScale + force / Mathf.Max(mass, 0.0001f)) * dt;
				force = Vector2.zero;
				if (drag > 0f) velocity *= 1f / (1f + drag * dt);
			}
			Vector2 v = velocity;
			if ((constraints & RigidbodyConstraints2D.FreezePositionX) != 0) v.x = 0f;
			if ((constraints & RigidbodyConstraints2D.FreezePositionY) != 0) v.y = 0f;
			if (v != Vector2.zero) position += v * dt;
		}
	}

	public abstract class Collider2D : Behaviour
	{
		public bool isTrigger { get; set; }
		public Vector2 offset { get; set; }
		public bool usedByEffector { get; set; }
		public float density { get; set; } = 1f;
		public Rigidbody2D attachedRigidbody { get { return GetComponentInParent<Rigidbody2D>(); } }
		public Bounds bounds
		{
			get
			{
				Shape s = GetShape();
				if (s.points == null) return new Bounds(s.center, new Vector3(s.radius * 2f, s.radius * 2f, 0f));
				var b = new Bounds(s.points[0], Vector3.zero);
				foreach (Vector2 p in s.points) b.Encapsulate(p);
				return b;
			}
		}

		internal struct Shape
		{
			public Vector2 center;
			public float radius;
			public Vector2[] points;
		}

		internal abstract Shape GetShape();

		internal Vector2 Scale2 { get { Vector3 s = transform.lossyScale; return new Vector2(Mathf.Abs(s.x), Mathf.Abs(s.y)); } }

		public bool OverlapPoint(Vector2 point) { return Physics2D.Contains(GetShape(), point); }
		/// <summary>
		/// The shapes are tested as they are now, unlike Unity, which answers from the contacts of
		/// the last physics step.
		/// </summary>
		public bool IsTouching(Collider2D other) { return other != null && Physics2D.Overlaps(GetShape(), other.GetShape()); }
		public bool IsTouchingLayers(int layerMask = -1)
		{
			foreach (Collider2D c in Physics2D.ActiveColliders())
				if (c != this && (layerMask & (1 << c.gameObject.layer)) != 0 && IsTouching(c)) return true;
			return false;
		}
		public int OverlapCollider(ContactFilter2D filter, Collider2D[] results)
		{
			int n = 0;
			foreach (Collider2D c in Physics2D.ActiveColliders())
				if (c != this && n < results.Length && filter.Accepts(c) && IsTouching(c)) results[n++] = c;
			return n;
		}
		public Vector2 ClosestPoint(Vector2 position) { return Physics2D.ClosestPoint(GetShape(), position); }
	}

	public class CircleCollider2D : Collider2D
	{
		public float radius { get; set; } = 0.5f;

		internal override Shape GetShape()
		{
			Vector2 s = Scale2;
			return new Shape { center = transform.TransformPoint(offset), radius = radius * Mathf.Max(s.x, s.y) };
		}
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size { get; set; } = Vector2.one;
		public float edgeRadius { get; set; }
		public bool autoTiling { get; set; }

		/// <summary>
		/// edgeRadius is ignored here, unlike Unity, which rounds the box's corners and grows the
		/// box by that radius.
		/// </summary>
		internal override Shape GetShape()
		{
			Vector2 h = size / 2f;
			return new Shape { points = new Vector2[]
			{
				transform.TransformPoint(offset + new Vector2(-h.x, -h.y)),
				transform.TransformPoint(offset + new Vector2(h.x, -h.y)),
				transform.TransformPoint(offset + new Vector2(h.x, h.y)),
				transform.TransformPoint(offset + new Vector2(-h.x, h.y)),
			} };
		}
	}

	public class PolygonCollider2D : Collider2D
	{
		private readonly List<Vector2[]> paths = new List<Vector2[]> { new[] { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) } };

		public Vector2[] points { get { return paths[0]; } set { paths[0] = value; } }
		public int pathCount { get { return paths.Count; } set { while (paths.Count < value) paths.Add(new Vector2[0]); while (paths.Count > value && paths.Count > 1) paths.RemoveAt(paths.Count - 1); } }
		public Vector2[] GetPath(int index) { return paths[index]; }
		public void SetPath(int index, Vector2[] p) { while (paths.Count <= index) paths.Add(new Vector2[0]); paths[index] = p; }

		/// <summary>
		/// Only the first path is used, while Unity's collider covers every path.
		/// </summary>
		internal override Shape GetShape()
		{
			var world = new Vector2[points.Length];
			for (int i = 0; i < world.Length; i++) world[i] = transform.TransformPoint(offset + points[i]);
			return new Shape { points = world };
		}
	}

	public class EdgeCollider2D : Collider2D
	{
		public Vector2[] points { get; set; } = { new Vector2(-0.5f, 0f), new Vector2(0.5f, 0f) };

		/// <summary>
		/// With three or more points the edge is treated as a closed polygon with an inside, while
		/// Unity's edge collider is an open chain with no inside.
		/// </summary>
		internal override Shape GetShape()
		{
			var world = new Vector2[points.Length];
			for (int i = 0; i < world.Length; i++) world[i] = transform.TransformPoint(offset + points[i]);
			return new Shape { points = world };
		}
	}

	public struct ContactPoint2D
	{
		public Vector2 point { get; internal set; }
		public Vector2 normal { get; internal set; }
		public Collider2D collider { get; internal set; }
		public Collider2D otherCollider { get; internal set; }
	}

	public class Collision2D
	{
		public Collider2D collider { get; internal set; }
		public Collider2D otherCollider { get; internal set; }
		public Rigidbody2D rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
		public Rigidbody2D otherRigidbody { get { return otherCollider != null ? otherCollider.attachedRigidbody : null; } }
		public GameObject gameObject { get { return collider != null ? collider.gameObject : null; } }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
		public Vector2 relativeVelocity { get; internal set; }
		public ContactPoint2D[] contacts { get; internal set; } = new ContactPoint2D[0];
		public bool enabled { get { return true; } }
		public int GetContacts(ContactPoint2D[] results) { int n = Math.Min(results.Length, contacts.Length); Array.Copy(contacts, results, n); return n; }
	}

	public struct RaycastHit2D
	{
		public Vector2 point { get; set; }
		public Vector2 normal { get; set; }
		public Vector2 centroid { get; set; }
		public float distance { get; set; }
		public float fraction { get; set; }
		public Collider2D collider { get; set; }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
		public Rigidbody2D rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }

		public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
	}

	public struct ContactFilter2D
	{
		public bool useTriggers;
		public bool useLayerMask;
		public LayerMask layerMask;

		public void SetLayerMask(LayerMask mask) { layerMask = mask; useLayerMask = true; }
		public ContactFilter2D NoFilter() { useTriggers = true; useLayerMask = false; return this; }

		internal bool Accepts(Collider2D c)
		{
			if (!useTriggers && c.isTrigger) return false;
			return !useLayerMask || (layerMask.value & (1 << c.gameObject.layer)) != 0;
		}
	}
}
