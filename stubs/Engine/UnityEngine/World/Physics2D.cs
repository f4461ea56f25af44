// Stand-in for UnityEngine 2D physics (Unity engine): colliders, rigidbodies, queries and contact messages. Plain geometry, no solver; rotation is ignored.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public abstract class Collider2D : Behaviour
	{
		internal int generation;   // counts disables: a collider switched off and on again starts its contacts anew

		public new bool enabled
		{
			get { return base.enabled; }
			set { if (base.enabled && !value) generation++; base.enabled = value; }
		}
		public bool isTrigger { get; set; }
		public Vector2 offset { get; set; }

		// The Rigidbody2D on this object or the nearest parent.
		public Rigidbody2D attachedRigidbody
		{
			get
			{
				for (var t = transform; t != null; t = t.parent)
				{
					var rb = t.GetComponent<Rigidbody2D>();
					if (rb != null) return rb;
				}
				return null;
			}
		}

		// World-space shape: centre and half extents (a circle has half = (r, r)).
		internal void Shape(out Vector2 center, out Vector2 half, out bool circle)
		{
			var t = transform;
			Vector3 p = t.position, s = t.lossyScale;
			center = new Vector2(p.x + offset.x * s.x, p.y + offset.y * s.y);
			LocalShape(Mathf.Abs(s.x), Mathf.Abs(s.y), out half, out circle);
		}
		internal abstract void LocalShape(float sx, float sy, out Vector2 half, out bool circle);

		// Takes part in physics: enabled, on an active object, its body (if any) simulated.
		internal bool inPhysics
		{
			get
			{
				if (this == null || !enabled || !gameObject.activeInHierarchy) return false;
				var rb = attachedRigidbody;
				return rb == null || rb.simulated;
			}
		}
	}

	public class CircleCollider2D : Collider2D
	{
		public float radius { get; set; } = 0.5f;
		internal override void LocalShape(float sx, float sy, out Vector2 half, out bool circle)
		{
			float r = radius * Mathf.Max(sx, sy);
			half = new Vector2(r, r); circle = true;
		}
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size { get; set; } = Vector2.one;
		internal override void LocalShape(float sx, float sy, out Vector2 half, out bool circle)
		{
			half = new Vector2(size.x * sx * 0.5f, size.y * sy * 0.5f); circle = false;
		}
	}

	public class Rigidbody2D : Component
	{
		internal Vector2 force;
		internal bool hasTarget;
		internal Vector2 target;

		public Vector2 velocity { get; set; }
		public float mass { get; set; } = 1f;
		public float drag { get; set; }
		public RigidbodyType2D bodyType { get; set; } = RigidbodyType2D.Dynamic;
		public bool simulated { get; set; } = true;

		public Vector2 position
		{
			get { return transform.position; }
			set { var z = transform.position.z; transform.position = new Vector3(value.x, value.y, z); }
		}

		// Reached at the next physics step (a dynamic body stops at what it runs into).
		public void MovePosition(Vector2 position) { target = position; hasTarget = true; }

		public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
		{
			if (bodyType != RigidbodyType2D.Dynamic) return;
			if (mode == ForceMode2D.Impulse) velocity += force / mass;
			else this.force += force;
		}
	}

	public struct RaycastHit2D
	{
		public Collider2D collider { get; set; }
		public Vector2 point { get; set; }
		public Vector2 normal { get; set; }
		public Vector2 centroid { get; set; }
		public float distance { get; set; }
		public float fraction { get; set; }
		public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
	}

	public struct ContactPoint2D
	{
		public Vector2 point { get; internal set; }
		public Vector2 normal { get; internal set; }
		public Collider2D collider { get; internal set; }
		public Collider2D otherCollider { get; internal set; }
	}

	// What one object is told about a contact: collider/rigidbody/gameObject are the OTHER side's.
	public class Collision2D
	{
		public Collider2D collider { get; internal set; }
		public Collider2D otherCollider { get; internal set; }
		public Rigidbody2D rigidbody { get; internal set; }
		public Rigidbody2D otherRigidbody { get; internal set; }
		public ContactPoint2D[] contacts { get; internal set; }
		public Vector2 relativeVelocity { get; internal set; }
	}

	public static class Physics2D
	{
		public const int IgnoreRaycastLayer = 1 << 2;
		public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

		const float skin = 0.001f;          // gap left when a body is stopped by a collider
		const float contactOffset = 0.01f;  // bodies this close count as touching

		// ---- queries ----

		public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultRaycastLayers)
		{
			return OverlapAll(point, new Vector2(radius, radius), true, layerMask);
		}

		public static RaycastHit2D CircleCast(Vector2 origin, float radius, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			var all = CircleCastAll(origin, radius, direction, distance, layerMask); return all.Length > 0 ? all[0] : default(RaycastHit2D);
		}
		public static RaycastHit2D[] CircleCastAll(Vector2 origin, float radius, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			return CastAll(origin, radius, direction, distance, layerMask);
		}

		static bool InMask(Collider2D c, int mask) { return (mask & (1 << c.gameObject.layer)) != 0; }

		static Collider2D[] OverlapAll(Vector2 p, Vector2 half, bool circle, int mask)
		{
			var res = new List<Collider2D>();
			foreach (var c in Colliders())
				if (InMask(c, mask) && Overlaps(Place(c), p, half, circle, 0f)) res.Add(c);
			return res.ToArray();
		}

		// Hits sorted by distance; a collider the shape starts in is hit at distance 0 with the normal against the direction.
		static RaycastHit2D[] CastAll(Vector2 origin, float radius, Vector2 direction, float distance, int mask)
		{
			var res = new List<RaycastHit2D>();
			if (direction.sqrMagnitude <= 0f) return res.ToArray();
			Vector2 dir = direction.normalized, half = new Vector2(radius, radius);
			foreach (var c in Colliders())
			{
				if (!InMask(c, mask)) continue;
				var pc = Place(c);
				float t; Vector2 n;
				if (Overlaps(pc, origin, half, true, 0f)) { t = 0f; n = -dir; }
				else if (!Sweep(origin, dir, distance, half, true, pc, out t, out n)) continue;
				Vector2 centroid = origin + dir * t;
				res.Add(new RaycastHit2D { collider = c, centroid = centroid, point = centroid - n * radius, normal = n, distance = Mathf.Max(0f, t - skin),
					fraction = float.IsInfinity(distance) ? 0f : (distance > 0f ? t / distance : 0f) });
			}
			res.Sort((a, b) => a.distance.CompareTo(b.distance));
			return res.ToArray();
		}

		// ---- geometry ----

		// Every collider taking part in physics on the loaded scenes (and, if asked, every simulated body).
		static List<Collider2D> Colliders(List<Rigidbody2D> bodies = null)
		{
			var res = new List<Collider2D>();
			foreach (var go in StandIn.AllGameObjects())
			{
				if (go == null || !go.activeInHierarchy) continue;
				foreach (var c in go.GetComponents<Collider2D>()) if (c.inPhysics) res.Add(c);
				if (bodies != null) foreach (var rb in go.GetComponents<Rigidbody2D>()) if (rb.simulated) bodies.Add(rb);
			}
			return res;
		}

		// A collider with its body and world shape, taken once per step or query.
		sealed class Placed { internal Collider2D c; internal Rigidbody2D rb; internal Vector2 center, half; internal bool circle; }

		static Placed Place(Collider2D c)
		{
			var p = new Placed { c = c, rb = c.attachedRigidbody };
			c.Shape(out p.center, out p.half, out p.circle);
			return p;
		}

		// Does the placed collider overlap the shape (centre, half extents, circle or box), allowing a gap of tol?
		static bool Overlaps(Placed c, Vector2 p, Vector2 half, bool circle, float tol)
		{
			return Overlaps(c.center, c.half, c.circle, p, half, circle, tol);
		}

		static bool Overlaps(Vector2 ac, Vector2 ah, bool aCircle, Vector2 bc, Vector2 bh, bool bCircle, float tol)
		{
			Vector2 d = bc - ac;
			if (aCircle && bCircle) { float r = ah.x + bh.x + tol; return d.sqrMagnitude < r * r || (r == 0f && d.sqrMagnitude == 0f); }
			if (!aCircle && !bCircle) return Mathf.Abs(d.x) <= ah.x + bh.x + tol && Mathf.Abs(d.y) <= ah.y + bh.y + tol;
			// circle against box: distance from the circle's centre to the box
			Vector2 cc = aCircle ? ac : bc, bxc = aCircle ? bc : ac, bxh = aCircle ? bh : ah;
			float r2 = (aCircle ? ah.x : bh.x) + tol;
			Vector2 q = new Vector2(Mathf.Clamp(cc.x, bxc.x - bxh.x, bxc.x + bxh.x), Mathf.Clamp(cc.y, bxc.y - bxh.y, bxc.y + bxh.y));
			return (cc - q).sqrMagnitude <= r2 * r2;
		}

		// Sweeps a shape (half extents, circle or box) from o along unit dir up to maxDist against collider c.
		// Returns the travel to first contact and c's surface normal there.
		static bool Sweep(Vector2 o, Vector2 dir, float maxDist, Vector2 half, bool circle, Placed c, out float t, out Vector2 n)
		{
			Vector2 cc = c.center, ch = c.half; bool cCircle = c.circle;
			t = 0f; n = Vector2.zero;
			if (circle && cCircle)
			{
				float R = ch.x + half.x;
				Vector2 m = o - cc;
				float b = Vector2.Dot(m, dir), cq = m.sqrMagnitude - R * R;
				float disc = b * b - cq;
				if (disc < 0f) return false;
				t = -b - Mathf.Sqrt(disc);
				if (t < 0f || t > maxDist) return false;
				n = (o + dir * t - cc).normalized;
				return true;
			}
			// Otherwise the Minkowski sum is taken as a box (corners of a rounded box count as square).
			Vector2 H = ch + half;
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			for (int i = 0; i < 2; i++)
			{
				float oi = i == 0 ? o.x : o.y, di = i == 0 ? dir.x : dir.y, ci = i == 0 ? cc.x : cc.y, hi = i == 0 ? H.x : H.y;
				if (Mathf.Abs(di) < 1e-8f) { if (Mathf.Abs(oi - ci) > hi) return false; continue; }
				float t1 = (ci - hi - oi) / di, t2 = (ci + hi - oi) / di;
				if (t1 > t2) { var s = t1; t1 = t2; t2 = s; }
				if (t1 > tmin) { tmin = t1; n = i == 0 ? new Vector2(-Mathf.Sign(di), 0f) : new Vector2(0f, -Mathf.Sign(di)); }
				if (t2 < tmax) tmax = t2;
			}
			if (tmin > tmax || tmin < 0f || tmin > maxDist) return false;
			t = tmin;
			return true;
		}

		// Direction from b towards a (how a is pushed out of b), and a point on a facing b.
		static void ContactOf(Placed a, Placed b, out Vector2 normal, out Vector2 point)
		{
			Vector2 ac = a.center, ah = a.half, bc = b.center, bh = b.half; bool aCircle = a.circle;
			Vector2 d = ac - bc;
			if (aCircle && b.circle) normal = d.sqrMagnitude > 0f ? d.normalized : Vector2.up;
			else
			{
				Vector2 H = ah + bh;
				float px = H.x - Mathf.Abs(d.x), py = H.y - Mathf.Abs(d.y);
				normal = px < py ? new Vector2(d.x < 0f ? -1f : 1f, 0f) : new Vector2(0f, d.y < 0f ? -1f : 1f);
			}
			point = aCircle ? ac - normal * ah.x
				: new Vector2(Mathf.Clamp(bc.x, ac.x - ah.x, ac.x + ah.x), Mathf.Clamp(bc.y, ac.y - ah.y, ac.y + ah.y));
		}

		// ---- the step ----

		sealed class RefEq : IEqualityComparer<(Collider2D, Collider2D)>
		{
			public bool Equals((Collider2D, Collider2D) x, (Collider2D, Collider2D) y) { return ReferenceEquals(x.Item1, y.Item1) && ReferenceEquals(x.Item2, y.Item2); }
			public int GetHashCode((Collider2D, Collider2D) p) { return RuntimeHelpers.GetHashCode(p.Item1) * 31 + RuntimeHelpers.GetHashCode(p.Item2); }
		}

		// A pair in contact: trigger or collision, and the colliders' generations when it began.
		struct Touching { internal bool trigger; internal int ga, gb; }

		// Pairs in contact after the last step.
		static Dictionary<(Collider2D, Collider2D), Touching> contacts = new Dictionary<(Collider2D, Collider2D), Touching>(new RefEq());

		// Forget contacts (for StandIn.Reset).
		internal static void Reset() { contacts.Clear(); }

		// Called by the frame loop after FixedUpdate.
		internal static void Simulate(float dt)
		{
			var bodies = new List<Rigidbody2D>();
			var placed = Colliders(bodies).ConvertAll(Place);

			foreach (var rb in bodies)
			{
				if (rb == null || rb.bodyType == RigidbodyType2D.Static) { if (rb != null) { rb.force = Vector2.zero; rb.hasTarget = false; } continue; }
				if (rb.bodyType == RigidbodyType2D.Dynamic)
				{
					rb.velocity += rb.force / rb.mass * dt;
					if (rb.drag > 0f) rb.velocity *= 1f / (1f + dt * rb.drag);
				}
				rb.force = Vector2.zero;
				Vector2 from = rb.position;
				Vector2 disp = rb.hasTarget ? rb.target - from : rb.velocity * dt;
				rb.hasTarget = false;
				if (rb.bodyType == RigidbodyType2D.Dynamic) disp = Block(rb, disp, placed, true);
				if (disp != Vector2.zero) { rb.position = from + disp; Shift(rb, disp, placed); }
			}

			// Pairs in contact now. Unity's rules: at least one side has a body (not the same body);
			// a trigger pair needs any body, a collision pair a dynamic one. Exits go first.
			var now = new Dictionary<(Collider2D, Collider2D), Touching>(new RefEq());
			var moving = new List<Placed>(); var fixedCols = new List<Placed>();
			foreach (var p in placed) (p.rb != null ? moving : fixedCols).Add(p);
			for (int i = 0; i < moving.Count; i++)
			{
				for (int j = i + 1; j < moving.Count; j++) Pair(moving[i], moving[j], now);
				foreach (var f in fixedCols) Pair(moving[i], f, now);
			}

			var old = contacts;
			contacts = now;
			Touching t;
			foreach (var kv in old)
				if (!now.TryGetValue(kv.Key, out t) || !t.Equals(kv.Value)) Send(kv.Key.Item1, kv.Key.Item2, kv.Value.trigger, "Exit");
			foreach (var kv in now)
				Send(kv.Key.Item1, kv.Key.Item2, kv.Value.trigger, old.TryGetValue(kv.Key, out t) && t.Equals(kv.Value) ? "Stay" : "Enter");
		}

		static void Shift(Rigidbody2D rb, Vector2 d, List<Placed> placed)
		{
			foreach (var p in placed) if (ReferenceEquals(p.rb, rb)) p.center += d;
		}

		static void Pair(Placed pa, Placed pb, Dictionary<(Collider2D, Collider2D), Touching> now)
		{
			Collider2D a = pa.c, b = pb.c;
			Rigidbody2D ra = pa.rb, rbb = pb.rb;
			if (ra != null && ReferenceEquals(ra, rbb)) return;
			bool trigger = a.isTrigger || b.isTrigger;
			if (!trigger && !((ra != null && ra.bodyType == RigidbodyType2D.Dynamic) || (rbb != null && rbb.bodyType == RigidbodyType2D.Dynamic))) return;
			if (!Overlaps(pa.center, pa.half, pa.circle, pb.center, pb.half, pb.circle, trigger ? 0f : contactOffset)) return;
			if (a.GetInstanceID() > b.GetInstanceID()) { var s = a; a = b; b = s; }
			now[(a, b)] = new Touching { trigger = trigger, ga = a.generation, gb = b.generation };
		}

		// How far a dynamic body gets along disp before its solid colliders meet another solid collider;
		// the rest slides along the surface once. Velocity into the surface is dropped.
		static Vector2 Block(Rigidbody2D rb, Vector2 disp, List<Placed> placed, bool slide)
		{
			float len = disp.magnitude;
			if (len <= 0f) return disp;
			Vector2 dir = disp / len;
			float best = len; Vector2 bestN = Vector2.zero;
			foreach (var own in placed)
			{
				if (own.c.isTrigger || !ReferenceEquals(own.rb, rb)) continue;
				Vector2 oc = own.center, oh = own.half; bool oCircle = own.circle;
				foreach (var other in placed)
				{
					if (other.c.isTrigger || ReferenceEquals(other.rb, rb)) continue;
					float t; Vector2 n;
					if (Overlaps(other, oc, oh, oCircle, 0f))
					{
						Vector2 p; ContactOf(own, other, out n, out p);
						if (Vector2.Dot(dir, n) >= 0f) continue;  // moving out of it is free
						t = 0f;
					}
					else if (!Sweep(oc, dir, best, oh, oCircle, other, out t, out n)) continue;
					if (t < best) { best = t; bestN = n; }
				}
			}
			if (best >= len) return disp;
			Vector2 moved = dir * Mathf.Max(0f, best - skin);
			float vn = Vector2.Dot(rb.velocity, bestN);
			if (vn < 0f) rb.velocity -= bestN * vn;
			if (!slide) return moved;
			Vector2 rest = disp - dir * best;
			rest -= bestN * Vector2.Dot(rest, bestN);
			if (rest.sqrMagnitude <= 0f) return moved;
			Shift(rb, moved, placed);
			var more = Block(rb, rest, placed, false);
			Shift(rb, -moved, placed);
			return moved + more;
		}

		static void Send(Collider2D a, Collider2D b, bool trigger, string phase)
		{
			if (trigger)
			{
				SendTo(a, "OnTrigger" + phase + "2D", b);
				SendTo(b, "OnTrigger" + phase + "2D", a);
				return;
			}
			SendTo(a, "OnCollision" + phase + "2D", MakeCollision(a, b));
			SendTo(b, "OnCollision" + phase + "2D", MakeCollision(b, a));
		}

		// What self is told about touching other.
		static Collision2D MakeCollision(Collider2D self, Collider2D other)
		{
			var col = new Collision2D { collider = other, otherCollider = self };
			if (self == null || other == null) { col.contacts = new ContactPoint2D[0]; return col; }
			col.rigidbody = other.attachedRigidbody;
			col.otherRigidbody = self.attachedRigidbody;
			Vector2 n, p;
			ContactOf(Place(self), Place(other), out n, out p);
			col.contacts = new[] { new ContactPoint2D { point = p, normal = n, collider = other, otherCollider = self } };
			Vector2 v1 = col.rigidbody != null ? col.rigidbody.velocity : Vector2.zero, v2 = col.otherRigidbody != null ? col.otherRigidbody.velocity : Vector2.zero;
			col.relativeVelocity = v1 - v2;
			return col;
		}

		// The collider's object and, when the body sits elsewhere, the body's object.
		static void SendTo(Collider2D c, string method, object arg)
		{
			if (c == null) return;
			var go = c.gameObject;
			if (go == null || !go.activeInHierarchy) return;
			StandIn.SendMessageTo(go, method, arg);
			var rb = c.attachedRigidbody;
			if (rb != null && !ReferenceEquals(rb.gameObject, go)) StandIn.SendMessageTo(rb.gameObject, method, arg);
		}
	}
}
