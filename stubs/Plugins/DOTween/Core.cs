// Stand-in for DOTween (DG.Tweening.Core, .Plugins.Options): value tweens and how each value type interpolates.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Core.PathCore;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening.Core
{
	public delegate T DOGetter<out T>();

	public delegate void DOSetter<in T>(T pNewValue);

	/// <summary>
	/// A tween of one value: reads the start with the getter when it starts, writes each frame with the setter.
	/// T1 is the value type, T2 the type the tween interpolates (e.g. euler angles for a rotation).
	/// </summary>
	public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct, IPlugOptions
	{
		public T2 startValue;
		public T2 endValue;
		public T2 changeValue;
		public TPlugOptions plugOptions;
		public DOGetter<T1> getter;
		public DOSetter<T1> setter;
		internal TweenPlugin<T1, T2, TPlugOptions> plugin;
		private bool startFixed;

		internal TweenerCore(DOGetter<T1> getter, DOSetter<T1> setter, T2 endValue, float duration, TweenPlugin<T1, T2, TPlugOptions> plugin)
		{
			this.getter = getter;
			this.setter = setter;
			this.endValue = endValue;
			this.duration = duration;
			this.plugin = plugin;
		}

		internal override void Startup()
		{
			if (!startFixed)
			{
				startValue = plugin.ToStart(this, getter());
				if (isRelative)
				{
					endValue = plugin.Add(startValue, endValue);
				}
			}
			changeValue = plugin.Change(startValue, endValue);
			if (isSpeedBased && duration > 0f)
			{
				duration = plugin.Distance(startValue, endValue) / duration;
			}
		}

		/// <summary>Runs from the given value to the current one; sets the given value at once.</summary>
		internal void SetFrom(bool relative)
		{
			T2 current = plugin.ToStart(this, getter());
			startValue = relative ? plugin.Add(current, endValue) : endValue;
			endValue = current;
			changeValue = plugin.Change(startValue, endValue);
			startFixed = true;
			isFrom = true;
			setter(plugin.Evaluate(this, startValue, endValue, 0f));
		}

		/// <summary>Fixes the start value instead of reading it when the tween starts.</summary>
		internal void SetStart(T2 value)
		{
			startValue = value;
			startFixed = true;
		}

		internal override void Apply(int loopIndex, float loopPosition, bool fireCallbacks)
		{
			float eased = EasedPosition(loopIndex, loopPosition);
			T2 from = startValue;
			T2 to = endValue;
			if (loopType == LoopType.Incremental && loopIndex > 0)
			{
				from = plugin.Shift(startValue, changeValue, loopIndex);
				to = plugin.Shift(endValue, changeValue, loopIndex);
			}
			setter(plugin.Evaluate(this, from, to, eased));
		}
	}

	/// <summary>How one value type reads its start, adds, and interpolates.</summary>
	internal abstract class TweenPlugin<T1, T2, TOpts> where TOpts : struct, IPlugOptions
	{
		internal abstract T2 ToStart(TweenerCore<T1, T2, TOpts> t, T1 value);

		internal abstract T2 Add(T2 a, T2 b);

		internal virtual T2 Change(T2 start, T2 end)
		{
			return end;
		}

		internal virtual T2 Shift(T2 value, T2 change, int times)
		{
			return value;
		}

		internal virtual float Distance(T2 start, T2 end)
		{
			return 1f;
		}

		internal abstract T1 Evaluate(TweenerCore<T1, T2, TOpts> t, T2 start, T2 end, float eased);
	}

	internal sealed class FloatPlugin : TweenPlugin<float, float, FloatOptions>
	{
		internal static readonly FloatPlugin Instance = new FloatPlugin();

		internal override float ToStart(TweenerCore<float, float, FloatOptions> t, float value) => value;

		internal override float Add(float a, float b) => a + b;

		internal override float Change(float start, float end) => end - start;

		internal override float Shift(float value, float change, int times) => value + change * times;

		internal override float Distance(float start, float end) => Math.Abs(end - start);

		internal override float Evaluate(TweenerCore<float, float, FloatOptions> t, float start, float end, float eased)
		{
			float value = start + (end - start) * eased;
			return t.plugOptions.snapping ? (float)Math.Round(value) : value;
		}
	}

	internal sealed class IntPlugin : TweenPlugin<int, int, NoOptions>
	{
		internal static readonly IntPlugin Instance = new IntPlugin();

		internal override int ToStart(TweenerCore<int, int, NoOptions> t, int value) => value;

		internal override int Add(int a, int b) => a + b;

		internal override int Change(int start, int end) => end - start;

		internal override int Shift(int value, int change, int times) => value + change * times;

		internal override float Distance(int start, int end) => Math.Abs(end - start);

		internal override int Evaluate(TweenerCore<int, int, NoOptions> t, int start, int end, float eased)
		{
			return (int)Math.Round(start + (end - start) * (double)eased);
		}
	}

	internal sealed class Vector2Plugin : TweenPlugin<Vector2, Vector2, VectorOptions>
	{
		internal static readonly Vector2Plugin Instance = new Vector2Plugin();

		internal override Vector2 ToStart(TweenerCore<Vector2, Vector2, VectorOptions> t, Vector2 value) => value;

		internal override Vector2 Add(Vector2 a, Vector2 b) => a + b;

		internal override Vector2 Change(Vector2 start, Vector2 end) => end - start;

		internal override Vector2 Shift(Vector2 value, Vector2 change, int times) => value + change * times;

		internal override float Distance(Vector2 start, Vector2 end) => (end - start).magnitude;

		internal override Vector2 Evaluate(TweenerCore<Vector2, Vector2, VectorOptions> t, Vector2 start, Vector2 end, float eased)
		{
			Vector2 value = Vector2.LerpUnclamped(start, end, eased);
			AxisConstraint axis = t.plugOptions.axisConstraint;
			if (axis != AxisConstraint.None)
			{
				Vector2 current = t.getter();
				if (axis == AxisConstraint.X)
				{
					current.x = value.x;
				}
				else if (axis == AxisConstraint.Y)
				{
					current.y = value.y;
				}
				value = current;
			}
			if (t.plugOptions.snapping)
			{
				value = new Vector2((float)Math.Round(value.x), (float)Math.Round(value.y));
			}
			return value;
		}
	}

	internal sealed class Vector3Plugin : TweenPlugin<Vector3, Vector3, VectorOptions>
	{
		internal static readonly Vector3Plugin Instance = new Vector3Plugin();

		internal override Vector3 ToStart(TweenerCore<Vector3, Vector3, VectorOptions> t, Vector3 value) => value;

		internal override Vector3 Add(Vector3 a, Vector3 b) => a + b;

		internal override Vector3 Change(Vector3 start, Vector3 end) => end - start;

		internal override Vector3 Shift(Vector3 value, Vector3 change, int times) => value + change * times;

		internal override float Distance(Vector3 start, Vector3 end) => (end - start).magnitude;

		internal override Vector3 Evaluate(TweenerCore<Vector3, Vector3, VectorOptions> t, Vector3 start, Vector3 end, float eased)
		{
			Vector3 value = Vector3.LerpUnclamped(start, end, eased);
			AxisConstraint axis = t.plugOptions.axisConstraint;
			if (axis != AxisConstraint.None)
			{
				Vector3 current = t.getter();
				if (axis == AxisConstraint.X)
				{
					current.x = value.x;
				}
				else if (axis == AxisConstraint.Y)
				{
					current.y = value.y;
				}
				else if (axis == AxisConstraint.Z)
				{
					current.z = value.z;
				}
				value = current;
			}
			if (t.plugOptions.snapping)
			{
				value = new Vector3((float)Math.Round(value.x), (float)Math.Round(value.y), (float)Math.Round(value.z));
			}
			return value;
		}
	}

	internal sealed class Vector4Plugin : TweenPlugin<Vector4, Vector4, VectorOptions>
	{
		internal static readonly Vector4Plugin Instance = new Vector4Plugin();

		internal override Vector4 ToStart(TweenerCore<Vector4, Vector4, VectorOptions> t, Vector4 value) => value;

		internal override Vector4 Add(Vector4 a, Vector4 b) => a + b;

		internal override Vector4 Change(Vector4 start, Vector4 end) => end - start;

		internal override Vector4 Shift(Vector4 value, Vector4 change, int times) => value + change * times;

		/// <summary>
		/// axisConstraint and snapping are ignored for Vector4 in this stub, unlike DOTween, which
		/// applies both.
		/// </summary>
		internal override Vector4 Evaluate(TweenerCore<Vector4, Vector4, VectorOptions> t, Vector4 start, Vector4 end, float eased)
		{
			return start + (end - start) * eased;
		}
	}

	internal sealed class ColorPlugin : TweenPlugin<Color, Color, ColorOptions>
	{
		internal static readonly ColorPlugin Instance = new ColorPlugin();

		internal override Color ToStart(TweenerCore<Color, Color, ColorOptions> t, Color value) => value;

		internal override Color Add(Color a, Color b) => a + b;

		internal override Color Change(Color start, Color end) => end - start;

		internal override Color Shift(Color value, Color change, int times) => value + change * times;

		internal override Color Evaluate(TweenerCore<Color, Color, ColorOptions> t, Color start, Color end, float eased)
		{
			if (t.plugOptions.alphaOnly)
			{
				// Only the alpha runs; the colour itself stays as whoever else sets it.
				Color current = t.getter();
				current.a = start.a + (end.a - start.a) * eased;
				return current;
			}
			return Color.LerpUnclamped(start, end, eased);
		}
	}

	/// <summary>Rotations given as euler angles (DORotate, DOTween.To with a Vector3 end).</summary>
	internal sealed class EulerRotationPlugin : TweenPlugin<Quaternion, Vector3, QuaternionOptions>
	{
		internal static readonly EulerRotationPlugin Instance = new EulerRotationPlugin();

		internal override Vector3 ToStart(TweenerCore<Quaternion, Vector3, QuaternionOptions> t, Quaternion value)
		{
			t.plugOptions.startRotation = value;
			return value.eulerAngles;
		}

		internal override Vector3 Add(Vector3 a, Vector3 b) => a + b;

		internal override Vector3 Change(Vector3 start, Vector3 end) => end - start;

		internal override Quaternion Evaluate(TweenerCore<Quaternion, Vector3, QuaternionOptions> t, Vector3 start, Vector3 end, float eased)
		{
			switch (t.plugOptions.rotateMode)
			{
				case RotateMode.WorldAxisAdd:
					return Quaternion.Euler(end * eased) * t.plugOptions.startRotation;
				case RotateMode.LocalAxisAdd:
					return t.plugOptions.startRotation * Quaternion.Euler(end * eased);
				case RotateMode.FastBeyond360:
					return Quaternion.Euler(Vector3.LerpUnclamped(start, end, eased));
				default:
					// The shortest way round on each axis.
					Vector3 change = end - start;
					change.x = ShortestAngle(change.x);
					change.y = ShortestAngle(change.y);
					change.z = ShortestAngle(change.z);
					return Quaternion.Euler(start + change * eased);
			}
		}

		private static float ShortestAngle(float angle)
		{
			angle %= 360f;
			if (angle > 180f)
			{
				angle -= 360f;
			}
			else if (angle < -180f)
			{
				angle += 360f;
			}
			return angle;
		}
	}

	/// <summary>Rotations given as quaternions (DORotateQuaternion): spherical interpolation.</summary>
	internal sealed class QuaternionPlugin : TweenPlugin<Quaternion, Quaternion, NoOptions>
	{
		internal static readonly QuaternionPlugin Instance = new QuaternionPlugin();

		internal override Quaternion ToStart(TweenerCore<Quaternion, Quaternion, NoOptions> t, Quaternion value) => value;

		internal override Quaternion Add(Quaternion a, Quaternion b) => a * b;

		internal override Quaternion Evaluate(TweenerCore<Quaternion, Quaternion, NoOptions> t, Quaternion start, Quaternion end, float eased)
		{
			return Quaternion.SlerpUnclamped(start, end, eased);
		}
	}

	/// <summary>Text written over the old one letter by letter; a rich text tag is written whole.</summary>
	internal sealed class StringPlugin : TweenPlugin<string, string, StringOptions>
	{
		internal static readonly StringPlugin Instance = new StringPlugin();

		internal override string ToStart(TweenerCore<string, string, StringOptions> t, string value) => value ?? string.Empty;

		internal override string Add(string a, string b) => a + b;

		/// <summary>
		/// scrambleMode is never read here, so a scrambled text tween writes plain text. DOTween
		/// instead fills the unwritten part with random characters.
		/// </summary>
		internal override string Evaluate(TweenerCore<string, string, StringOptions> t, string start, string end, float eased)
		{
			end = end ?? string.Empty;
			start = start ?? string.Empty;
			int count = (int)Math.Round(end.Length * Math.Min(Math.Max(eased, 0f), 1f));
			if (t.plugOptions.richTextEnabled)
			{
				int open = end.LastIndexOf('<', Math.Max(count - 1, 0));
				if (count > 0 && open >= 0 && end.IndexOf('>', open) >= count)
				{
					count = end.IndexOf('>', open) + 1;
				}
			}
			// The old text's rest shrinks while the new one is written, so the end value is exact.
			string head = end.Substring(0, count);
			int total = (int)Math.Round(start.Length + (end.Length - start.Length) * Math.Min(Math.Max(eased, 0f), 1f));
			int rest = Math.Min(start.Length - Math.Min(count, start.Length), total - count);
			return rest > 0 ? head + start.Substring(count, rest) : head;
		}
	}

	/// <summary>Punch and shake: the value swings around its start and comes back to it at the end.</summary>
	internal sealed class VibratePlugin : TweenPlugin<Vector3, Vector3, Vector3ArrayOptions>
	{
		internal static readonly VibratePlugin Instance = new VibratePlugin();

		internal override Vector3 ToStart(TweenerCore<Vector3, Vector3, Vector3ArrayOptions> t, Vector3 value) => value;

		internal override Vector3 Add(Vector3 a, Vector3 b) => a + b;

		internal override Vector3 Change(Vector3 start, Vector3 end) => end;

		internal override Vector3 Evaluate(TweenerCore<Vector3, Vector3, Vector3ArrayOptions> t, Vector3 start, Vector3 strength, float eased)
		{
			Vector3ArrayOptions o = t.plugOptions;
			if (eased >= 1f)
			{
				return start;
			}
			Vector3 offset;
			if (o.isShake)
			{
				int step = (int)(eased * Math.Max(o.vibrato, 1));
				System.Random random = new System.Random(o.seed + step * 7919);
				Vector3 direction = new Vector3((float)random.NextDouble() * 2f - 1f, (float)random.NextDouble() * 2f - 1f, (float)random.NextDouble() * 2f - 1f);
				if (o.ignoreZ)
				{
					direction.z = 0f;
				}
				float fade = o.fadeOut ? 1f - eased : 1f;
				offset = Vector3.Scale(direction, strength) * fade;
			}
			else
			{
				float wave = (float)Math.Sin(eased * Math.Max(o.vibrato, 1) * Math.PI);
				if (wave < 0f)
				{
					wave *= o.elasticity;
				}
				offset = strength * (wave * (1f - eased));
			}
			Vector3 value = start + offset;
			if (o.snapping)
			{
				value = new Vector3((float)Math.Round(value.x), (float)Math.Round(value.y), (float)Math.Round(value.z));
			}
			return value;
		}
	}

	/// <summary>Moves along waypoints from the current position, at even speed along the path.</summary>
	internal sealed class PathPlugin : TweenPlugin<Vector3, Path, PathOptions>
	{
		internal static readonly PathPlugin Instance = new PathPlugin();

		internal override Path ToStart(TweenerCore<Vector3, Path, PathOptions> t, Vector3 value)
		{
			t.endValue.Build(value, t.isRelative);
			return t.endValue;
		}

		internal override Path Add(Path a, Path b) => b;

		internal override Vector3 Evaluate(TweenerCore<Vector3, Path, PathOptions> t, Path start, Path path, float eased)
		{
			Vector3 position = path.PointAt(eased);
			int waypoint = path.WaypointAt(eased);
			if (waypoint != t.plugOptions.lastWaypoint)
			{
				t.plugOptions.lastWaypoint = waypoint;
				if (t.onWaypointChange != null)
				{
					t.onWaypointChange(waypoint);
				}
			}
			Transform transform = t.target as Transform;
			PathOptions o = t.plugOptions;
			if (transform != null && (o.hasLookAtPosition || o.lookAtTransform != null || o.lookAhead > 0f))
			{
				Vector3 look;
				if (o.lookAtTransform != null)
				{
					look = o.lookAtTransform.position;
				}
				else if (o.hasLookAtPosition)
				{
					look = o.lookAtPosition;
				}
				else
				{
					look = path.PointAt(Math.Min(eased + o.lookAhead, 1f));
				}
				Vector3 direction = look - position;
				if (direction.sqrMagnitude > 1e-8f)
				{
					transform.rotation = Quaternion.LookRotation(direction, Vector3.up);
				}
			}
			return position;
		}
	}
}

namespace DG.Tweening.Plugins.Core.PathCore
{
	/// <summary>Waypoints of a path tween; Linear or Catmull-Rom, measured so that t runs at even speed.</summary>
	public class Path
	{
		private readonly PathType type;
		private readonly Vector3[] waypoints;
		private Vector3[] points;
		private float[] lengths;
		private float length;
		private const int Samples = 20;

		internal Path(PathType type, Vector3[] waypoints)
		{
			this.type = type;
			this.waypoints = waypoints ?? new Vector3[0];
		}

		internal void Build(Vector3 start, bool relative)
		{
			points = new Vector3[waypoints.Length + 1];
			points[0] = start;
			for (int i = 0; i < waypoints.Length; i++)
			{
				points[i + 1] = relative ? start + waypoints[i] : waypoints[i];
			}
			int segments = points.Length - 1;
			lengths = new float[segments * Samples + 1];
			Vector3 previous = points[0];
			for (int i = 1; i < lengths.Length; i++)
			{
				Vector3 p = Raw((float)i / (lengths.Length - 1));
				lengths[i] = lengths[i - 1] + (p - previous).magnitude;
				previous = p;
			}
			length = lengths[lengths.Length - 1];
		}

		internal Vector3 PointAt(float t)
		{
			if (points == null || points.Length == 1)
			{
				return points == null ? Vector3.zero : points[0];
			}
			if (length <= 0f)
			{
				return Raw(t);
			}
			float wanted = Math.Min(Math.Max(t, 0f), 1f) * length;
			int index = Array.BinarySearch(lengths, wanted);
			if (index >= 0)
			{
				return Raw((float)index / (lengths.Length - 1));
			}
			index = ~index;
			float a = lengths[index - 1];
			float b = lengths[index];
			float f = b > a ? (wanted - a) / (b - a) : 0f;
			return Raw((index - 1 + f) / (lengths.Length - 1));
		}

		/// <summary>The index of the last point reached at t (0 is the start, 1 the first waypoint...).</summary>
		internal int WaypointAt(float t)
		{
			if (points == null || points.Length < 2)
			{
				return 0;
			}
			float wanted = Math.Min(Math.Max(t, 0f), 1f) * length;
			int index = 0;
			for (int i = 1; i < points.Length; i++)
			{
				if (lengths[i * Samples] <= wanted + 1e-5f)
				{
					index = i;
				}
			}
			return index;
		}

		/// <summary>The point at t, where each segment takes an equal share of t.</summary>
		private Vector3 Raw(float t)
		{
			int segments = points.Length - 1;
			float scaled = Math.Min(Math.Max(t, 0f), 1f) * segments;
			int i = Math.Min((int)scaled, segments - 1);
			float u = scaled - i;
			Vector3 p1 = points[i];
			Vector3 p2 = points[i + 1];
			if (type == PathType.Linear)
			{
				return Vector3.LerpUnclamped(p1, p2, u);
			}
			Vector3 p0 = i > 0 ? points[i - 1] : p1;
			Vector3 p3 = i + 2 < points.Length ? points[i + 2] : p2;
			float u2 = u * u;
			float u3 = u2 * u;
			return 0.5f * ((2f * p1) + (-p0 + p2) * u + (2f * p0 - 5f * p1 + 4f * p2 - p3) * u2 + (-p0 + 3f * p1 - 3f * p2 + p3) * u3);
		}
	}
}

namespace DG.Tweening.Plugins.Options
{
	public interface IPlugOptions
	{
		void Reset();
	}

	public struct NoOptions : IPlugOptions
	{
		public void Reset()
		{
		}
	}

	public struct FloatOptions : IPlugOptions
	{
		public bool snapping;

		public void Reset()
		{
			snapping = false;
		}
	}

	public struct VectorOptions : IPlugOptions
	{
		public AxisConstraint axisConstraint;
		public bool snapping;

		public void Reset()
		{
			axisConstraint = AxisConstraint.None;
			snapping = false;
		}
	}

	public struct ColorOptions : IPlugOptions
	{
		public bool alphaOnly;

		public void Reset()
		{
			alphaOnly = false;
		}
	}

	public struct QuaternionOptions : IPlugOptions
	{
		public RotateMode rotateMode;
		public AxisConstraint axisConstraint;
		public Vector3 up;
		internal Quaternion startRotation;

		public void Reset()
		{
			rotateMode = RotateMode.Fast;
			axisConstraint = AxisConstraint.None;
			up = Vector3.zero;
		}
	}

	public struct StringOptions : IPlugOptions
	{
		public bool richTextEnabled;
		public ScrambleMode scrambleMode;

		public void Reset()
		{
			richTextEnabled = false;
			scrambleMode = ScrambleMode.None;
		}
	}

	public struct Vector3ArrayOptions : IPlugOptions
	{
		public AxisConstraint axisConstraint;
		public bool snapping;
		internal bool isShake;
		internal bool fadeOut;
		internal bool ignoreZ;
		internal int vibrato;
		internal float elasticity;
		internal int seed;

		public void Reset()
		{
			axisConstraint = AxisConstraint.None;
			snapping = false;
		}
	}

	public struct PathOptions : IPlugOptions
	{
		public PathMode mode;
		internal bool hasLookAtPosition;
		internal Vector3 lookAtPosition;
		internal Transform lookAtTransform;
		internal float lookAhead;
		internal int lastWaypoint;

		public void Reset()
		{
			lastWaypoint = 0;
			mode = PathMode.Ignore;
			hasLookAtPosition = false;
			lookAtTransform = null;
			lookAhead = 0f;
		}
	}
}
