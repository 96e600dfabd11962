// Stand-in for Unity's Random: a seeded generator, so runs repeat when the seed is set.

namespace UnityEngine
{
	/// <summary>Unity's global random numbers: Range, value, points in or on the unit sphere and circle.</summary>
	public static class Random
	{
		private static System.Random _rng = new System.Random(0);

		/// <summary>Restarts the sequence from seed 0, for a test's fresh start.</summary>
		internal static void Reset() { _rng = new System.Random(0); }

		/// <summary>A float in [0, 1].</summary>
		public static float value { get { return (float)_rng.NextDouble(); } }

		/// <summary>An int in [min, max): max excluded; min when max is not above min.</summary>
		public static int Range(int min_, int max_) { return max_ <= min_ ? min_ : _rng.Next(min_, max_); }

		/// <summary>A float in [min, max].</summary>
		public static float Range(float min_, float max_) { return min_ + (max_ - min_) * value; }

		public static Vector3 insideUnitSphere
		{
			get
			{
				while (true)
				{
					Vector3 p = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
					if (p.sqrMagnitude <= 1f) return p;
				}
			}
		}

		public static Vector3 onUnitSphere
		{
			get
			{
				while (true)
				{
					Vector3 p = insideUnitSphere;
					if (p.sqrMagnitude > 1e-4f) return p.normalized;
				}
			}
		}

		public static Vector2 insideUnitCircle
		{
			get
			{
				while (true)
				{
					Vector2 p = new Vector2(Range(-1f, 1f), Range(-1f, 1f));
					if (p.sqrMagnitude <= 1f) return p;
				}
			}
		}
	}
}
