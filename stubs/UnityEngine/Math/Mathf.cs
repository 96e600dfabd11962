// Stand-in for Unity's Mathf: float math with Unity's semantics (clamped Lerp, banker's rounding).
using System;

namespace UnityEngine
{
	/// <summary>Float math helpers, as in Unity.</summary>
	public static class Mathf
	{
		public const float PI = 3.14159274f;
		public const float Infinity = float.PositiveInfinity;
		public const float Deg2Rad = PI / 180f;
		public const float Rad2Deg = 180f / PI;
		public static readonly float Epsilon = float.Epsilon;

		public static float Sin(float f_) { return (float)Math.Sin(f_); }
		public static float Cos(float f_) { return (float)Math.Cos(f_); }
		public static float Tan(float f_) { return (float)Math.Tan(f_); }
		public static float Abs(float f_) { return Math.Abs(f_); }
		public static float Pow(float f_, float p_) { return (float)Math.Pow(f_, p_); }
		public static float Log(float f_, float p_) { return (float)Math.Log(f_, p_); }

		public static float Min(float a_, float b_) { return a_ < b_ ? a_ : b_; }
		public static int Min(int a_, int b_) { return a_ < b_ ? a_ : b_; }
		public static float Max(float a_, float b_) { return a_ > b_ ? a_ : b_; }
		public static int Max(int a_, int b_) { return a_ > b_ ? a_ : b_; }

		/// <summary>Rounds half to even, as System.Math.Round (so 4.5 gives 4).</summary>
		public static float Round(float f_) { return (float)Math.Round(f_); }
		public static int RoundToInt(float f_) { return (int)Math.Round(f_); }
		public static float Floor(float f_) { return (float)Math.Floor(f_); }
		public static int FloorToInt(float f_) { return (int)Math.Floor(f_); }
		public static float Ceil(float f_) { return (float)Math.Ceiling(f_); }
		public static int CeilToInt(float f_) { return (int)Math.Ceiling(f_); }

		public static float Clamp(float value_, float min_, float max_)
		{
			if (value_ < min_) return min_;
			if (value_ > max_) return max_;
			return value_;
		}
		public static int Clamp(int value_, int min_, int max_)
		{
			if (value_ < min_) return min_;
			if (value_ > max_) return max_;
			return value_;
		}
		public static float Clamp01(float value_) { return Clamp(value_, 0f, 1f); }

		/// <summary>Linear interpolation, t clamped to 0..1.</summary>
		public static float Lerp(float from_, float to_, float t_) { return from_ + (to_ - from_) * Clamp01(t_); }

		/// <summary>Hermite ease between from_ and to_, t clamped to 0..1.</summary>
		public static float SmoothStep(float from_, float to_, float t_)
		{
			t_ = Clamp01(t_);
			t_ = -2f * t_ * t_ * t_ + 3f * t_ * t_;
			return to_ * t_ + from_ * (1f - t_);
		}

		/// <summary>Equal within a small tolerance relative to the larger of the two.</summary>
		public static bool Approximately(float a_, float b_)
		{
			return Math.Abs(b_ - a_) < Math.Max(1E-06f * Math.Max(Math.Abs(a_), Math.Abs(b_)), Epsilon * 8f);
		}

		/// <summary>Loops t_ into [0, length_).</summary>
		public static float Repeat(float t_, float length_) { return t_ - Floor(t_ / length_) * length_; }

		/// <summary>Shortest difference between two angles in degrees, in [-180, 180].</summary>
		public static float DeltaAngle(float current_, float target_)
		{
			float delta = Repeat(target_ - current_, 360f);
			if (delta > 180f) delta -= 360f;
			return delta;
		}

		/// <summary>Critically damped spring towards target_ taking about smoothTime_ seconds; never overshoots.</summary>
		public static float SmoothDamp(float current_, float target_, ref float currentVelocity_, float smoothTime_, float maxSpeed_, float deltaTime_)
		{
			smoothTime_ = Math.Max(0.0001f, smoothTime_);
			float omega = 2f / smoothTime_;
			float k = omega * deltaTime_;
			float exp = 1f / (1f + k + 0.48f * k * k + 0.235f * k * k * k);
			float originalTarget = target_;
			float maxChange = maxSpeed_ * smoothTime_;
			float change = Clamp(current_ - target_, -maxChange, maxChange);
			target_ = current_ - change;
			float temp = (currentVelocity_ + omega * change) * deltaTime_;
			currentVelocity_ = (currentVelocity_ - omega * temp) * exp;
			float output = target_ + (change + temp) * exp;
			if (originalTarget - current_ > 0f == output > originalTarget)
			{
				output = originalTarget;
				currentVelocity_ = 0f;
			}
			return output;
		}

		/// <summary>SmoothDamp for angles in degrees, turning the shortest way round.</summary>
		public static float SmoothDampAngle(float current_, float target_, ref float currentVelocity_, float smoothTime_, float maxSpeed_, float deltaTime_)
		{
			target_ = current_ + DeltaAngle(current_, target_);
			return SmoothDamp(current_, target_, ref currentVelocity_, smoothTime_, maxSpeed_, deltaTime_);
		}
	}
}
