// Stand-in for Unity's Collider, SphereCollider, CapsuleCollider, BoxCollider and Rigidbody: shapes placed by
// their transforms for Physics' queries and triggers; a rigid body moves only by the forces the game adds to it.
using System;

namespace UnityEngine
{
	/// <summary>A collision shape on a GameObject; Physics finds it while it is enabled and its object active.</summary>
	public class Collider : Component
	{
		private bool _enabled = true;

		public bool isTrigger;

		/// <summary>Unity 3: a collider is a Component with an enabled flag of its own (no messages).</summary>
		public bool enabled { get { return _enabled; } set { _enabled = value; } }

		/// <summary>The world-space box around the shape.</summary>
		public Bounds bounds
		{
			get
			{
				Shape s = WorldShape();
				Vector3 extents;
				Vector3 center;
				if (s.box)
				{
					Vector3 ax = s.rotation * Vector3.right, ay = s.rotation * Vector3.up, az = s.rotation * Vector3.forward;
					extents = new Vector3(
						Math.Abs(ax.x) * s.half.x + Math.Abs(ay.x) * s.half.y + Math.Abs(az.x) * s.half.z,
						Math.Abs(ax.y) * s.half.x + Math.Abs(ay.y) * s.half.y + Math.Abs(az.y) * s.half.z,
						Math.Abs(ax.z) * s.half.x + Math.Abs(ay.z) * s.half.y + Math.Abs(az.z) * s.half.z);
					center = s.a;
				}
				else
				{
					Vector3 min = Vector3.Min(s.a, s.b), max = Vector3.Max(s.a, s.b);
					center = (min + max) * 0.5f;
					extents = (max - min) * 0.5f + Vector3.one * s.radius;
				}
				return new Bounds(center, extents * 2f);
			}
		}

		/// <summary>The Rigidbody on this object or its nearest parent that has one, or null.</summary>
		internal Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Rigidbody body = t.gameObject.GetComponent<Rigidbody>();
					if (body != null) return body;
				}
				return null;
			}
		}

		/// <summary>Taking part in physics: not destroyed, enabled, on an active scene object.</summary>
		internal bool Live
		{
			get { return !_destroyed && _enabled && _gameObject != null && _gameObject._active && !_gameObject._prefab; }
		}

		/// <summary>The shape in world space; the base class has none and stands as a point.</summary>
		internal virtual Shape WorldShape() { return Shape.Capsule(transform.position, transform.position, 0f); }

		internal static Vector3 AbsScale(Transform t_)
		{
			Vector3 s = t_.lossyScale;
			return new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z));
		}
	}

	/// <summary>A sphere; its radius grows with the largest scale component.</summary>
	public class SphereCollider : Collider
	{
		public float radius = 0.5f;

		internal override Shape WorldShape()
		{
			Vector3 s = AbsScale(transform);
			Vector3 c = transform.position;
			return Shape.Capsule(c, c, radius * Math.Max(s.x, Math.Max(s.y, s.z)));
		}
	}

	/// <summary>A capsule along its local y axis, 2 units high counting both caps (Unity's default height and direction).</summary>
	public class CapsuleCollider : Collider
	{
		private const float Height = 2f;

		public float radius = 0.5f;
		public Vector3 center = Vector3.zero;

		internal override Shape WorldShape()
		{
			Vector3 s = AbsScale(transform);
			float r = radius * Math.Max(s.z, s.x);
			float half = Math.Max(Height * s.y * 0.5f - r, 0f);
			Vector3 axis = transform.rotation * Vector3.up;
			Vector3 c = transform.TransformPoint(center);
			return Shape.Capsule(c - axis * half, c + axis * half, r);
		}
	}

	/// <summary>A box turned with its transform, sized by the scale.</summary>
	public class BoxCollider : Collider
	{
		public Vector3 size = Vector3.one;

		internal override Shape WorldShape()
		{
			Vector3 half = Vector3.Scale(size, AbsScale(transform)) * 0.5f;
			half = new Vector3(Math.Abs(half.x), Math.Abs(half.y), Math.Abs(half.z));
			return Shape.Box(transform.position, transform.rotation, half);
		}
	}

	/// <summary>Unity's force modes, with Unity's values (only those the game uses).</summary>
	public enum ForceMode
	{
		VelocityChange = 2,
		Acceleration = 5
	}

	/// <summary>
	/// A rigid body. It takes part in triggers; it moves only after the game adds a force to it (bonus and soul
	/// pick-ups thrown out and pulled): then each fixed step it goes by its velocity, falls with gravity until it
	/// meets a solid collider below, where it stays on the ground and slides by its horizontal velocity.
	/// </summary>
	public class Rigidbody : Component
	{
		internal Vector3 _acceleration;
		internal bool _moving;
		internal bool _grounded;

		public bool isKinematic;
		public bool useGravity = true;
		public Vector3 velocity;

		public void AddForce(Vector3 force_, ForceMode mode_)
		{
			if (isKinematic) return;
			if (mode_ == ForceMode.VelocityChange) velocity += force_;
			else _acceleration += force_;
			_moving = true;
		}
	}

	public partial class Component
	{
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
	}

	public partial class GameObject
	{
		public Collider collider { get { return GetComponent<Collider>(); } }
	}
}
