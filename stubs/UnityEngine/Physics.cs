// Stand-in for Unity's Physics and RaycastHit: ray and sphere queries answered from the colliders' shapes, and
// once per fixed step the forced rigid bodies' moves and the OnTriggerEnter/OnTriggerExit messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>What a ray met.</summary>
	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public Collider collider { get; internal set; }
	}

	/// <summary>A collider's shape in world space: a capsule from a to b (a sphere when a == b), or a turned box around a.</summary>
	internal struct Shape
	{
		public bool box;
		public Vector3 a, b;
		public float radius;
		public Quaternion rotation;
		public Vector3 half;

		public static Shape Capsule(Vector3 a_, Vector3 b_, float radius_) { return new Shape { a = a_, b = b_, radius = radius_ }; }
		public static Shape Box(Vector3 center_, Quaternion rotation_, Vector3 half_)
		{
			return new Shape { box = true, a = center_, b = center_, rotation = rotation_, half = half_ };
		}
	}

	/// <summary>
	/// Physics queries over the live colliders (enabled, on active scene objects); a collider is in a mask when
	/// bit 1 &lt;&lt; its object's layer is set. Rays hit triggers too, as in Unity 3, but not a shape they start in.
	/// </summary>
	public static class Physics
	{
		private const float Gravity = -9.81f;
		private static Dictionary<long, Collider[]> _pairs = new Dictionary<long, Collider[]>();

		public static bool Raycast(Ray ray_, out RaycastHit hitInfo_, float distance_, int layerMask_)
		{
			return Cast(ray_.origin, ray_.direction, distance_, layerMask_, null, out hitInfo_);
		}

		public static Collider[] OverlapSphere(Vector3 position_, float radius_) { return OverlapSphere(position_, radius_, -1); }
		public static Collider[] OverlapSphere(Vector3 position_, float radius_, int layerMask_)
		{
			Shape sphere = Shape.Capsule(position_, position_, radius_);
			List<Collider> found = new List<Collider>();
			foreach (Collider c in LiveColliders())
			{
				if (InMask(c, layerMask_) && Overlap(sphere, c.WorldShape())) found.Add(c);
			}
			return found.ToArray();
		}

		// ---- the fixed step ----

		/// <summary>Moves the forced rigid bodies, then sends the trigger messages of the pairs that began or ended.</summary>
		internal static void Step()
		{
			// Only bodies with the forced flag set move here, by their velocity, any queued
			// acceleration and gravity; Unity simulates every non-kinematic rigid body and also
			// applies mass, drag and rotation.
			foreach (Rigidbody body in Engine.InScene<Rigidbody>())
			{
				if (body._gameObject._active) Move(body);
			}

			List<Collider> live = LiveColliders();
			HashSet<Collider> liveSet = new HashSet<Collider>(live, ReferenceEqualityComparer.Instance);
			Rigidbody[] bodies = new Rigidbody[live.Count];
			Shape[] shapes = new Shape[live.Count];
			for (int i = 0; i < live.Count; i++)
			{
				bodies[i] = live[i].attachedRigidbody;
				shapes[i] = live[i].WorldShape();
			}
			Dictionary<long, Collider[]> now = new Dictionary<long, Collider[]>();
			List<Collider[]> entered = new List<Collider[]>();
			for (int i = 0; i < live.Count; i++)
			{
				for (int j = i + 1; j < live.Count; j++)
				{
					// Pairs form whatever the colliders' layers are, unlike Unity, which leaves
					// out pairs whose layers are set to ignore each other in its layer collision
					// matrix.
					if (!Eligible(live[i], bodies[i], live[j], bodies[j]) || !Overlap(shapes[i], shapes[j])) continue;
					long key = Key(live[i], live[j]);
					Collider[] pair = new Collider[] { live[i], live[j] };
					now[key] = pair;
					if (!_pairs.ContainsKey(key)) entered.Add(pair);
				}
			}
			List<Collider[]> exited = new List<Collider[]>();
			foreach (KeyValuePair<long, Collider[]> old in _pairs)
			{
				Collider a = old.Value[0], b = old.Value[1];
				// A pair whose collider was destroyed, disabled or deactivated is dropped without a message.
				if (now.ContainsKey(old.Key) || !liveSet.Contains(a) || !liveSet.Contains(b)) continue;
				if (Eligible(a, a.attachedRigidbody, b, b.attachedRigidbody)) exited.Add(old.Value);
			}
			_pairs = now;

			// Only enter and exit messages are sent here; Unity also sends OnTriggerStay on each
			// fixed step while a pair keeps overlapping.
			foreach (Collider[] pair in exited) Send("OnTriggerExit", pair);
			foreach (Collider[] pair in entered) Send("OnTriggerEnter", pair);
		}

		/// <summary>Unity's rule: one of them a trigger, and at least one on a rigid body, not the same one.</summary>
		private static bool Eligible(Collider a_, Rigidbody bodyA_, Collider b_, Rigidbody bodyB_)
		{
			if (!a_.isTrigger && !b_.isTrigger) return false;
			if (bodyA_ == null && bodyB_ == null) return false;
			return !ReferenceEquals(bodyA_, bodyB_);
		}

		private static long Key(Collider a_, Collider b_) { return ((long)a_.GetInstanceID() << 32) | (uint)b_.GetInstanceID(); }

		private static void Send(string message_, Collider[] pair_)
		{
			if (pair_[0].Live && pair_[1].Live) pair_[0].gameObject.SendMessage(message_, pair_[1], SendMessageOptions.DontRequireReceiver);
			if (pair_[0].Live && pair_[1].Live) pair_[1].gameObject.SendMessage(message_, pair_[0], SendMessageOptions.DontRequireReceiver);
		}

		/// <summary>A forced, non-kinematic body goes by its velocity; it falls until a solid collider stops it.</summary>
		private static void Move(Rigidbody body_)
		{
			float dt = Time.fixedDeltaTime;
			if (body_.isKinematic || !body_._moving) { body_._acceleration = Vector3.zero; return; }
			Vector3 v = body_.velocity + body_._acceleration * dt;
			body_._acceleration = Vector3.zero;
			if (v.y > 0f) body_._grounded = false;
			if (body_._grounded) v.y = 0f;
			else if (body_.useGravity) v.y += Gravity * dt;
			Vector3 step = v * dt;
			float length = step.magnitude;
			if (length > 0f)
			{
				Transform t = body_.transform;
				RaycastHit hit;
				// The sweep is a ray from the transform's position, so only that one point meets
				// other colliders; in Unity a rigid body collides with the whole shape of its
				// colliders.
				if (Cast(t.position, step / length, length, -1, body_, out hit))
				{
					t.position = hit.point;
					// A hit stops the body at the hit point and either grounds it or removes the
					// part of its velocity that points into the surface; there is no bounce or
					// friction, which Unity takes from its physic materials.
					if (hit.normal.y > 0.7f) { body_._grounded = true; v.y = 0f; }
					else v -= hit.normal * Vector3.Dot(v, hit.normal);
				}
				else t.position += step;
			}
			body_.velocity = v;
		}

		// ---- queries ----

		private static List<Collider> LiveColliders()
		{
			List<Collider> list = Engine.InScene<Collider>();
			list.RemoveAll(c => !c.Live);
			return list;
		}

		private static bool InMask(Collider c_, int mask_) { return (mask_ & (1 << c_.gameObject.layer)) != 0; }

		/// <summary>The nearest hit; with a mover, only solid colliders not on that body.</summary>
		private static bool Cast(Vector3 origin_, Vector3 direction_, float distance_, int mask_, Rigidbody mover_, out RaycastHit hit_)
		{
			hit_ = new RaycastHit();
			Vector3 dir = direction_.normalized;
			bool found = false;
			float best = distance_;
			foreach (Collider c in LiveColliders())
			{
				if (!InMask(c, mask_)) continue;
				if (mover_ != null && (c.isTrigger || ReferenceEquals(c.attachedRigidbody, mover_))) continue;
				Shape s = c.WorldShape();
				float t;
				Vector3 normal;
				bool hit = s.box ? RayBox(origin_, dir, s, out t, out normal) : RayCapsule(origin_, dir, s.a, s.b, s.radius, out t, out normal);
				if (hit && t <= best)
				{
					best = t;
					found = true;
					hit_ = new RaycastHit { point = origin_ + dir * t, normal = normal, collider = c };
				}
			}
			return found;
		}

		private static bool RaySphere(Vector3 o_, Vector3 d_, Vector3 c_, float r_, out float t_)
		{
			Vector3 oc = o_ - c_;
			float b = Vector3.Dot(oc, d_);
			float h = b * b - (Vector3.Dot(oc, oc) - r_ * r_);
			t_ = h < 0f ? -1f : -b - (float)Math.Sqrt(h);
			return t_ >= 0f;
		}

		private static bool RayCapsule(Vector3 o_, Vector3 d_, Vector3 a_, Vector3 b_, float r_, out float t_, out Vector3 normal_)
		{
			t_ = float.MaxValue;
			normal_ = Vector3.zero;
			if (SegSegDistSq(a_, b_, o_, o_) <= r_ * r_) return false;
			Vector3 ab = b_ - a_;
			float len = ab.magnitude;
			float t;
			if (RaySphere(o_, d_, a_, r_, out t) && (len < 1e-6f || Vector3.Dot(o_ + d_ * t - a_, ab) <= 0f)) t_ = Math.Min(t_, t);
			if (len >= 1e-6f && RaySphere(o_, d_, b_, r_, out t) && Vector3.Dot(o_ + d_ * t - b_, ab) >= 0f) t_ = Math.Min(t_, t);
			if (len >= 1e-6f)
			{
				Vector3 u = ab / len;
				Vector3 oa = o_ - a_;
				Vector3 dp = d_ - u * Vector3.Dot(d_, u);
				Vector3 op = oa - u * Vector3.Dot(oa, u);
				float qa = Vector3.Dot(dp, dp), qb = Vector3.Dot(op, dp), qc = Vector3.Dot(op, op) - r_ * r_;
				float h = qb * qb - qa * qc;
				if (qa > 1e-12f && h >= 0f)
				{
					t = (-qb - (float)Math.Sqrt(h)) / qa;
					float y = Vector3.Dot(oa + d_ * t, u);
					if (t >= 0f && y >= 0f && y <= len) t_ = Math.Min(t_, t);
				}
			}
			if (t_ == float.MaxValue) return false;
			Vector3 p = o_ + d_ * t_;
			normal_ = (p - ClosestOnSegment(a_, b_, p)).normalized;
			return true;
		}

		private static bool RayBox(Vector3 o_, Vector3 d_, Shape s_, out float t_, out Vector3 normal_)
		{
			Quaternion inv = Quaternion.Inverse(s_.rotation);
			Vector3 o = inv * (o_ - s_.a), d = inv * d_;
			float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
			int axis = -1;
			t_ = -1f;
			normal_ = Vector3.zero;
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(d[i]) < 1e-9f)
				{
					if (Math.Abs(o[i]) > s_.half[i]) return false;
					continue;
				}
				float t1 = (-s_.half[i] - o[i]) / d[i], t2 = (s_.half[i] - o[i]) / d[i];
				if (t1 > t2) { float swap = t1; t1 = t2; t2 = swap; }
				if (t1 > tMin) { tMin = t1; axis = i; }
				tMax = Math.Min(tMax, t2);
			}
			// Starting inside the box (or behind it) is no hit.
			if (axis < 0 || tMin > tMax || tMin < 0f) return false;
			Vector3 n = Vector3.zero;
			n[axis] = d[axis] > 0f ? -1f : 1f;
			t_ = tMin;
			normal_ = s_.rotation * n;
			return true;
		}

		private static bool Overlap(Shape p_, Shape q_)
		{
			if (!p_.box && !q_.box)
			{
				float r = p_.radius + q_.radius;
				return SegSegDistSq(p_.a, p_.b, q_.a, q_.b) <= r * r;
			}
			if (p_.box && q_.box) return BoxesOverlap(p_, q_);
			Shape box = p_.box ? p_ : q_, capsule = p_.box ? q_ : p_;
			return SegBoxDistSq(capsule.a, capsule.b, box) <= capsule.radius * capsule.radius;
		}

		private static Vector3 ClosestOnSegment(Vector3 a_, Vector3 b_, Vector3 p_)
		{
			Vector3 ab = b_ - a_;
			float len2 = Vector3.Dot(ab, ab);
			return len2 < 1e-12f ? a_ : a_ + ab * Mathf.Clamp01(Vector3.Dot(p_ - a_, ab) / len2);
		}

		/// <summary>Squared distance between the segments p1-q1 and p2-q2.</summary>
		private static float SegSegDistSq(Vector3 p1_, Vector3 q1_, Vector3 p2_, Vector3 q2_)
		{
			Vector3 d1 = q1_ - p1_, d2 = q2_ - p2_, r = p1_ - p2_;
			float a = Vector3.Dot(d1, d1), e = Vector3.Dot(d2, d2), f = Vector3.Dot(d2, r);
			float s, t;
			const float eps = 1e-12f;
			if (a <= eps && e <= eps) return Vector3.Dot(r, r);
			if (a <= eps) { s = 0f; t = Mathf.Clamp01(f / e); }
			else
			{
				float c = Vector3.Dot(d1, r);
				if (e <= eps) { t = 0f; s = Mathf.Clamp01(-c / a); }
				else
				{
					float b = Vector3.Dot(d1, d2), denom = a * e - b * b;
					s = denom > eps ? Mathf.Clamp01((b * f - c * e) / denom) : 0f;
					t = (b * s + f) / e;
					if (t < 0f) { t = 0f; s = Mathf.Clamp01(-c / a); }
					else if (t > 1f) { t = 1f; s = Mathf.Clamp01((b - c) / a); }
				}
			}
			return (p1_ + d1 * s - (p2_ + d2 * t)).sqrMagnitude;
		}

		private static float PointBoxDistSq(Vector3 p_, Shape box_)
		{
			Vector3 local = Quaternion.Inverse(box_.rotation) * (p_ - box_.a);
			Vector3 outside = Vector3.zero;
			for (int i = 0; i < 3; i++) outside[i] = local[i] - Mathf.Clamp(local[i], -box_.half[i], box_.half[i]);
			return outside.sqrMagnitude;
		}

		/// <summary>The distance to a box is convex along a segment: a ternary search finds its least value.</summary>
		private static float SegBoxDistSq(Vector3 a_, Vector3 b_, Shape box_)
		{
			float lo = 0f, hi = 1f;
			if ((b_ - a_).sqrMagnitude > 1e-12f)
			{
				for (int i = 0; i < 40; i++)
				{
					float m1 = lo + (hi - lo) / 3f, m2 = hi - (hi - lo) / 3f;
					if (PointBoxDistSq(Vector3.Lerp(a_, b_, m1), box_) <= PointBoxDistSq(Vector3.Lerp(a_, b_, m2), box_)) hi = m2;
					else lo = m1;
				}
			}
			return PointBoxDistSq(Vector3.Lerp(a_, b_, (lo + hi) * 0.5f), box_);
		}

		/// <summary>Separating axis test: the 3 + 3 face axes and their 9 cross products.</summary>
		private static bool BoxesOverlap(Shape p_, Shape q_)
		{
			Vector3[] u = { p_.rotation * Vector3.right, p_.rotation * Vector3.up, p_.rotation * Vector3.forward };
			Vector3[] v = { q_.rotation * Vector3.right, q_.rotation * Vector3.up, q_.rotation * Vector3.forward };
			List<Vector3> axes = new List<Vector3>(u);
			axes.AddRange(v);
			foreach (Vector3 a in u) foreach (Vector3 b in v) axes.Add(Vector3.Cross(a, b));
			Vector3 between = q_.a - p_.a;
			foreach (Vector3 axis in axes)
			{
				if (axis.sqrMagnitude < 1e-8f) continue;
				float rp = 0f, rq = 0f;
				for (int i = 0; i < 3; i++)
				{
					rp += p_.half[i] * Math.Abs(Vector3.Dot(u[i], axis));
					rq += q_.half[i] * Math.Abs(Vector3.Dot(v[i], axis));
				}
				if (Math.Abs(Vector3.Dot(between, axis)) > rp + rq) return false;
			}
			return true;
		}
	}

	public static partial class Engine
	{
		static partial void OnFixedStep() { Physics.Step(); }
	}
}
