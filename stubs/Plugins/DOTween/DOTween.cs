// Stand-in for DOTween (DG.Tweening.DOTween): the tween list, stepped by the engine's player loop, and the ease curves.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
	public static class DOTween
	{
		public static float timeScale = 1f;
		public static Ease defaultEaseType = Ease.OutQuad;
		public static bool defaultAutoKill = true;

		public static TweenerCore<float, float, FloatOptions> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
		{
			return TweenManager.Add(new TweenerCore<float, float, FloatOptions>(getter, setter, endValue, duration, FloatPlugin.Instance));
		}

		public static TweenerCore<int, int, NoOptions> To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
		{
			return TweenManager.Add(new TweenerCore<int, int, NoOptions>(getter, setter, endValue, duration, IntPlugin.Instance));
		}

		public static TweenerCore<Vector2, Vector2, VectorOptions> To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
		{
			return TweenManager.Add(new TweenerCore<Vector2, Vector2, VectorOptions>(getter, setter, endValue, duration, Vector2Plugin.Instance));
		}

		public static TweenerCore<Vector3, Vector3, VectorOptions> To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
		{
			return TweenManager.Add(new TweenerCore<Vector3, Vector3, VectorOptions>(getter, setter, endValue, duration, Vector3Plugin.Instance));
		}

		public static TweenerCore<Vector4, Vector4, VectorOptions> To(DOGetter<Vector4> getter, DOSetter<Vector4> setter, Vector4 endValue, float duration)
		{
			return TweenManager.Add(new TweenerCore<Vector4, Vector4, VectorOptions>(getter, setter, endValue, duration, Vector4Plugin.Instance));
		}

		public static TweenerCore<Quaternion, Vector3, QuaternionOptions> To(DOGetter<Quaternion> getter, DOSetter<Quaternion> setter, Vector3 endValue, float duration)
		{
			return TweenManager.Add(new TweenerCore<Quaternion, Vector3, QuaternionOptions>(getter, setter, endValue, duration, EulerRotationPlugin.Instance));
		}

		public static TweenerCore<Color, Color, ColorOptions> To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
		{
			return TweenManager.Add(new TweenerCore<Color, Color, ColorOptions>(getter, setter, endValue, duration, ColorPlugin.Instance));
		}

		public static TweenerCore<string, string, StringOptions> To(DOGetter<string> getter, DOSetter<string> setter, string endValue, float duration)
		{
			return TweenManager.Add(new TweenerCore<string, string, StringOptions>(getter, setter, endValue, duration, StringPlugin.Instance));
		}

		/// <summary>A tween of a value that only the setter sees, from startValue to endValue.</summary>
		public static Tweener To(DOSetter<float> setter, float startValue, float endValue, float duration)
		{
			float value = startValue;
			TweenerCore<float, float, FloatOptions> tween = To(() => value, x =>
			{
				value = x;
				setter(x);
			}, endValue, duration);
			tween.SetStart(startValue);
			return tween;
		}

		public static Tweener Punch(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 direction, float duration, int vibrato = 10, float elasticity = 1f)
		{
			TweenerCore<Vector3, Vector3, Vector3ArrayOptions> tween = new TweenerCore<Vector3, Vector3, Vector3ArrayOptions>(getter, setter, direction, duration, VibratePlugin.Instance);
			tween.plugOptions.vibrato = vibrato;
			tween.plugOptions.elasticity = Mathf.Clamp01(elasticity);
			tween.easeType = Ease.OutQuad;
			return TweenManager.Add(tween);
		}

		/// <summary>
		/// Unlike DOTween's Shake, this one takes no randomness argument.
		/// </summary>
		public static Tweener Shake(DOGetter<Vector3> getter, DOSetter<Vector3> setter, float duration, Vector3 strength, int vibrato, bool ignoreZAxis, bool fadeOut, bool snapping)
		{
			TweenerCore<Vector3, Vector3, Vector3ArrayOptions> tween = new TweenerCore<Vector3, Vector3, Vector3ArrayOptions>(getter, setter, strength, duration, VibratePlugin.Instance);
			tween.plugOptions.isShake = true;
			tween.plugOptions.vibrato = vibrato;
			tween.plugOptions.ignoreZ = ignoreZAxis;
			tween.plugOptions.fadeOut = fadeOut;
			tween.plugOptions.snapping = snapping;
			tween.plugOptions.seed = TweenManager.NextSeed();
			tween.easeType = Ease.Linear;
			return TweenManager.Add(tween);
		}

		public static Sequence Sequence()
		{
			return TweenManager.Add(new Sequence());
		}

		/// <summary>Kills the tweens with this target or id; returns how many.</summary>
		public static int Kill(object targetOrId, bool complete = false)
		{
			int count = 0;
			foreach (Tween tween in TweenManager.Find(targetOrId))
			{
				tween.Kill(complete);
				count++;
			}
			return count;
		}

		/// <summary>
		/// withCallbacks is not read here, so it changes nothing; in DOTween it decides whether a
		/// sequence's internal callbacks fire as the sequence completes.
		/// </summary>
		public static int Complete(object targetOrId, bool withCallbacks = false)
		{
			int count = 0;
			foreach (Tween tween in TweenManager.Find(targetOrId))
			{
				tween.Finish(true);
				count++;
			}
			return count;
		}

	}

	/// <summary>
	/// The live tweens that are not inside a sequence. The player loop steps them after the Update calls
	/// (Normal), after LateUpdate (Late) and after each fixed step (Fixed); a reset of the loop drops them.
	/// </summary>
	internal static class TweenManager
	{
		private static readonly List<Tween> tweens = new List<Tween>();
		private static int seed = 1;

		static TweenManager()
		{
			EngineLoop.OnUpdate += () => Update(UpdateType.Normal, Time.deltaTime, Time.unscaledDeltaTime);
			EngineLoop.OnLateUpdate += () => Update(UpdateType.Late, Time.deltaTime, Time.unscaledDeltaTime);
			EngineLoop.OnFixedUpdate += () => Update(UpdateType.Fixed, Time.fixedDeltaTime, Time.fixedUnscaledDeltaTime);
			EngineLoop.OnReset += () =>
			{
				foreach (Tween tween in tweens)
				{
					tween.active = false;
				}
				tweens.Clear();
			};
		}

		internal static T Add<T>(T tween) where T : Tween
		{
			tween.autoKill = DOTween.defaultAutoKill;
			tweens.Add(tween);
			return tween;
		}

		internal static void Remove(Tween tween)
		{
			tweens.Remove(tween);
		}

		internal static int NextSeed()
		{
			return seed++;
		}

		internal static List<Tween> Find(object targetOrId)
		{
			List<Tween> found = new List<Tween>();
			foreach (Tween tween in tweens)
			{
				if (!tween.active)
				{
					continue;
				}
				if (targetOrId == null || Equals(tween.target, targetOrId) || Equals(tween.id, targetOrId))
				{
					found.Add(tween);
				}
			}
			return found;
		}

		internal static void Update(UpdateType type, float deltaTime, float unscaledDeltaTime)
		{
			Tween[] snapshot = tweens.ToArray();
			foreach (Tween tween in snapshot)
			{
				if (!tween.active || tween.updateType != type || tween.parent != null)
				{
					continue;
				}
				if (tween.TargetIsDestroyed())
				{
					tween.Kill(false);
					continue;
				}
				float step = (tween.isIndependentUpdate ? unscaledDeltaTime : deltaTime) * tween.timeScale * DOTween.timeScale;
				try
				{
					tween.Advance(step);
				}
				catch (Exception e)
				{
					// A failing setter or callback stops its own tween only, as the player loop does for scripts.
					tween.active = false;
					if (EngineLoop.RethrowExceptions)
					{
						throw;
					}
					Debug.LogException(e);
				}
			}
			tweens.RemoveAll(t => !t.active);
		}
	}

	/// <summary>The ease curves: position 0..duration in, 0..1 out (Back, Elastic and Bounce may leave 0..1).</summary>
	internal static class EaseCurves
	{
		private const float HalfPi = (float)(Math.PI / 2);
		private const float TwoPi = (float)(Math.PI * 2);

		internal static float Evaluate(Tween tween, float time, float duration)
		{
			if (tween.easeCurve != null)
			{
				return tween.easeCurve.Evaluate(time / duration);
			}
			if (tween.easeFunction != null)
			{
				return tween.easeFunction(time, duration, tween.easeOvershootOrAmplitude, tween.easePeriod);
			}
			return Evaluate(tween.easeType, time / duration, tween.easeOvershootOrAmplitude, tween.easePeriod);
		}

		internal static float Evaluate(Ease ease, float t, float overshoot, float period)
		{
			if (t <= 0f)
			{
				return 0f;
			}
			if (t >= 1f)
			{
				return ease >= Ease.Flash && ease <= Ease.InOutFlash ? Flash(ease, 1f, overshoot) : 1f;
			}
			float u;
			switch (ease)
			{
				case Ease.Linear:
					return t;
				case Ease.InSine:
					return 1f - (float)Math.Cos(t * HalfPi);
				case Ease.OutSine:
					return (float)Math.Sin(t * HalfPi);
				case Ease.InOutSine:
					return -0.5f * ((float)Math.Cos(Math.PI * t) - 1f);
				case Ease.InQuad:
					return t * t;
				case Ease.Unset:
				case Ease.OutQuad:
					return -t * (t - 2f);
				case Ease.InOutQuad:
					return t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;
				case Ease.InCubic:
					return t * t * t;
				case Ease.OutCubic:
					u = t - 1f;
					return u * u * u + 1f;
				case Ease.InOutCubic:
					if (t < 0.5f)
					{
						return 4f * t * t * t;
					}
					u = 2f * t - 2f;
					return 0.5f * u * u * u + 1f;
				case Ease.InQuart:
					return t * t * t * t;
				case Ease.OutQuart:
					u = t - 1f;
					return 1f - u * u * u * u;
				case Ease.InOutQuart:
					if (t < 0.5f)
					{
						return 8f * t * t * t * t;
					}
					u = t - 1f;
					return 1f - 8f * u * u * u * u;
				case Ease.InQuint:
					return t * t * t * t * t;
				case Ease.OutQuint:
					u = t - 1f;
					return u * u * u * u * u + 1f;
				case Ease.InOutQuint:
					if (t < 0.5f)
					{
						return 16f * t * t * t * t * t;
					}
					u = t - 1f;
					return 1f + 16f * u * u * u * u * u;
				case Ease.InExpo:
					return (float)Math.Pow(2, 10 * (t - 1f));
				case Ease.OutExpo:
					return 1f - (float)Math.Pow(2, -10 * t);
				case Ease.InOutExpo:
					return t < 0.5f ? 0.5f * (float)Math.Pow(2, 20 * t - 10) : 0.5f * (2f - (float)Math.Pow(2, -20 * t + 10));
				case Ease.InCirc:
					return 1f - (float)Math.Sqrt(1f - t * t);
				case Ease.OutCirc:
					u = t - 1f;
					return (float)Math.Sqrt(1f - u * u);
				case Ease.InOutCirc:
					if (t < 0.5f)
					{
						return 0.5f * (1f - (float)Math.Sqrt(1f - 4f * t * t));
					}
					u = 2f * t - 2f;
					return 0.5f * ((float)Math.Sqrt(1f - u * u) + 1f);
				case Ease.InBack:
					return t * t * ((overshoot + 1f) * t - overshoot);
				case Ease.OutBack:
					u = t - 1f;
					return u * u * ((overshoot + 1f) * u + overshoot) + 1f;
				case Ease.InOutBack:
					{
						float s = overshoot * 1.525f;
						if (t < 0.5f)
						{
							u = 2f * t;
							return 0.5f * (u * u * ((s + 1f) * u - s));
						}
						u = 2f * t - 2f;
						return 0.5f * (u * u * ((s + 1f) * u + s) + 2f);
					}
				case Ease.InElastic:
					return 1f - OutElastic(1f - t, overshoot, period == 0f ? 0.3f : period);
				case Ease.OutElastic:
					return OutElastic(t, overshoot, period == 0f ? 0.3f : period);
				case Ease.InOutElastic:
					{
						float p = period == 0f ? 0.45f : period;
						return t < 0.5f ? 0.5f * (1f - OutElastic(1f - 2f * t, overshoot, p)) : 0.5f * (1f + OutElastic(2f * t - 1f, overshoot, p));
					}
				case Ease.InBounce:
					return 1f - OutBounce(1f - t);
				case Ease.OutBounce:
					return OutBounce(t);
				case Ease.InOutBounce:
					return t < 0.5f ? 0.5f * (1f - OutBounce(1f - 2f * t)) : 0.5f * (1f + OutBounce(2f * t - 1f));
				default:
					return Flash(ease, t, overshoot);
			}
		}

		private static float OutElastic(float t, float amplitude, float period)
		{
			if (t <= 0f)
			{
				return 0f;
			}
			if (t >= 1f)
			{
				return 1f;
			}
			float s;
			if (amplitude < 1f)
			{
				amplitude = 1f;
				s = period / 4f;
			}
			else
			{
				s = period / TwoPi * (float)Math.Asin(1f / amplitude);
			}
			return amplitude * (float)Math.Pow(2, -10 * t) * (float)Math.Sin((t - s) * TwoPi / period) + 1f;
		}

		private static float OutBounce(float t)
		{
			const float n = 7.5625f;
			const float d = 2.75f;
			if (t < 1f / d)
			{
				return n * t * t;
			}
			if (t < 2f / d)
			{
				t -= 1.5f / d;
				return n * t * t + 0.75f;
			}
			if (t < 2.5f / d)
			{
				t -= 2.25f / d;
				return n * t * t + 0.9375f;
			}
			t -= 2.625f / d;
			return n * t * t + 0.984375f;
		}

		/// <summary>Flash eases go to the end and back as many times as the overshoot says (an odd count ends at the end).</summary>
		private static float Flash(Ease ease, float t, float overshoot)
		{
			// The period is not read for Flash eases here, while DOTween uses it as the power of
			// the flash ease, from -1 to 1.
			int flashes = Math.Max(1, (int)Math.Round(overshoot));
			float shaped = ease == Ease.InFlash ? t * t : ease == Ease.OutFlash ? 1f - (1f - t) * (1f - t) : ease == Ease.InOutFlash ? (t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t)) : t;
			float phase = shaped * flashes;
			int index = Math.Min((int)phase, flashes - 1);
			float local = phase - index;
			return index % 2 == 0 ? local : 1f - local;
		}
	}
}
