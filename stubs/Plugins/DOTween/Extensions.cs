// Stand-in for DOTween (DG.Tweening): the chained settings of tweens and sequences, and their controls.
using System;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Core.PathCore;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
	public static class TweenSettingsExtensions
	{
		public static T SetEase<T>(this T t, Ease ease) where T : Tween
		{
			t.easeType = ease;
			t.easeCurve = null;
			t.easeFunction = null;
			return t;
		}

		public static T SetEase<T>(this T t, Ease ease, float overshootOrAmplitude) where T : Tween
		{
			t.SetEase(ease);
			t.easeOvershootOrAmplitude = overshootOrAmplitude;
			return t;
		}

		public static T SetEase<T>(this T t, Ease ease, float amplitude, float period) where T : Tween
		{
			t.SetEase(ease);
			t.easeOvershootOrAmplitude = amplitude;
			t.easePeriod = period;
			return t;
		}

		public static T SetEase<T>(this T t, AnimationCurve animCurve) where T : Tween
		{
			t.easeCurve = animCurve;
			t.easeFunction = null;
			return t;
		}

		public static T SetEase<T>(this T t, EaseFunction customEase) where T : Tween
		{
			t.easeFunction = customEase;
			t.easeCurve = null;
			return t;
		}

		public static T SetLoops<T>(this T t, int loops) where T : Tween
		{
			t.loops = loops == 0 ? 1 : loops < 0 ? -1 : loops;
			return t;
		}

		public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
		{
			t.SetLoops(loops);
			t.loopType = loopType;
			return t;
		}

		public static T SetDelay<T>(this T t, float delay) where T : Tween
		{
			t.delay = Math.Max(delay, 0f);
			return t;
		}

		public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween
		{
			t.isRelative = isRelative;
			return t;
		}

		public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion = true) where T : Tween
		{
			t.autoKill = autoKillOnCompletion;
			return t;
		}

		public static T SetSpeedBased<T>(this T t, bool isSpeedBased = true) where T : Tween
		{
			t.isSpeedBased = isSpeedBased;
			return t;
		}

		public static T SetId<T>(this T t, object objectId) where T : Tween
		{
			t.id = objectId;
			return t;
		}

		public static T SetTarget<T>(this T t, object target) where T : Tween
		{
			t.target = target;
			return t;
		}

		/// <summary>isIndependentUpdate: the tween runs on unscaled time (ignores Time.timeScale).</summary>
		public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
		{
			t.isIndependentUpdate = isIndependentUpdate;
			return t;
		}

		public static T SetUpdate<T>(this T t, UpdateType updateType, bool isIndependentUpdate = false) where T : Tween
		{
			t.updateType = updateType;
			t.isIndependentUpdate = isIndependentUpdate;
			return t;
		}

		public static T OnStart<T>(this T t, TweenCallback action) where T : Tween
		{
			t.onStart = action;
			return t;
		}

		public static T OnPlay<T>(this T t, TweenCallback action) where T : Tween
		{
			t.onPlay = action;
			return t;
		}

		public static T OnPause<T>(this T t, TweenCallback action) where T : Tween
		{
			t.onPause = action;
			return t;
		}

		public static T OnRewind<T>(this T t, TweenCallback action) where T : Tween
		{
			t.onRewind = action;
			return t;
		}

		public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween
		{
			t.onUpdate = action;
			return t;
		}

		public static T OnStepComplete<T>(this T t, TweenCallback action) where T : Tween
		{
			t.onStepComplete = action;
			return t;
		}

		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
		{
			t.onComplete = action;
			return t;
		}

		/// <summary>For path tweens: called with the index of each waypoint reached (0 is the start).</summary>
		public static T OnWaypointChange<T>(this T t, TweenCallback<int> action) where T : Tween
		{
			t.onWaypointChange = action;
			return t;
		}

		public static T OnKill<T>(this T t, TweenCallback action) where T : Tween
		{
			t.onKill = action;
			return t;
		}

		/// <summary>The tween runs from endValue (or current + endValue when relative) to the current value, which it leaves at once.</summary>
		public static TweenerCore<T1, T2, TPlugOptions> From<T1, T2, TPlugOptions>(this TweenerCore<T1, T2, TPlugOptions> t, bool isRelative = false) where TPlugOptions : struct, IPlugOptions
		{
			t.SetFrom(isRelative);
			return t;
		}

		/// <summary>
		/// setImmediately is not read here; in DOTween, false leaves the target alone until the
		/// tween starts instead of setting it to the from value at once.
		/// </summary>
		public static TweenerCore<T1, T2, TPlugOptions> From<T1, T2, TPlugOptions>(this TweenerCore<T1, T2, TPlugOptions> t, T2 fromValue, bool setImmediately = true, bool isRelative = false) where TPlugOptions : struct, IPlugOptions
		{
			T2 end = t.endValue;
			t.endValue = fromValue;
			t.SetFrom(isRelative);
			t.endValue = end;
			t.changeValue = t.plugin.Change(t.startValue, end);
			return t;
		}

		/// <summary>true: the shortest way round (Fast); false: the euler angles run as given (FastBeyond360).</summary>
		public static TweenerCore<Quaternion, Vector3, QuaternionOptions> SetOptions(this TweenerCore<Quaternion, Vector3, QuaternionOptions> t, bool useShortest360Route = true)
		{
			t.plugOptions.rotateMode = useShortest360Route ? RotateMode.Fast : RotateMode.FastBeyond360;
			return t;
		}

		public static TweenerCore<float, float, FloatOptions> SetOptions(this TweenerCore<float, float, FloatOptions> t, bool snapping)
		{
			t.plugOptions.snapping = snapping;
			return t;
		}

		public static TweenerCore<Vector3, Vector3, VectorOptions> SetOptions(this TweenerCore<Vector3, Vector3, VectorOptions> t, bool snapping)
		{
			t.plugOptions.snapping = snapping;
			return t;
		}

		public static TweenerCore<Vector3, Path, PathOptions> SetLookAt(this TweenerCore<Vector3, Path, PathOptions> t, Transform lookAtTransform)
		{
			t.plugOptions.lookAtTransform = lookAtTransform;
			return t;
		}

		public static TweenerCore<Vector3, Path, PathOptions> SetLookAt(this TweenerCore<Vector3, Path, PathOptions> t, Vector3 lookAtPosition)
		{
			t.plugOptions.hasLookAtPosition = true;
			t.plugOptions.lookAtPosition = lookAtPosition;
			return t;
		}

		public static TweenerCore<Vector3, Path, PathOptions> SetLookAt(this TweenerCore<Vector3, Path, PathOptions> t, float lookAhead)
		{
			t.plugOptions.lookAhead = Math.Max(lookAhead, 0.0001f);
			return t;
		}

		public static Sequence Append(this Sequence s, Tween t)
		{
			s.LastAppendStart = s.duration;
			return s.AddTween(s.duration, t);
		}

		public static Sequence Prepend(this Sequence s, Tween t)
		{
			float length = t == null ? 0f : t.delay + t.FullDuration;
			s.Prepend(length);
			return s.AddTween(0f, t);
		}

		public static Sequence Join(this Sequence s, Tween t)
		{
			return s.AddTween(s.LastAppendStart, t);
		}

		public static Sequence Insert(this Sequence s, float atPosition, Tween t)
		{
			return s.AddTween(atPosition, t);
		}

		public static Sequence AppendInterval(this Sequence s, float interval)
		{
			s.LastAppendStart = s.duration;
			s.duration += interval;
			return s;
		}

		public static Sequence AppendCallback(this Sequence s, TweenCallback callback)
		{
			return s.AddCallback(s.duration, callback);
		}

		public static Sequence InsertCallback(this Sequence s, float atPosition, TweenCallback callback)
		{
			return s.AddCallback(atPosition, callback);
		}
	}

	public static class TweenExtensions
	{
		public static void Kill(this Tween t, bool complete = false)
		{
			if (t != null)
			{
				t.Kill(complete);
			}
		}

		/// <summary>
		/// A null tween throws here, as it does in the other controls below that use the tween
		/// without a null check; DOTween's controls log the invalid tween and return instead.
		/// </summary>
		public static void Complete(this Tween t)
		{
			t.Finish(true);
		}

		/// <summary>
		/// withCallbacks is not read, so both overloads do the same; in DOTween it decides whether
		/// a sequence's internal callbacks fire as the sequence completes.
		/// </summary>
		public static void Complete(this Tween t, bool withCallbacks)
		{
			t.Finish(true);
		}

		public static T Play<T>(this T t) where T : Tween
		{
			if (t.active && !t.playing)
			{
				t.playing = true;
				if (t.onPlay != null)
				{
					t.onPlay();
				}
			}
			return t;
		}

		public static T Pause<T>(this T t) where T : Tween
		{
			if (t.active && t.playing)
			{
				t.playing = false;
				if (t.onPause != null)
				{
					t.onPause();
				}
			}
			return t;
		}

		public static void Restart(this Tween t, bool includeDelay = true, float changeDelayTo = -1f)
		{
			if (changeDelayTo >= 0f)
			{
				t.delay = changeDelayTo;
			}
			t.DoRewind(includeDelay);
			t.isBackwards = false;
			t.Play();
		}

		public static void Rewind(this Tween t, bool includeDelay = true)
		{
			t.DoRewind(includeDelay);
		}

		public static void Goto(this Tween t, float to, bool andPlay = false)
		{
			t.delayElapsed = t.delay;
			t.Goto(to, true);
			if (t.complete && t.autoKill && t.parent == null)
			{
				t.Kill(false);
				return;
			}
			if (andPlay)
			{
				t.Play();
			}
			else
			{
				t.Pause();
			}
		}

		public static bool IsActive(this Tween t)
		{
			return t != null && t.active;
		}

		public static bool IsPlaying(this Tween t)
		{
			return t.active && t.playing && !t.complete;
		}

		/// <summary>A killed tween (an auto-killed one once it completes) is no longer complete: it is invalid.</summary>
		public static bool IsComplete(this Tween t)
		{
			return t.active && t.complete;
		}

		public static float Duration(this Tween t, bool includeLoops = true)
		{
			return includeLoops ? (t.loops < 0 ? float.PositiveInfinity : t.FullDuration) : t.duration;
		}

		public static float Delay(this Tween t)
		{
			return t.delay;
		}

		public static float Elapsed(this Tween t, bool includeLoops = true)
		{
			return includeLoops ? t.fullPosition : t.fullPosition - t.completedLoops * t.duration;
		}

		/// <summary>For a coroutine: yields until the tween is complete or killed.</summary>
		public static CustomYieldInstruction WaitForCompletion(this Tween t)
		{
			return new WaitForTween(t, false);
		}

		private sealed class WaitForTween : CustomYieldInstruction
		{
			private readonly Tween tween;
			private readonly bool untilKill;

			public WaitForTween(Tween tween, bool untilKill)
			{
				this.tween = tween;
				this.untilKill = untilKill;
			}

			public override bool keepWaiting
			{
				get { return tween.active && (untilKill || !tween.complete); }
			}
		}
	}
}
