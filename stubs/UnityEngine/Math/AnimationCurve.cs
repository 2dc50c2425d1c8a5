// Stand-in for the Unity engine: AnimationCurve evaluates its keys by Hermite interpolation; Gradient blends its keys.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WeightedMode
	{
		None = 0,
		In = 1,
		Out = 2,
		Both = 3
	}

	[Serializable]
	public struct Keyframe
	{
		public float time;
		public float value;
		public float inTangent;
		public float outTangent;
		public float inWeight;
		public float outWeight;
		public WeightedMode weightedMode;

		public Keyframe(float time, float value)
		{
			this.time = time;
			this.value = value;
			inTangent = 0f;
			outTangent = 0f;
			inWeight = 1f / 3f;
			outWeight = 1f / 3f;
			weightedMode = WeightedMode.None;
		}

		public Keyframe(float time, float value, float inTangent, float outTangent)
		{
			this.time = time;
			this.value = value;
			this.inTangent = inTangent;
			this.outTangent = outTangent;
			inWeight = 1f / 3f;
			outWeight = 1f / 3f;
			weightedMode = WeightedMode.None;
		}

		public Keyframe(float time, float value, float inTangent, float outTangent, float inWeight, float outWeight)
		{
			this.time = time;
			this.value = value;
			this.inTangent = inTangent;
			this.outTangent = outTangent;
			this.inWeight = inWeight;
			this.outWeight = outWeight;
			weightedMode = WeightedMode.None;
		}
	}

	[Serializable]
	public class AnimationCurve : IEquatable<AnimationCurve>
	{
		private List<Keyframe> keyList = new List<Keyframe>();

		public WrapMode preWrapMode = WrapMode.ClampForever;
		public WrapMode postWrapMode = WrapMode.ClampForever;

		public AnimationCurve()
		{
		}

		public AnimationCurve(params Keyframe[] keys)
		{
			this.keys = keys;
		}

		public Keyframe[] keys
		{
			get { return keyList.ToArray(); }
			set
			{
				keyList = new List<Keyframe>(value ?? new Keyframe[0]);
				keyList.Sort((a, b) => a.time.CompareTo(b.time));
			}
		}

		public int length { get { return keyList.Count; } }

		public Keyframe this[int index] { get { return keyList[index]; } }

		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			if (timeStart == timeEnd)
			{
				return new AnimationCurve(new Keyframe(timeStart, valueStart));
			}
			float slope = (valueEnd - valueStart) / (timeEnd - timeStart);
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, slope), new Keyframe(timeEnd, valueEnd, slope, 0f));
		}

		public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			if (timeStart == timeEnd)
			{
				return new AnimationCurve(new Keyframe(timeStart, valueStart));
			}
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, 0f), new Keyframe(timeEnd, valueEnd, 0f, 0f));
		}

		public static AnimationCurve Constant(float timeStart, float timeEnd, float value)
		{
			return Linear(timeStart, value, timeEnd, value);
		}

		public int AddKey(float time, float value)
		{
			int index = AddKey(new Keyframe(time, value));
			if (index >= 0)
			{
				SmoothTangents(index, 0f);
			}
			return index;
		}

		/// <summary>Index of the new key, or -1 when a key already stands at that time.</summary>
		public int AddKey(Keyframe key)
		{
			for (int i = 0; i < keyList.Count; i++)
			{
				if (keyList[i].time == key.time)
				{
					return -1;
				}
				if (keyList[i].time > key.time)
				{
					keyList.Insert(i, key);
					return i;
				}
			}
			keyList.Add(key);
			return keyList.Count - 1;
		}

		public int MoveKey(int index, Keyframe key)
		{
			keyList.RemoveAt(index);
			int result = AddKey(key);
			return result;
		}

		public void RemoveKey(int index)
		{
			keyList.RemoveAt(index);
		}

		public void ClearKeys()
		{
			keyList.Clear();
		}

		/// <summary>
		/// The weight argument is ignored in this stub, unlike Unity, which uses it to set the
		/// smoothed tangents. Every key gets the slope from its left neighbour to its right
		/// neighbour, and an end key gets a slope of 0.
		/// </summary>
		public void SmoothTangents(int index, float weight)
		{
			Keyframe k = keyList[index];
			float slope = 0f;
			if (index > 0 && index < keyList.Count - 1)
			{
				Keyframe prev = keyList[index - 1];
				Keyframe next = keyList[index + 1];
				if (next.time != prev.time)
				{
					slope = (next.value - prev.value) / (next.time - prev.time);
				}
			}
			k.inTangent = slope;
			k.outTangent = slope;
			keyList[index] = k;
		}

		private static float WrapTime(float time, float start, float end, WrapMode mode)
		{
			float span = end - start;
			switch (mode)
			{
				case WrapMode.Loop:
					return start + Mathf.Repeat(time - start, span);
				case WrapMode.PingPong:
					return start + Mathf.PingPong(time - start, span);
				default:
					return Mathf.Clamp(time, start, end);
			}
		}

		public float Evaluate(float time)
		{
			int count = keyList.Count;
			if (count == 0)
			{
				return 0f;
			}
			if (count == 1)
			{
				return keyList[0].value;
			}
			float start = keyList[0].time;
			float end = keyList[count - 1].time;
			if (time < start)
			{
				time = WrapTime(time, start, end, preWrapMode);
			}
			else if (time > end)
			{
				time = WrapTime(time, start, end, postWrapMode);
			}
			int i = 0;
			while (i < count - 2 && time >= keyList[i + 1].time)
			{
				i++;
			}
			Keyframe k0 = keyList[i];
			Keyframe k1 = keyList[i + 1];
			float dt = k1.time - k0.time;
			if (dt <= 0f)
			{
				return k1.value;
			}
			if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent))
			{
				return time >= k1.time ? k1.value : k0.value;
			}
			// Evaluate ignores inWeight, outWeight and weightedMode in this stub, so every segment
			// is an unweighted cubic Hermite. Unity uses the weights for keys whose weightedMode
			// is set.
			float s = (time - k0.time) / dt;
			float s2 = s * s;
			float s3 = s2 * s;
			float h00 = 2f * s3 - 3f * s2 + 1f;
			float h10 = s3 - 2f * s2 + s;
			float h01 = -2f * s3 + 3f * s2;
			float h11 = s3 - s2;
			return h00 * k0.value + h10 * dt * k0.outTangent + h01 * k1.value + h11 * dt * k1.inTangent;
		}

		public bool Equals(AnimationCurve other)
		{
			if (other == null)
			{
				return false;
			}
			if (ReferenceEquals(this, other))
			{
				return true;
			}
			if (preWrapMode != other.preWrapMode || postWrapMode != other.postWrapMode || keyList.Count != other.keyList.Count)
			{
				return false;
			}
			for (int i = 0; i < keyList.Count; i++)
			{
				if (!keyList[i].Equals(other.keyList[i]))
				{
					return false;
				}
			}
			return true;
		}

		public override bool Equals(object o)
		{
			return Equals(o as AnimationCurve);
		}

		public override int GetHashCode()
		{
			return keyList.Count;
		}
	}

	public enum GradientMode
	{
		Blend = 0,
		Fixed = 1
	}

	[Serializable]
	public struct GradientColorKey
	{
		public Color color;
		public float time;

		public GradientColorKey(Color col, float time)
		{
			color = col;
			this.time = time;
		}
	}

	[Serializable]
	public struct GradientAlphaKey
	{
		public float alpha;
		public float time;

		public GradientAlphaKey(float alpha, float time)
		{
			this.alpha = alpha;
			this.time = time;
		}
	}

	[Serializable]
	public class Gradient : IEquatable<Gradient>
	{
		private GradientColorKey[] colorKeyArray = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
		private GradientAlphaKey[] alphaKeyArray = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

		public GradientMode mode = GradientMode.Blend;

		public GradientColorKey[] colorKeys
		{
			get { return (GradientColorKey[])colorKeyArray.Clone(); }
			set
			{
				colorKeyArray = (GradientColorKey[])(value ?? new GradientColorKey[0]).Clone();
				Array.Sort(colorKeyArray, (a, b) => a.time.CompareTo(b.time));
			}
		}

		public GradientAlphaKey[] alphaKeys
		{
			get { return (GradientAlphaKey[])alphaKeyArray.Clone(); }
			set
			{
				alphaKeyArray = (GradientAlphaKey[])(value ?? new GradientAlphaKey[0]).Clone();
				Array.Sort(alphaKeyArray, (a, b) => a.time.CompareTo(b.time));
			}
		}

		public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
		{
			this.colorKeys = colorKeys;
			this.alphaKeys = alphaKeys;
		}

		public Color Evaluate(float time)
		{
			Color c = Color.white;
			int n = colorKeyArray.Length;
			if (n > 0)
			{
				c = colorKeyArray[n - 1].color;
				if (time <= colorKeyArray[0].time)
				{
					c = colorKeyArray[0].color;
				}
				else
				{
					for (int i = 1; i < n; i++)
					{
						if (time <= colorKeyArray[i].time)
						{
							GradientColorKey a = colorKeyArray[i - 1];
							GradientColorKey b = colorKeyArray[i];
							c = mode == GradientMode.Fixed ? b.color : Color.Lerp(a.color, b.color, Mathf.InverseLerp(a.time, b.time, time));
							break;
						}
					}
				}
			}
			float alpha = 1f;
			int m = alphaKeyArray.Length;
			if (m > 0)
			{
				alpha = alphaKeyArray[m - 1].alpha;
				if (time <= alphaKeyArray[0].time)
				{
					alpha = alphaKeyArray[0].alpha;
				}
				else
				{
					for (int i = 1; i < m; i++)
					{
						if (time <= alphaKeyArray[i].time)
						{
							GradientAlphaKey a = alphaKeyArray[i - 1];
							GradientAlphaKey b = alphaKeyArray[i];
							alpha = mode == GradientMode.Fixed ? b.alpha : Mathf.Lerp(a.alpha, b.alpha, Mathf.InverseLerp(a.time, b.time, time));
							break;
						}
					}
				}
			}
			c.a = alpha;
			return c;
		}

		public bool Equals(Gradient other)
		{
			if (other == null)
			{
				return false;
			}
			if (mode != other.mode || colorKeyArray.Length != other.colorKeyArray.Length || alphaKeyArray.Length != other.alphaKeyArray.Length)
			{
				return false;
			}
			for (int i = 0; i < colorKeyArray.Length; i++)
			{
				if (!colorKeyArray[i].Equals(other.colorKeyArray[i]))
				{
					return false;
				}
			}
			for (int i = 0; i < alphaKeyArray.Length; i++)
			{
				if (!alphaKeyArray[i].Equals(other.alphaKeyArray[i]))
				{
					return false;
				}
			}
			return true;
		}

		public override bool Equals(object o)
		{
			return Equals(o as Gradient);
		}

		public override int GetHashCode()
		{
			return colorKeyArray.Length ^ (alphaKeyArray.Length << 4);
		}
	}
}
