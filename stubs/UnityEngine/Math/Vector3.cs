// Stand-in for Unity's Vector3: real 3D vector math with Unity's semantics.
using System;
using System.Globalization;

namespace UnityEngine
{
	/// <summary>A 3D vector or point, as in Unity.</summary>
	public struct Vector3
	{
		public const float kEpsilon = 1e-5f;

		public float x;
		public float y;
		public float z;

		public Vector3(float x_, float y_, float z_) { x = x_; y = y_; z = z_; }
		public Vector3(float x_, float y_) { x = x_; y = y_; z = 0f; }

		public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
		public static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }
		public static Vector3 up { get { return new Vector3(0f, 1f, 0f); } }
		public static Vector3 down { get { return new Vector3(0f, -1f, 0f); } }
		public static Vector3 left { get { return new Vector3(-1f, 0f, 0f); } }
		public static Vector3 right { get { return new Vector3(1f, 0f, 0f); } }
		public static Vector3 forward { get { return new Vector3(0f, 0f, 1f); } }
		public static Vector3 back { get { return new Vector3(0f, 0f, -1f); } }

		public float this[int index_]
		{
			get
			{
				switch (index_)
				{
					case 0: return x;
					case 1: return y;
					case 2: return z;
					default: throw new IndexOutOfRangeException("Invalid Vector3 index!");
				}
			}
			set
			{
				switch (index_)
				{
					case 0: x = value; break;
					case 1: y = value; break;
					case 2: z = value; break;
					default: throw new IndexOutOfRangeException("Invalid Vector3 index!");
				}
			}
		}

		public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }
		public float sqrMagnitude { get { return x * x + y * y + z * z; } }
		public Vector3 normalized { get { return Normalize(this); } }

		public void Normalize() { this = Normalize(this); }

		public static Vector3 Normalize(Vector3 value_)
		{
			float mag = value_.magnitude;
			return mag > kEpsilon ? value_ / mag : zero;
		}
		public static float Magnitude(Vector3 a_) { return a_.magnitude; }
		public static float SqrMagnitude(Vector3 a_) { return a_.sqrMagnitude; }
		public static float Dot(Vector3 a_, Vector3 b_) { return a_.x * b_.x + a_.y * b_.y + a_.z * b_.z; }
		public static Vector3 Cross(Vector3 a_, Vector3 b_)
		{
			return new Vector3(a_.y * b_.z - a_.z * b_.y, a_.z * b_.x - a_.x * b_.z, a_.x * b_.y - a_.y * b_.x);
		}
		public static float Distance(Vector3 a_, Vector3 b_) { return (a_ - b_).magnitude; }
		public static Vector3 Scale(Vector3 a_, Vector3 b_) { return new Vector3(a_.x * b_.x, a_.y * b_.y, a_.z * b_.z); }
		public static Vector3 Min(Vector3 a_, Vector3 b_) { return new Vector3(Math.Min(a_.x, b_.x), Math.Min(a_.y, b_.y), Math.Min(a_.z, b_.z)); }
		public static Vector3 Max(Vector3 a_, Vector3 b_) { return new Vector3(Math.Max(a_.x, b_.x), Math.Max(a_.y, b_.y), Math.Max(a_.z, b_.z)); }

		/// <summary>Angle in degrees (0..180) between two directions.</summary>
		public static float Angle(Vector3 from_, Vector3 to_)
		{
			return (float)Math.Acos(Mathf.Clamp(Dot(from_.normalized, to_.normalized), -1f, 1f)) * Mathf.Rad2Deg;
		}

		/// <summary>Linear interpolation, t clamped to 0..1.</summary>
		public static Vector3 Lerp(Vector3 a_, Vector3 b_, float t_)
		{
			t_ = Mathf.Clamp01(t_);
			return new Vector3(a_.x + (b_.x - a_.x) * t_, a_.y + (b_.y - a_.y) * t_, a_.z + (b_.z - a_.z) * t_);
		}

		/// <summary>Spherical interpolation of the directions, linear of the lengths; t clamped to 0..1.</summary>
		public static Vector3 Slerp(Vector3 a_, Vector3 b_, float t_)
		{
			t_ = Mathf.Clamp01(t_);
			float magA = a_.magnitude;
			float magB = b_.magnitude;
			if (magA < kEpsilon || magB < kEpsilon) return Lerp(a_, b_, t_);
			float angle = Angle(a_, b_);
			Vector3 dir = RotateDirection(a_ / magA, b_ / magB, angle * t_ * Mathf.Deg2Rad);
			return dir * (magA + (magB - magA) * t_);
		}

		public static Vector3 MoveTowards(Vector3 current_, Vector3 target_, float maxDistanceDelta_)
		{
			Vector3 delta = target_ - current_;
			float mag = delta.magnitude;
			if (mag <= maxDistanceDelta_ || mag == 0f) return target_;
			return current_ + delta / mag * maxDistanceDelta_;
		}

		/// <summary>Turns current towards target by at most maxRadiansDelta, its length moving by at most maxMagnitudeDelta.</summary>
		public static Vector3 RotateTowards(Vector3 current_, Vector3 target_, float maxRadiansDelta_, float maxMagnitudeDelta_)
		{
			float magA = current_.magnitude;
			float magB = target_.magnitude;
			if (magA < kEpsilon || magB < kEpsilon) return MoveTowards(current_, target_, maxMagnitudeDelta_);
			float angle = Angle(current_, target_) * Mathf.Deg2Rad;
			Vector3 dir = RotateDirection(current_ / magA, target_ / magB, Math.Min(angle, maxRadiansDelta_));
			return dir * Mathf.MoveTowards(magA, magB, maxMagnitudeDelta_);
		}

		// Turns the unit vector from_ by radians_ in the plane towards the unit vector to_.
		private static Vector3 RotateDirection(Vector3 from_, Vector3 to_, float radians_)
		{
			Vector3 axis = Cross(from_, to_);
			if (axis.sqrMagnitude < kEpsilon * kEpsilon)
			{
				if (Dot(from_, to_) > 0f) return from_;
				axis = Cross(from_, Math.Abs(from_.x) < 0.9f ? right : up);
			}
			return Quaternion.AngleAxis(radians_ * Mathf.Rad2Deg, axis) * from_;
		}

		public static Vector3 ClampMagnitude(Vector3 vector_, float maxLength_)
		{
			return vector_.sqrMagnitude > maxLength_ * maxLength_ ? vector_.normalized * maxLength_ : vector_;
		}

		public static Vector3 Project(Vector3 vector_, Vector3 onNormal_)
		{
			float sqr = Dot(onNormal_, onNormal_);
			return sqr < Mathf.Epsilon ? zero : onNormal_ * Dot(vector_, onNormal_) / sqr;
		}

		public static Vector3 SmoothDamp(Vector3 current_, Vector3 target_, ref Vector3 currentVelocity_, float smoothTime_)
		{
			return SmoothDamp(current_, target_, ref currentVelocity_, smoothTime_, float.PositiveInfinity, Time.deltaTime);
		}
		public static Vector3 SmoothDamp(Vector3 current_, Vector3 target_, ref Vector3 currentVelocity_, float smoothTime_, float maxSpeed_)
		{
			return SmoothDamp(current_, target_, ref currentVelocity_, smoothTime_, maxSpeed_, Time.deltaTime);
		}
		/// <summary>Critically damped spring towards target, as Mathf.SmoothDamp but on the whole vector.</summary>
		public static Vector3 SmoothDamp(Vector3 current_, Vector3 target_, ref Vector3 currentVelocity_, float smoothTime_, float maxSpeed_, float deltaTime_)
		{
			smoothTime_ = Math.Max(0.0001f, smoothTime_);
			float omega = 2f / smoothTime_;
			float k = omega * deltaTime_;
			float exp = 1f / (1f + k + 0.48f * k * k + 0.235f * k * k * k);
			Vector3 originalTarget = target_;
			Vector3 change = ClampMagnitude(current_ - target_, maxSpeed_ * smoothTime_);
			target_ = current_ - change;
			Vector3 temp = (currentVelocity_ + omega * change) * deltaTime_;
			currentVelocity_ = (currentVelocity_ - omega * temp) * exp;
			Vector3 output = target_ + (change + temp) * exp;
			if (Dot(originalTarget - current_, output - originalTarget) > 0f)
			{
				output = originalTarget;
				currentVelocity_ = zero;
			}
			return output;
		}

		public static Vector3 operator +(Vector3 a_, Vector3 b_) { return new Vector3(a_.x + b_.x, a_.y + b_.y, a_.z + b_.z); }
		public static Vector3 operator -(Vector3 a_, Vector3 b_) { return new Vector3(a_.x - b_.x, a_.y - b_.y, a_.z - b_.z); }
		public static Vector3 operator -(Vector3 a_) { return new Vector3(-a_.x, -a_.y, -a_.z); }
		public static Vector3 operator *(Vector3 a_, float d_) { return new Vector3(a_.x * d_, a_.y * d_, a_.z * d_); }
		public static Vector3 operator *(float d_, Vector3 a_) { return new Vector3(a_.x * d_, a_.y * d_, a_.z * d_); }
		public static Vector3 operator /(Vector3 a_, float d_) { return new Vector3(a_.x / d_, a_.y / d_, a_.z / d_); }

		/// <summary>Approximate equality, as Unity: the difference's squared length is below 1e-10.</summary>
		public static bool operator ==(Vector3 a_, Vector3 b_) { return SqrMagnitude(a_ - b_) < 9.99999944E-11f; }
		public static bool operator !=(Vector3 a_, Vector3 b_) { return !(a_ == b_); }

		public override bool Equals(object other_)
		{
			if (!(other_ is Vector3)) return false;
			Vector3 v = (Vector3)other_;
			return x.Equals(v.x) && y.Equals(v.y) && z.Equals(v.z);
		}
		public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2); }

		public override string ToString() { return ToString("F1"); }
		public string ToString(string format_)
		{
			return string.Format("({0}, {1}, {2})", x.ToString(format_, CultureInfo.InvariantCulture),
				y.ToString(format_, CultureInfo.InvariantCulture), z.ToString(format_, CultureInfo.InvariantCulture));
		}
	}
}
