// Stand-in for DOTween (DG.Tweening shortcuts): DO... extension methods that tween engine and UI objects.
using System;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Core.PathCore;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
	public static class ShortcutExtensions
	{
		internal static T Target<T>(T tween, object target) where T : Tween
		{
			tween.target = target;
			return tween;
		}

		private static TweenerCore<Vector3, Vector3, VectorOptions> Axis(TweenerCore<Vector3, Vector3, VectorOptions> tween, AxisConstraint axis, bool snapping)
		{
			tween.plugOptions.axisConstraint = axis;
			tween.plugOptions.snapping = snapping;
			return tween;
		}

		private static TweenerCore<Quaternion, Vector3, QuaternionOptions> Rotate(TweenerCore<Quaternion, Vector3, QuaternionOptions> tween, RotateMode mode)
		{
			tween.plugOptions.rotateMode = mode;
			return tween;
		}

		// Transform

		public static TweenerCore<Vector3, Vector3, VectorOptions> DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
		{
			return Target(Axis(DOTween.To(() => target.position, x => target.position = x, endValue, duration), AxisConstraint.None, snapping), target);
		}

		public static TweenerCore<Vector3, Vector3, VectorOptions> DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
		{
			return Target(Axis(DOTween.To(() => target.position, x => target.position = x, new Vector3(0f, endValue, 0f), duration), AxisConstraint.Y, snapping), target);
		}

		public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
		{
			return Target(Axis(DOTween.To(() => target.localPosition, x => target.localPosition = x, endValue, duration), AxisConstraint.None, snapping), target);
		}

		public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
		{
			return Target(Axis(DOTween.To(() => target.localPosition, x => target.localPosition = x, new Vector3(endValue, 0f, 0f), duration), AxisConstraint.X, snapping), target);
		}

		public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
		{
			return Target(Axis(DOTween.To(() => target.localPosition, x => target.localPosition = x, new Vector3(0f, endValue, 0f), duration), AxisConstraint.Y, snapping), target);
		}

		public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveZ(this Transform target, float endValue, float duration, bool snapping = false)
		{
			return Target(Axis(DOTween.To(() => target.localPosition, x => target.localPosition = x, new Vector3(0f, 0f, endValue), duration), AxisConstraint.Z, snapping), target);
		}

		public static TweenerCore<Quaternion, Vector3, QuaternionOptions> DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
		{
			return Target(Rotate(DOTween.To(() => target.rotation, x => target.rotation = x, endValue, duration), mode), target);
		}

		public static TweenerCore<Quaternion, Vector3, QuaternionOptions> DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
		{
			return Target(Rotate(DOTween.To(() => target.localRotation, x => target.localRotation = x, endValue, duration), mode), target);
		}

		public static TweenerCore<Quaternion, Quaternion, NoOptions> DORotateQuaternion(this Transform target, Quaternion endValue, float duration)
		{
			return Target(TweenManager.Add(new TweenerCore<Quaternion, Quaternion, NoOptions>(() => target.rotation, x => target.rotation = x, endValue, duration, QuaternionPlugin.Instance)), target);
		}

		public static TweenerCore<Quaternion, Quaternion, NoOptions> DOLocalRotateQuaternion(this Transform target, Quaternion endValue, float duration)
		{
			return Target(TweenManager.Add(new TweenerCore<Quaternion, Quaternion, NoOptions>(() => target.localRotation, x => target.localRotation = x, endValue, duration, QuaternionPlugin.Instance)), target);
		}

		/// <summary>Turns to face towards; a constraint keeps the other euler axes as they are.</summary>
		public static Tweener DOLookAt(this Transform target, Vector3 towards, float duration, AxisConstraint axisConstraint = AxisConstraint.None, Vector3? up = null)
		{
			// The facing is worked out now, from the transform's position at the time of the call,
			// while DOTween works it out when the tween starts, after any delay.
			Vector3 direction = towards - target.position;
			Vector3 current = target.rotation.eulerAngles;
			Vector3 look = direction.sqrMagnitude > 0f ? Quaternion.LookRotation(direction, up ?? Vector3.up).eulerAngles : current;
			if (axisConstraint == AxisConstraint.X)
			{
				look = new Vector3(look.x, current.y, current.z);
			}
			else if (axisConstraint == AxisConstraint.Y)
			{
				look = new Vector3(current.x, look.y, current.z);
			}
			else if (axisConstraint == AxisConstraint.Z)
			{
				look = new Vector3(current.x, current.y, look.z);
			}
			TweenerCore<Quaternion, Vector3, QuaternionOptions> tween = DOTween.To(() => target.rotation, x => target.rotation = x, look, duration);
			return Target(tween, target);
		}

		public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, Vector3 endValue, float duration)
		{
			return Target(DOTween.To(() => target.localScale, x => target.localScale = x, endValue, duration), target);
		}

		public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, float endValue, float duration)
		{
			return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
		}

		public static TweenerCore<Vector3, Vector3, VectorOptions> DOScaleX(this Transform target, float endValue, float duration)
		{
			return Target(Axis(DOTween.To(() => target.localScale, x => target.localScale = x, new Vector3(endValue, 0f, 0f), duration), AxisConstraint.X, false), target);
		}

		public static TweenerCore<Vector3, Vector3, VectorOptions> DOScaleY(this Transform target, float endValue, float duration)
		{
			return Target(Axis(DOTween.To(() => target.localScale, x => target.localScale = x, new Vector3(0f, endValue, 0f), duration), AxisConstraint.Y, false), target);
		}

		public static Tweener DOPunchPosition(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f, bool snapping = false)
		{
			// snapping is not passed on, so punches here never snap to whole numbers, unlike
			// DOTween.
			return Target(DOTween.Punch(() => target.localPosition, x => target.localPosition = x, punch, duration, vibrato, elasticity), target);
		}

		public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
		{
			return target.DOShakePosition(duration, new Vector3(strength, strength, strength), vibrato, randomness, snapping, fadeOut);
		}

		/// <summary>
		/// randomness is not passed on to the shake, unlike DOTween, where it sets how random the
		/// shake is, from 0 to 180.
		/// </summary>
		public static Tweener DOShakePosition(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
		{
			return Target(DOTween.Shake(() => target.localPosition, x => target.localPosition = x, duration, strength, vibrato, false, fadeOut, snapping), target);
		}

		/// <summary>Moves along the waypoints (world positions), starting from where the transform is.</summary>
		public static TweenerCore<Vector3, Path, PathOptions> DOPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear, PathMode pathMode = PathMode.Full3D, int resolution = 10, Color? gizmoColor = null)
		{
			// resolution and gizmoColor are not read here; in DOTween resolution sets how finely
			// curved paths are divided.
			TweenerCore<Vector3, Path, PathOptions> tween = new TweenerCore<Vector3, Path, PathOptions>(() => target.position, x => target.position = x, new Path(pathType, path), duration, PathPlugin.Instance);
			tween.plugOptions.mode = pathMode;
			return Target(TweenManager.Add(tween), target);
		}

		// RectTransform

		public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
		{
			TweenerCore<Vector2, Vector2, VectorOptions> tween = DOTween.To(() => target.anchoredPosition, x => target.anchoredPosition = x, endValue, duration);
			tween.plugOptions.snapping = snapping;
			return Target(tween, target);
		}

		public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false)
		{
			TweenerCore<Vector2, Vector2, VectorOptions> tween = target.DOAnchorPos(new Vector2(endValue, 0f), duration, snapping);
			tween.plugOptions.axisConstraint = AxisConstraint.X;
			return tween;
		}

		public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
		{
			TweenerCore<Vector2, Vector2, VectorOptions> tween = target.DOAnchorPos(new Vector2(0f, endValue), duration, snapping);
			tween.plugOptions.axisConstraint = AxisConstraint.Y;
			return tween;
		}

		public static TweenerCore<Vector2, Vector2, VectorOptions> DOSizeDelta(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
		{
			TweenerCore<Vector2, Vector2, VectorOptions> tween = DOTween.To(() => target.sizeDelta, x => target.sizeDelta = x, endValue, duration);
			tween.plugOptions.snapping = snapping;
			return Target(tween, target);
		}

		public static Tweener DOShakeAnchorPos(this RectTransform target, float duration, float strength = 100f, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
		{
			// As in DOShakePosition, randomness is not passed on here.
			return Target(DOTween.Shake(() => (Vector3)target.anchoredPosition, x => target.anchoredPosition = x, duration, new Vector3(strength, strength, 0f), vibrato, true, fadeOut, snapping), target);
		}

		// Rigidbody

		public static TweenerCore<Vector3, Vector3, VectorOptions> DOMove(this Rigidbody target, Vector3 endValue, float duration, bool snapping = false)
		{
			return Target(Axis(DOTween.To(() => target.position, x => target.MovePosition(x), endValue, duration), AxisConstraint.None, snapping), target);
		}

		public static TweenerCore<Vector3, Vector3, VectorOptions> DOMoveY(this Rigidbody target, float endValue, float duration, bool snapping = false)
		{
			return Target(Axis(DOTween.To(() => target.position, x => target.MovePosition(x), new Vector3(0f, endValue, 0f), duration), AxisConstraint.Y, snapping), target);
		}

		public static TweenerCore<Quaternion, Vector3, QuaternionOptions> DORotate(this Rigidbody target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
		{
			return Target(Rotate(DOTween.To(() => target.rotation, x => target.MoveRotation(x), endValue, duration), mode), target);
		}

		// UI

		public static TweenerCore<Color, Color, ColorOptions> DOColor(this Graphic target, Color endValue, float duration)
		{
			return Target(DOTween.To(() => target.color, x => target.color = x, endValue, duration), target);
		}

		public static TweenerCore<Color, Color, ColorOptions> DOFade(this Graphic target, float endValue, float duration)
		{
			return Fade(() => target.color, x => target.color = x, endValue, duration, target);
		}

		public static TweenerCore<float, float, FloatOptions> DOFade(this CanvasGroup target, float endValue, float duration)
		{
			return Target(DOTween.To(() => target.alpha, x => target.alpha = x, endValue, duration), target);
		}

		public static TweenerCore<float, float, FloatOptions> DOFillAmount(this Image target, float endValue, float duration)
		{
			return Target(DOTween.To(() => target.fillAmount, x => target.fillAmount = x, Mathf.Clamp01(endValue), duration), target);
		}

		public static TweenerCore<string, string, StringOptions> DOText(this Text target, string endValue, float duration, bool richTextEnabled = true, ScrambleMode scrambleMode = ScrambleMode.None, string scrambleChars = null)
		{
			// scrambleChars is not read here, unlike DOTween, where it gives the characters used
			// when scrambleMode is Custom.
			TweenerCore<string, string, StringOptions> tween = DOTween.To(() => target.text, x => target.text = x, endValue, duration);
			tween.plugOptions.richTextEnabled = richTextEnabled;
			tween.plugOptions.scrambleMode = scrambleMode;
			tween.easeType = Ease.Linear;
			return Target(tween, target);
		}

		// Material

		public static TweenerCore<Color, Color, ColorOptions> DOColor(this Material target, Color endValue, float duration)
		{
			return Target(DOTween.To(() => target.color, x => target.color = x, endValue, duration), target);
		}

		public static TweenerCore<Color, Color, ColorOptions> DOColor(this Material target, Color endValue, string property, float duration)
		{
			return Target(DOTween.To(() => target.GetColor(property), x => target.SetColor(property, x), endValue, duration), target);
		}

		public static TweenerCore<Color, Color, ColorOptions> DOColor(this Material target, Color endValue, int propertyID, float duration)
		{
			return Target(DOTween.To(() => target.GetColor(propertyID), x => target.SetColor(propertyID, x), endValue, duration), target);
		}

		public static TweenerCore<Color, Color, ColorOptions> DOFade(this Material target, float endValue, float duration)
		{
			return Fade(() => target.color, x => target.color = x, endValue, duration, target);
		}

		public static TweenerCore<float, float, FloatOptions> DOFloat(this Material target, float endValue, string property, float duration)
		{
			return Target(DOTween.To(() => target.GetFloat(property), x => target.SetFloat(property, x), endValue, duration), target);
		}

		public static TweenerCore<float, float, FloatOptions> DOFloat(this Material target, float endValue, int propertyID, float duration)
		{
			return Target(DOTween.To(() => target.GetFloat(propertyID), x => target.SetFloat(propertyID, x), endValue, duration), target);
		}

		// Light

		public static TweenerCore<float, float, FloatOptions> DOIntensity(this Light target, float endValue, float duration)
		{
			return Target(DOTween.To(() => target.intensity, x => target.intensity = x, endValue, duration), target);
		}

		public static TweenerCore<Color, Color, ColorOptions> DOColor(this Light target, Color endValue, float duration)
		{
			return Target(DOTween.To(() => target.color, x => target.color = x, endValue, duration), target);
		}

		// Kill and complete by target

		public static int DOKill(this Component target, bool complete = false)
		{
			return DOTween.Kill(target, complete);
		}

		public static int DOKill(this Material target, bool complete = false)
		{
			return DOTween.Kill(target, complete);
		}

		internal static TweenerCore<Color, Color, ColorOptions> Fade(DOGetter<Color> getter, DOSetter<Color> setter, float endValue, float duration, object target)
		{
			Color end = getter();
			end.a = endValue;
			TweenerCore<Color, Color, ColorOptions> tween = DOTween.To(getter, setter, end, duration);
			tween.plugOptions.alphaOnly = true;
			return Target(tween, target);
		}
	}
}
