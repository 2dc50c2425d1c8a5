// Stand-in for the Unity engine: Random is a seedable xorshift128 generator with Unity's range rules.
using System;

namespace UnityEngine
{
	public static class Random
	{
		[Serializable]
		public struct State
		{
			/// <summary>
			/// The four state words are public fields here, while in Unity they are private
			/// serialized fields, so code that reads or sets them directly compiles only against
			/// this stub.
			/// </summary>
			public int s0;
			public int s1;
			public int s2;
			public int s3;
		}

		private static uint s0;
		private static uint s1;
		private static uint s2;
		private static uint s3;

		static Random()
		{
			InitState(Environment.TickCount);
		}

		public static void InitState(int seed)
		{
			uint x = (uint)seed;
			s0 = x;
			s1 = x = 1812433253u * x + 1u;
			s2 = x = 1812433253u * x + 1u;
			s3 = 1812433253u * x + 1u;
			if ((s0 | s1 | s2 | s3) == 0u)
			{
				s3 = 1u;
			}
		}

		public static State state
		{
			get { return new State { s0 = (int)s0, s1 = (int)s1, s2 = (int)s2, s3 = (int)s3 }; }
			set
			{
				s0 = (uint)value.s0;
				s1 = (uint)value.s1;
				s2 = (uint)value.s2;
				s3 = (uint)value.s3;
				if ((s0 | s1 | s2 | s3) == 0u)
				{
					s3 = 1u;
				}
			}
		}

		private static uint NextUInt()
		{
			uint t = s0 ^ (s0 << 11);
			s0 = s1;
			s1 = s2;
			s2 = s3;
			s3 = s3 ^ (s3 >> 19) ^ t ^ (t >> 8);
			return s3;
		}

		/// <summary>A float in [0, 1], both ends included.</summary>
		public static float value
		{
			get { return (NextUInt() & 0x7FFFFFu) / 8388607f; }
		}

		/// <summary>min and max both included.</summary>
		public static float Range(float minInclusive, float maxInclusive)
		{
			float t = value;
			return minInclusive + (maxInclusive - minInclusive) * t;
		}

		/// <summary>min included, max excluded; min when both are equal; in (max, min] when min is above max.</summary>
		public static int Range(int minInclusive, int maxExclusive)
		{
			if (minInclusive == maxExclusive)
			{
				return minInclusive;
			}
			if (minInclusive < maxExclusive)
			{
				ulong span = (ulong)((long)maxExclusive - minInclusive);
				return (int)(minInclusive + (long)(NextUInt() % span));
			}
			ulong back = (ulong)((long)minInclusive - maxExclusive);
			return (int)(minInclusive - (long)(NextUInt() % back));
		}

		public static Vector2 insideUnitCircle
		{
			get
			{
				while (true)
				{
					Vector2 p = new Vector2(Range(-1f, 1f), Range(-1f, 1f));
					if (p.sqrMagnitude <= 1f)
					{
						return p;
					}
				}
			}
		}

		public static Vector3 insideUnitSphere
		{
			get
			{
				while (true)
				{
					Vector3 p = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
					if (p.sqrMagnitude <= 1f)
					{
						return p;
					}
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
					float sqr = p.sqrMagnitude;
					if (sqr > 1E-4f)
					{
						return p / (float)Math.Sqrt(sqr);
					}
				}
			}
		}

		public static Quaternion rotation
		{
			get
			{
				while (true)
				{
					Quaternion q = new Quaternion(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
					float sqr = Quaternion.Dot(q, q);
					if (sqr > 1E-4f && sqr <= 1f)
					{
						return Quaternion.Normalize(q);
					}
				}
			}
		}

		public static Quaternion rotationUniform
		{
			get { return rotation; }
		}

		public static Color ColorHSV()
		{
			return ColorHSV(0f, 1f, 0f, 1f, 0f, 1f, 1f, 1f);
		}

		public static Color ColorHSV(float hueMin, float hueMax)
		{
			return ColorHSV(hueMin, hueMax, 0f, 1f, 0f, 1f, 1f, 1f);
		}

		public static Color ColorHSV(float hueMin, float hueMax, float saturationMin, float saturationMax)
		{
			return ColorHSV(hueMin, hueMax, saturationMin, saturationMax, 0f, 1f, 1f, 1f);
		}

		public static Color ColorHSV(float hueMin, float hueMax, float saturationMin, float saturationMax, float valueMin, float valueMax)
		{
			return ColorHSV(hueMin, hueMax, saturationMin, saturationMax, valueMin, valueMax, 1f, 1f);
		}

		public static Color ColorHSV(float hueMin, float hueMax, float saturationMin, float saturationMax, float valueMin, float valueMax, float alphaMin, float alphaMax)
		{
			float h = Mathf.Lerp(hueMin, hueMax, value);
			float s = Mathf.Lerp(saturationMin, saturationMax, value);
			float v = Mathf.Lerp(valueMin, valueMax, value);
			Color c = Color.HSVToRGB(h, s, v, true);
			c.a = Mathf.Lerp(alphaMin, alphaMax, value);
			return c;
		}
	}
}
