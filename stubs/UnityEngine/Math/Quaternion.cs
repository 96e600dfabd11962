// Stand-in for Unity's Quaternion: real rotations with Unity's conventions (Euler applies z, then x, then y).
using System;
using System.Globalization;

namespace UnityEngine
{
	/// <summary>A rotation, as in Unity: unit quaternion (x, y, z, w).</summary>
	public struct Quaternion
	{
		public float x;
		public float y;
		public float z;
		public float w;

		public Quaternion(float x_, float y_, float z_, float w_) { x = x_; y = y_; z = z_; w = w_; }

		public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

		/// <summary>Euler angles in degrees, each in [0, 360): rotation around z, then x, then y.</summary>
		public Vector3 eulerAngles
		{
			get
			{
				float m12 = 2f * (y * z - w * x);
				float ex, ey, ez;
				if (Math.Abs(m12) < 0.99999f)
				{
					ex = (float)Math.Asin(-m12);
					ey = (float)Math.Atan2(2f * (x * z + w * y), 1f - 2f * (x * x + y * y));
					ez = (float)Math.Atan2(2f * (x * y + w * z), 1f - 2f * (x * x + z * z));
				}
				else
				{
					// Gimbal lock (x at +-90): the z turn is folded into y.
					ex = m12 < 0f ? Mathf.PI * 0.5f : -Mathf.PI * 0.5f;
					ey = (float)Math.Atan2(-2f * (x * z - w * y), 1f - 2f * (y * y + z * z));
					ez = 0f;
				}
				return new Vector3(Wrap360(ex * Mathf.Rad2Deg), Wrap360(ey * Mathf.Rad2Deg), Wrap360(ez * Mathf.Rad2Deg));
			}
			set { this = Euler(value); }
		}

		private static float Wrap360(float angle_)
		{
			angle_ %= 360f;
			if (angle_ < 0f) angle_ += 360f;
			return angle_ >= 360f || angle_ == 0f ? 0f : angle_;
		}

		/// <summary>Rotation of angle_ degrees around axis_ (identity for a zero axis).</summary>
		public static Quaternion AngleAxis(float angle_, Vector3 axis_)
		{
			float mag = axis_.magnitude;
			if (mag < Vector3.kEpsilon) return identity;
			float half = angle_ * Mathf.Deg2Rad * 0.5f;
			float s = (float)Math.Sin(half) / mag;
			return new Quaternion(axis_.x * s, axis_.y * s, axis_.z * s, (float)Math.Cos(half));
		}

		public static Quaternion Euler(float x_, float y_, float z_)
		{
			return AngleAxis(y_, Vector3.up) * AngleAxis(x_, Vector3.right) * AngleAxis(z_, Vector3.forward);
		}
		public static Quaternion Euler(Vector3 euler_) { return Euler(euler_.x, euler_.y, euler_.z); }

		public static Quaternion LookRotation(Vector3 forward_) { return LookRotation(forward_, Vector3.up); }

		/// <summary>Rotation whose z axis points along forward_ and whose y axis leans towards upwards_.</summary>
		public static Quaternion LookRotation(Vector3 forward_, Vector3 upwards_)
		{
			Vector3 f = forward_.normalized;
			// A zero forward vector gives identity silently in this stub, unlike Unity, which also
			// logs that the look rotation viewing vector is zero.
			if (f.sqrMagnitude == 0f) return identity;
			Vector3 r = Vector3.Cross(upwards_, f);
			if (r.sqrMagnitude < 1e-12f) return FromToRotation(Vector3.forward, f);
			r = r.normalized;
			Vector3 u = Vector3.Cross(f, r);
			return FromAxes(r, u, f);
		}

		// Quaternion of the rotation matrix whose columns are r_, u_, f_.
		private static Quaternion FromAxes(Vector3 r_, Vector3 u_, Vector3 f_)
		{
			float trace = r_.x + u_.y + f_.z;
			Quaternion q;
			if (trace > 0f)
			{
				float s = (float)Math.Sqrt(trace + 1f) * 2f;
				q = new Quaternion((u_.z - f_.y) / s, (f_.x - r_.z) / s, (r_.y - u_.x) / s, 0.25f * s);
			}
			else if (r_.x > u_.y && r_.x > f_.z)
			{
				float s = (float)Math.Sqrt(1f + r_.x - u_.y - f_.z) * 2f;
				q = new Quaternion(0.25f * s, (u_.x + r_.y) / s, (f_.x + r_.z) / s, (u_.z - f_.y) / s);
			}
			else if (u_.y > f_.z)
			{
				float s = (float)Math.Sqrt(1f + u_.y - r_.x - f_.z) * 2f;
				q = new Quaternion((u_.x + r_.y) / s, 0.25f * s, (f_.y + u_.z) / s, (f_.x - r_.z) / s);
			}
			else
			{
				float s = (float)Math.Sqrt(1f + f_.z - r_.x - u_.y) * 2f;
				q = new Quaternion((f_.x + r_.z) / s, (f_.y + u_.z) / s, 0.25f * s, (r_.y - u_.x) / s);
			}
			return Normalize(q);
		}

		/// <summary>The shortest rotation turning direction from_ onto direction to_.</summary>
		public static Quaternion FromToRotation(Vector3 from_, Vector3 to_)
		{
			Vector3 a = from_.normalized;
			Vector3 b = to_.normalized;
			Vector3 axis = Vector3.Cross(a, b);
			if (axis.sqrMagnitude < 1e-12f)
			{
				if (Vector3.Dot(a, b) >= 0f) return identity;
				axis = Vector3.Cross(a, Math.Abs(a.x) < 0.9f ? Vector3.right : Vector3.up);
			}
			return AngleAxis(Vector3.Angle(a, b), axis);
		}

		public static Quaternion Inverse(Quaternion q_)
		{
			float n = Dot(q_, q_);
			if (n == 0f) return q_;
			return new Quaternion(-q_.x / n, -q_.y / n, -q_.z / n, q_.w / n);
		}

		public static float Dot(Quaternion a_, Quaternion b_) { return a_.x * b_.x + a_.y * b_.y + a_.z * b_.z + a_.w * b_.w; }

		/// <summary>Angle in degrees between two rotations.</summary>
		public static float Angle(Quaternion a_, Quaternion b_)
		{
			float dot = Math.Min(Math.Abs(Dot(a_, b_)), 1f);
			return (float)Math.Acos(dot) * 2f * Mathf.Rad2Deg;
		}

		/// <summary>Normalized linear interpolation along the shortest way, t clamped to 0..1.</summary>
		public static Quaternion Lerp(Quaternion a_, Quaternion b_, float t_)
		{
			t_ = Mathf.Clamp01(t_);
			float sign = Dot(a_, b_) < 0f ? -1f : 1f;
			float u = 1f - t_;
			float v = t_ * sign;
			return Normalize(new Quaternion(a_.x * u + b_.x * v, a_.y * u + b_.y * v, a_.z * u + b_.z * v, a_.w * u + b_.w * v));
		}

		/// <summary>Spherical interpolation along the shortest way, t clamped to 0..1.</summary>
		public static Quaternion Slerp(Quaternion a_, Quaternion b_, float t_)
		{
			t_ = Mathf.Clamp01(t_);
			float dot = Dot(a_, b_);
			if (dot < 0f)
			{
				dot = -dot;
				b_ = new Quaternion(-b_.x, -b_.y, -b_.z, -b_.w);
			}
			float u, v;
			if (dot > 0.9995f)
			{
				u = 1f - t_;
				v = t_;
			}
			else
			{
				double theta = Math.Acos(dot);
				double sin = Math.Sin(theta);
				u = (float)(Math.Sin((1.0 - t_) * theta) / sin);
				v = (float)(Math.Sin(t_ * theta) / sin);
			}
			return Normalize(new Quaternion(a_.x * u + b_.x * v, a_.y * u + b_.y * v, a_.z * u + b_.z * v, a_.w * u + b_.w * v));
		}

		private static Quaternion Normalize(Quaternion q_)
		{
			float mag = (float)Math.Sqrt(Dot(q_, q_));
			if (mag < Mathf.Epsilon) return identity;
			return new Quaternion(q_.x / mag, q_.y / mag, q_.z / mag, q_.w / mag);
		}

		/// <summary>Composition: rhs_ is applied first, then lhs_.</summary>
		public static Quaternion operator *(Quaternion a_, Quaternion b_)
		{
			return new Quaternion(
				a_.w * b_.x + a_.x * b_.w + a_.y * b_.z - a_.z * b_.y,
				a_.w * b_.y + a_.y * b_.w + a_.z * b_.x - a_.x * b_.z,
				a_.w * b_.z + a_.z * b_.w + a_.x * b_.y - a_.y * b_.x,
				a_.w * b_.w - a_.x * b_.x - a_.y * b_.y - a_.z * b_.z);
		}

		/// <summary>Rotates the point.</summary>
		public static Vector3 operator *(Quaternion q_, Vector3 v_)
		{
			float x2 = q_.x * 2f, y2 = q_.y * 2f, z2 = q_.z * 2f;
			float xx = q_.x * x2, yy = q_.y * y2, zz = q_.z * z2;
			float xy = q_.x * y2, xz = q_.x * z2, yz = q_.y * z2;
			float wx = q_.w * x2, wy = q_.w * y2, wz = q_.w * z2;
			return new Vector3(
				(1f - (yy + zz)) * v_.x + (xy - wz) * v_.y + (xz + wy) * v_.z,
				(xy + wz) * v_.x + (1f - (xx + zz)) * v_.y + (yz - wx) * v_.z,
				(xz - wy) * v_.x + (yz + wx) * v_.y + (1f - (xx + yy)) * v_.z);
		}

		public override bool Equals(object other_)
		{
			if (!(other_ is Quaternion)) return false;
			Quaternion q = (Quaternion)other_;
			return x.Equals(q.x) && y.Equals(q.y) && z.Equals(q.z) && w.Equals(q.w);
		}
		public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ (w.GetHashCode() >> 1); }

		public override string ToString()
		{
			CultureInfo c = CultureInfo.InvariantCulture;
			return string.Format("({0}, {1}, {2}, {3})", x.ToString("F1", c), y.ToString("F1", c), z.ToString("F1", c), w.ToString("F1", c));
		}
	}
}
