// Stands in for the engine's Physics2D: the fixed-step simulation (bodies moved, contact messages sent)
// and the Raycast / Linecast / Overlap queries.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Physics2D
	{
		public const int DefaultRaycastLayers = ~(1 << 2);
		public const int AllLayers = -1;
		public const int IgnoreRaycastLayer = 1 << 2;

		public static Vector2 gravity { get; set; } = new Vector2(0f, -9.81f);
		public static bool queriesHitTriggers { get; set; } = true;
		public static bool queriesStartInColliders { get; set; } = true;
		public static bool autoSimulation { get; set; } = true;

		private static readonly int[] ignoreMatrix = new int[32];
		private static readonly HashSet<(Collider2D, Collider2D)> contacts = new HashSet<(Collider2D, Collider2D)>();

		internal static void ResetState()
		{
			Array.Clear(ignoreMatrix, 0, ignoreMatrix.Length);
			contacts.Clear();
			gravity = new Vector2(0f, -9.81f);
			queriesHitTriggers = true;
		}

		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
		{
			if (ignore) { ignoreMatrix[layer1] |= 1 << layer2; ignoreMatrix[layer2] |= 1 << layer1; }
			else { ignoreMatrix[layer1] &= ~(1 << layer2); ignoreMatrix[layer2] &= ~(1 << layer1); }
		}
		public static bool GetIgnoreLayerCollision(int layer1, int layer2) { return (ignoreMatrix[layer1] & (1 << layer2)) != 0; }
		public static int GetLayerCollisionMask(int layer) { return ~ignoreMatrix[layer]; }
		public static void SetLayerCollisionMask(int layer, int mask) { ignoreMatrix[layer] = ~mask; }
		/// <summary>
		/// Does nothing, so the two colliders keep touching and receiving messages, unlike Unity,
		/// where they stop colliding.
		/// </summary>
		public static void IgnoreCollision(Collider2D a, Collider2D b, bool ignore = true) { }

		internal static List<Collider2D> ActiveColliders()
		{
			var list = new List<Collider2D>();
			foreach (Collider2D c in Object.FindObjectsOfType<Collider2D>())
				if (c.enabled) list.Add(c);
			return list;
		}

		// ---- Simulation --------------------------------------------------------------------

		internal static void Simulate(float dt)
		{
			foreach (Rigidbody2D rb in Object.FindObjectsOfType<Rigidbody2D>()) rb.Step(dt);

			List<Collider2D> cols = ActiveColliders();
			var shapes = new Dictionary<Collider2D, Collider2D.Shape>();
			foreach (Collider2D c in cols) shapes[c] = c.GetShape();
			var now = new HashSet<(Collider2D, Collider2D)>();
			// As in the engine, two colliders without a body (static ones) never touch each other.
			var bodies = new Rigidbody2D[cols.Count];
			var boxes = new Rect[cols.Count];
			for (int i = 0; i < cols.Count; i++) { bodies[i] = cols[i].attachedRigidbody; boxes[i] = BoundsOf(shapes[cols[i]]); }
			for (int i = 0; i < cols.Count; i++)
				for (int j = i + 1; j < cols.Count; j++)
				{
					Rigidbody2D ra = bodies[i], rbb = bodies[j];
					// A kinematic body here meets static colliders and other kinematic bodies, and
					// both sides get OnCollision messages, unlike Unity, which sends collision
					// messages for such pairs only when useFullKinematicContacts is set (triggers
					// still fire).
					if ((object)ra == null && (object)rbb == null) continue;
					if (!boxes[i].Overlaps(boxes[j])) continue;
					Collider2D a = cols[i], b = cols[j];
					if (a.gameObject == b.gameObject || GetIgnoreLayerCollision(a.gameObject.layer, b.gameObject.layer)) continue;
					if (ra != null && ra == rbb) continue;
					if (Overlaps(shapes[a], shapes[b])) now.Add(Order(a, b));
				}

			foreach ((Collider2D a, Collider2D b) in now)
				SendPair(a, b, contacts.Contains((a, b)) ? "Stay" : "Enter");
			foreach ((Collider2D a, Collider2D b) in new List<(Collider2D, Collider2D)>(contacts))
				if (!now.Contains((a, b)) && a && b) SendPair(a, b, "Exit");
			contacts.Clear();
			contacts.UnionWith(now);
		}

		/// <summary>The shape's axis-aligned box, grown by a little so touching shapes still meet.</summary>
		private static Rect BoundsOf(Collider2D.Shape s)
		{
			if (s.points == null) return new Rect(s.center.x - s.radius - 0.01f, s.center.y - s.radius - 0.01f, 2f * s.radius + 0.02f, 2f * s.radius + 0.02f);
			float minX = float.MaxValue, minY = float.MaxValue, maxX = float.MinValue, maxY = float.MinValue;
			foreach (Vector2 p in s.points) { minX = Math.Min(minX, p.x); minY = Math.Min(minY, p.y); maxX = Math.Max(maxX, p.x); maxY = Math.Max(maxY, p.y); }
			return new Rect(minX - 0.01f, minY - 0.01f, maxX - minX + 0.02f, maxY - minY + 0.02f);
		}

		private static (Collider2D, Collider2D) Order(Collider2D a, Collider2D b)
		{
			return a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a);
		}

		private static void SendPair(Collider2D a, Collider2D b, string phase)
		{
			if (a.isTrigger || b.isTrigger)
			{
				SendTo(a, "OnTrigger" + phase + "2D", b);
				SendTo(b, "OnTrigger" + phase + "2D", a);
			}
			else
			{
				SendTo(a, "OnCollision" + phase + "2D", MakeCollision(a, b));
				SendTo(b, "OnCollision" + phase + "2D", MakeCollision(b, a));
			}
		}

		private static Collision2D MakeCollision(Collider2D self, Collider2D other)
		{
			Vector2 p = ClosestPoint(other.GetShape(), self.transform.position);
			Vector2 n = ((Vector2)self.transform.position - p).normalized;
			Vector2 va = self.attachedRigidbody != null ? self.attachedRigidbody.velocity : Vector2.zero;
			Vector2 vb = other.attachedRigidbody != null ? other.attachedRigidbody.velocity : Vector2.zero;
			return new Collision2D
			{
				collider = other,
				otherCollider = self,
				relativeVelocity = vb - va,
				contacts = new[] { new ContactPoint2D { point = p, normal = n, collider = other, otherCollider = self } },
			};
		}

		/// <summary>
		/// Sent to the collider's object and, where the body sits on a parent, to the body's object; disabled
		/// scripts get them too, as the engine sends them.
		/// </summary>
		private static void SendTo(Collider2D self, string message, object arg)
		{
			if (!self) return;
			var targets = new List<GameObject> { self.gameObject };
			Rigidbody2D rb = self.attachedRigidbody;
			if (rb != null && rb.gameObject != self.gameObject) targets.Add(rb.gameObject);
			foreach (GameObject go in targets)
				foreach (Component c in go.ComponentList.ToArray())
					if (c is MonoBehaviour mb && mb.gameObject.activeInHierarchy) EngineLoop.Send(mb, message, arg);
		}

		// ---- Geometry ----------------------------------------------------------------------

		internal static bool Contains(Collider2D.Shape s, Vector2 p)
		{
			if (s.points == null) return (p - s.center).sqrMagnitude <= s.radius * s.radius;
			if (s.points.Length < 3) return DistanceToEdges(s.points, p, false) < 1E-04f;
			bool inside = false;
			for (int i = 0, j = s.points.Length - 1; i < s.points.Length; j = i++)
			{
				Vector2 a = s.points[i], b = s.points[j];
				if ((a.y > p.y) != (b.y > p.y) && p.x < (b.x - a.x) * (p.y - a.y) / (b.y - a.y) + a.x)
					inside = !inside;
			}
			return inside;
		}

		private static float DistanceToEdges(Vector2[] pts, Vector2 p, bool closed)
		{
			float best = float.MaxValue;
			int n = closed ? pts.Length : pts.Length - 1;
			for (int i = 0; i < n; i++)
				best = Math.Min(best, (ClosestOnSegment(pts[i], pts[(i + 1) % pts.Length], p) - p).magnitude);
			return best;
		}

		private static Vector2 ClosestOnSegment(Vector2 a, Vector2 b, Vector2 p)
		{
			Vector2 ab = b - a;
			float l = ab.sqrMagnitude;
			float t = l == 0f ? 0f : Mathf.Clamp01(Vector2.Dot(p - a, ab) / l);
			return a + ab * t;
		}

		internal static Vector2 ClosestPoint(Collider2D.Shape s, Vector2 p)
		{
			if (Contains(s, p)) return p;
			if (s.points == null) return s.center + (p - s.center).normalized * s.radius;
			Vector2 best = s.points[0];
			float bd = float.MaxValue;
			for (int i = 0; i < s.points.Length; i++)
			{
				Vector2 c = ClosestOnSegment(s.points[i], s.points[(i + 1) % s.points.Length], p);
				float d = (c - p).sqrMagnitude;
				if (d < bd) { bd = d; best = c; }
			}
			return best;
		}

		internal static bool Overlaps(Collider2D.Shape a, Collider2D.Shape b)
		{
			if (a.points == null && b.points == null)
				return (a.center - b.center).sqrMagnitude <= (a.radius + b.radius) * (a.radius + b.radius);
			if (a.points == null) return CirclePolygon(a, b);
			if (b.points == null) return CirclePolygon(b, a);
			foreach (Vector2 p in a.points) if (Contains(b, p)) return true;
			foreach (Vector2 p in b.points) if (Contains(a, p)) return true;
			for (int i = 0; i < a.points.Length; i++)
				for (int j = 0; j < b.points.Length; j++)
					if (SegmentHit(a.points[i], a.points[(i + 1) % a.points.Length], b.points[j], b.points[(j + 1) % b.points.Length], out _)) return true;
			return false;
		}

		private static bool CirclePolygon(Collider2D.Shape circle, Collider2D.Shape poly)
		{
			if (Contains(poly, circle.center)) return true;
			return DistanceToEdges(poly.points, circle.center, poly.points.Length > 2) <= circle.radius;
		}

		/// <summary>Where segment p1-p2 crosses q1-q2, as the fraction along p1-p2.</summary>
		private static bool SegmentHit(Vector2 p1, Vector2 p2, Vector2 q1, Vector2 q2, out float t)
		{
			t = 0f;
			Vector2 r = p2 - p1, s = q2 - q1;
			float den = r.x * s.y - r.y * s.x;
			if (Math.Abs(den) < 1E-09f) return false;
			Vector2 qp = q1 - p1;
			t = (qp.x * s.y - qp.y * s.x) / den;
			float u = (qp.x * r.y - qp.y * r.x) / den;
			return t >= 0f && t <= 1f && u >= 0f && u <= 1f;
		}

		/// <summary>The fraction along start-end where the segment first meets the shape, or -1.</summary>
		private static float SegmentEntry(Collider2D.Shape s, Vector2 start, Vector2 end, out Vector2 normal)
		{
			normal = (start - end).normalized;
			if (Contains(s, start)) return queriesStartInColliders ? 0f : -1f;
			Vector2 d = end - start;
			if (s.points == null)
			{
				Vector2 f = start - s.center;
				float a = Vector2.Dot(d, d), b = 2f * Vector2.Dot(f, d), c = Vector2.Dot(f, f) - s.radius * s.radius;
				float disc = b * b - 4f * a * c;
				if (a == 0f || disc < 0f) return -1f;
				float t = (-b - Mathf.Sqrt(disc)) / (2f * a);
				if (t < 0f || t > 1f) return -1f;
				normal = (start + d * t - s.center).normalized;
				return t;
			}
			float best = -1f;
			int n = s.points.Length;
			for (int i = 0; i < (n > 2 ? n : n - 1); i++)
			{
				Vector2 q1 = s.points[i], q2 = s.points[(i + 1) % n];
				if (SegmentHit(start, end, q1, q2, out float t) && (best < 0f || t < best))
				{
					best = t;
					Vector2 e = q2 - q1;
					normal = new Vector2(-e.y, e.x).normalized;
					if (Vector2.Dot(normal, d) > 0f) normal = -normal;
				}
			}
			return best;
		}

		private static bool Accept(Collider2D c, int layerMask)
		{
			return (layerMask & (1 << c.gameObject.layer)) != 0 && (queriesHitTriggers || !c.isTrigger);
		}

		private static List<RaycastHit2D> CastAll(Vector2 start, Vector2 end, int layerMask)
		{
			var hits = new List<RaycastHit2D>();
			float length = (end - start).magnitude;
			foreach (Collider2D c in ActiveColliders())
			{
				if (!Accept(c, layerMask)) continue;
				float t = SegmentEntry(c.GetShape(), start, end, out Vector2 normal);
				if (t < 0f) continue;
				hits.Add(new RaycastHit2D { collider = c, point = start + (end - start) * t, normal = normal, fraction = t, distance = length * t, centroid = start + (end - start) * t });
			}
			hits.Sort((a, b) => a.fraction.CompareTo(b.fraction));
			return hits;
		}

		private static Vector2 RayEnd(Vector2 origin, Vector2 direction, float distance)
		{
			// Distances are capped at 100000 units, so an infinite ray in this stub misses
			// colliders beyond that, unlike Unity's ray.
			if (float.IsInfinity(distance) || distance > 100000f) distance = 100000f;
			return origin + direction.normalized * distance;
		}

		// ---- Queries -----------------------------------------------------------------------

		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			List<RaycastHit2D> hits = CastAll(origin, RayEnd(origin, direction, distance), layerMask);
			return hits.Count > 0 ? hits[0] : new RaycastHit2D();
		}
		public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			return CastAll(origin, RayEnd(origin, direction, distance), layerMask).ToArray();
		}
		public static int RaycastNonAlloc(Vector2 origin, Vector2 direction, RaycastHit2D[] results, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			return Fill(CastAll(origin, RayEnd(origin, direction, distance), layerMask), results);
		}
		public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask = DefaultRaycastLayers)
		{
			List<RaycastHit2D> hits = CastAll(start, end, layerMask);
			return hits.Count > 0 ? hits[0] : new RaycastHit2D();
		}
		public static RaycastHit2D[] LinecastAll(Vector2 start, Vector2 end, int layerMask = DefaultRaycastLayers)
		{
			return CastAll(start, end, layerMask).ToArray();
		}
		public static int LinecastNonAlloc(Vector2 start, Vector2 end, RaycastHit2D[] results, int layerMask = DefaultRaycastLayers)
		{
			return Fill(CastAll(start, end, layerMask), results);
		}

		private static int Fill<T>(List<T> found, T[] results)
		{
			int n = Math.Min(found.Count, results.Length);
			for (int i = 0; i < n; i++) results[i] = found[i];
			return n;
		}

		private static List<Collider2D> Overlapping(Collider2D.Shape query, int layerMask)
		{
			var list = new List<Collider2D>();
			foreach (Collider2D c in ActiveColliders())
				if (Accept(c, layerMask) && Overlaps(query, c.GetShape())) list.Add(c);
			return list;
		}

		private static Collider2D.Shape Circle(Vector2 center, float radius) { return new Collider2D.Shape { center = center, radius = radius }; }

		private static Collider2D.Shape Box(Vector2 point, Vector2 size, float angle)
		{
			Quaternion q = Quaternion.Euler(0f, 0f, angle);
			Vector2 h = size / 2f;
			return new Collider2D.Shape { points = new Vector2[]
			{
				point + (Vector2)(q * new Vector2(-h.x, -h.y)), point + (Vector2)(q * new Vector2(h.x, -h.y)),
				point + (Vector2)(q * new Vector2(h.x, h.y)), point + (Vector2)(q * new Vector2(-h.x, h.y)),
			} };
		}

		public static Collider2D OverlapPoint(Vector2 point, int layerMask = DefaultRaycastLayers)
		{
			List<Collider2D> l = Overlapping(Circle(point, 0f), layerMask);
			return l.Count > 0 ? l[0] : null;
		}
		public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask = DefaultRaycastLayers) { return Overlapping(Circle(point, 0f), layerMask).ToArray(); }
		public static int OverlapPointNonAlloc(Vector2 point, Collider2D[] results, int layerMask = DefaultRaycastLayers) { return Fill(Overlapping(Circle(point, 0f), layerMask), results); }

		public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask = DefaultRaycastLayers)
		{
			List<Collider2D> l = Overlapping(Circle(point, radius), layerMask);
			return l.Count > 0 ? l[0] : null;
		}
		public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultRaycastLayers) { return Overlapping(Circle(point, radius), layerMask).ToArray(); }
		public static int OverlapCircleNonAlloc(Vector2 point, float radius, Collider2D[] results, int layerMask = DefaultRaycastLayers) { return Fill(Overlapping(Circle(point, radius), layerMask), results); }

		public static Collider2D OverlapBox(Vector2 point, Vector2 size, float angle, int layerMask = DefaultRaycastLayers)
		{
			List<Collider2D> l = Overlapping(Box(point, size, angle), layerMask);
			return l.Count > 0 ? l[0] : null;
		}
		public static Collider2D[] OverlapBoxAll(Vector2 point, Vector2 size, float angle, int layerMask = DefaultRaycastLayers) { return Overlapping(Box(point, size, angle), layerMask).ToArray(); }
		public static int OverlapBoxNonAlloc(Vector2 point, Vector2 size, float angle, Collider2D[] results, int layerMask = DefaultRaycastLayers) { return Fill(Overlapping(Box(point, size, angle), layerMask), results); }

		public static Collider2D OverlapArea(Vector2 pointA, Vector2 pointB, int layerMask = DefaultRaycastLayers)
		{
			return OverlapBox((pointA + pointB) / 2f, new Vector2(Mathf.Abs(pointA.x - pointB.x), Mathf.Abs(pointA.y - pointB.y)), 0f, layerMask);
		}

		public static RaycastHit2D CircleCast(Vector2 origin, float radius, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			Vector2 end = RayEnd(origin, direction, distance);
			const int steps = 32;
			// The sweep is sampled at 33 points rather than cast continuously as in Unity. A
			// distance of 10, for example, puts the samples 0.3125 apart, so a thin collider
			// between two samples is missed and fraction only comes in steps of 1/32.
			for (int i = 0; i <= steps; i++)
			{
				Vector2 p = Vector2.Lerp(origin, end, i / (float)steps);
				Collider2D c = OverlapCircle(p, radius, layerMask);
				if (c != null)
					return new RaycastHit2D { collider = c, point = ClosestPoint(c.GetShape(), p), centroid = p, fraction = i / (float)steps, distance = (p - origin).magnitude, normal = (p - ClosestPoint(c.GetShape(), p)).normalized };
			}
			return new RaycastHit2D();
		}

		public static bool IsTouching(Collider2D a, Collider2D b) { return a.IsTouching(b); }
		public static bool IsTouchingLayers(Collider2D c, int layerMask = AllLayers) { return c.IsTouchingLayers(layerMask); }
		public static void SyncTransforms() { }
	}
}
