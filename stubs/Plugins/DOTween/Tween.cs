// Stand-in for DOTween (DG.Tweening): tweens and sequences that run on the engine's player loop.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
	public delegate void TweenCallback();

	public delegate void TweenCallback<in T>(T value);

	public delegate float EaseFunction(float time, float duration, float overshootOrAmplitude, float period);

	/// <summary>
	/// DOTween's own Ease enum also ends with INTERNAL_Zero and INTERNAL_Custom after InOutFlash;
	/// this stub leaves them out, so code that names them does not compile against it.
	/// </summary>
	public enum Ease
	{
		Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic,
		InQuart, OutQuart, InOutQuart, InQuint, OutQuint, InOutQuint, InExpo, OutExpo, InOutExpo,
		InCirc, OutCirc, InOutCirc, InElastic, OutElastic, InOutElastic, InBack, OutBack, InOutBack,
		InBounce, OutBounce, InOutBounce, Flash, InFlash, OutFlash, InOutFlash
	}

	public enum LoopType
	{
		Restart, Yoyo, Incremental
	}

	public enum RotateMode
	{
		Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd
	}

	public enum PathType
	{
		Linear, CatmullRom
	}

	public enum PathMode
	{
		Ignore, Full3D, TopDown2D, Sidescroller2D
	}

	public enum UpdateType
	{
		Normal, Late, Fixed, Manual
	}

	[Flags]
	public enum AxisConstraint
	{
		None = 0, X = 2, Y = 4, Z = 8, W = 16
	}

	public enum ScrambleMode
	{
		None, All, Uppercase, Lowercase, Numerals, Custom
	}

	/// <summary>
	/// A tween or sequence. The playhead (fullPosition) counts the time after the delay across all loops;
	/// Goto moves it, applies the value and fires the callbacks that the move passes.
	/// </summary>
	public abstract class Tween
	{
		public object id;
		public object target;
		public float timeScale = 1f;
		public TweenCallback onPlay;
		public TweenCallback onPause;
		public TweenCallback onRewind;
		public TweenCallback onUpdate;
		public TweenCallback onStepComplete;
		public TweenCallback onComplete;
		public TweenCallback onKill;
		internal TweenCallback onStart;
		internal TweenCallback<int> onWaypointChange;

		internal float delay;
		internal float duration;
		internal int loops = 1;
		internal LoopType loopType;
		internal Ease easeType;
		internal AnimationCurve easeCurve;
		internal EaseFunction easeFunction;
		internal float easeOvershootOrAmplitude = 1.70158f;
		internal float easePeriod;
		internal UpdateType updateType;
		internal bool isIndependentUpdate;
		internal bool autoKill = true;
		internal bool isRelative;
		internal bool isFrom;
		internal bool isSpeedBased;
		internal bool isBackwards;
		internal bool started;
		internal bool playing = true;
		internal bool active = true;
		internal bool complete;
		internal Sequence parent;
		internal float delayElapsed;
		internal float fullPosition;
		internal int completedLoops;

		internal float FullDuration
		{
			get { return loops < 0 ? float.PositiveInfinity : duration * loops; }
		}

		/// <summary>Reads the start values; runs once, when the playhead first moves.</summary>
		internal abstract void Startup();

		/// <summary>Sets the value for a position inside one loop (0..duration) of the given loop index.</summary>
		internal abstract void Apply(int loopIndex, float loopPosition, bool fireCallbacks);

		internal void Goto(float newPosition, bool fireCallbacks)
		{
			if (!active)
			{
				return;
			}
			if (!started)
			{
				started = true;
				Startup();
				if (fireCallbacks && onStart != null)
				{
					onStart();
				}
				if (!active)
				{
					return;
				}
			}
			float full = FullDuration;
			if (newPosition < 0f)
			{
				newPosition = 0f;
			}
			bool done = newPosition >= full;
			if (done)
			{
				newPosition = full;
			}
			int oldLoops = completedLoops;
			bool wasComplete = complete;
			fullPosition = newPosition;
			int loopIndex;
			float loopPosition;
			if (done)
			{
				completedLoops = loops;
				loopIndex = Math.Max(loops - 1, 0);
				loopPosition = duration;
			}
			else
			{
				loopIndex = duration > 0f ? (int)(newPosition / duration) : 0;
				loopPosition = newPosition - loopIndex * duration;
				completedLoops = loopIndex;
			}
			complete = done;
			Apply(loopIndex, loopPosition, fireCallbacks);
			if (!fireCallbacks)
			{
				return;
			}
			if (onUpdate != null)
			{
				onUpdate();
			}
			for (int i = oldLoops; i < completedLoops && active; i++)
			{
				if (onStepComplete != null)
				{
					onStepComplete();
				}
			}
			if (done && !wasComplete && active && onComplete != null)
			{
				onComplete();
			}
		}

		/// <summary>One step of the player loop for a tween that is not inside a sequence.</summary>
		internal void Advance(float deltaTime)
		{
			if (!active || !playing)
			{
				return;
			}
			if (isBackwards)
			{
				if (fullPosition <= 0f && started)
				{
					playing = false;
					return;
				}
				Goto(fullPosition - deltaTime, true);
				if (started && fullPosition <= 0f)
				{
					playing = false;
					if (onRewind != null)
					{
						onRewind();
					}
				}
				return;
			}
			if (complete)
			{
				return;
			}
			if (delayElapsed < delay)
			{
				delayElapsed += deltaTime;
				if (delayElapsed < delay)
				{
					return;
				}
				deltaTime = delayElapsed - delay;
				delayElapsed = delay;
			}
			Goto(fullPosition + deltaTime, true);
			if (complete && autoKill)
			{
				Kill(false);
			}
		}

		internal void Kill(bool completeFirst)
		{
			if (!active)
			{
				return;
			}
			if (completeFirst)
			{
				Finish(false);
			}
			active = false;
			playing = false;
			if (onKill != null)
			{
				onKill();
			}
			OnKilled();
		}

		internal virtual void OnKilled()
		{
		}

		/// <summary>Jumps to the end (firing the callbacks on the way); a tween that loops forever stays.</summary>
		internal void Finish(bool killIfAutoKill)
		{
			if (!active || complete || loops < 0)
			{
				return;
			}
			delayElapsed = delay;
			isBackwards = false;
			Goto(FullDuration, true);
			if (killIfAutoKill && autoKill && parent == null)
			{
				Kill(false);
			}
		}

		internal void DoRewind(bool includeDelay)
		{
			if (!active)
			{
				return;
			}
			playing = false;
			if (includeDelay)
			{
				delayElapsed = 0f;
			}
			if (started)
			{
				Goto(0f, false);
				completedLoops = 0;
				complete = false;
				if (onRewind != null)
				{
					onRewind();
				}
			}
		}

		internal bool TargetIsDestroyed()
		{
			UnityEngine.Object unityObject = target as UnityEngine.Object;
			return target is UnityEngine.Object && unityObject == null;
		}
	}

	public abstract class Tweener : Tween
	{
		internal Tweener()
		{
			easeType = DOTween.defaultEaseType;
		}

		internal float EasedPosition(int loopIndex, float loopPosition)
		{
			float position = loopPosition;
			if (loopType == LoopType.Yoyo && loopIndex % 2 == 1)
			{
				position = duration - position;
			}
			if (duration <= 0f)
			{
				return 1f;
			}
			return EaseCurves.Evaluate(this, position, duration);
		}
	}

	/// <summary>
	/// A sequence places tweens and callbacks on its own timeline and drives them; nested tweens are not
	/// updated by the player loop themselves.
	/// </summary>
	public sealed class Sequence : Tween
	{
		private sealed class Item
		{
			public float start;
			public Tween tween;
			public TweenCallback callback;
		}

		private readonly List<Item> items = new List<Item>();
		private float lastAppendStart;
		private float lastTime = -1f;
		private int lastLoopIndex;

		internal Sequence()
		{
			easeType = Ease.Linear;
		}

		internal Sequence AddTween(float start, Tween tween)
		{
			if (tween == null)
			{
				return this;
			}
			TweenManager.Remove(tween);
			tween.parent = this;
			if (tween.loops < 0)
			{
				tween.loops = 1;
			}
			tween.autoKill = false;
			items.Add(new Item { start = start, tween = tween });
			duration = Math.Max(duration, start + tween.delay + tween.FullDuration);
			return this;
		}

		internal Sequence AddCallback(float start, TweenCallback callback)
		{
			items.Add(new Item { start = start, callback = callback });
			duration = Math.Max(duration, start);
			return this;
		}

		internal float LastAppendStart
		{
			get { return lastAppendStart; }
			set { lastAppendStart = value; }
		}

		internal void Prepend(float length)
		{
			foreach (Item item in items)
			{
				item.start += length;
			}
			duration += length;
			lastAppendStart = 0f;
		}

		internal override void Startup()
		{
		}

		internal override void Apply(int loopIndex, float loopPosition, bool fireCallbacks)
		{
			if (loopIndex < lastLoopIndex)
			{
				lastLoopIndex = loopIndex;
			}
			else if (loopIndex > lastLoopIndex)
			{
				// Finish the loops that were passed, then start the new one from its beginning.
				bool wasBackwards = loopType == LoopType.Yoyo && lastLoopIndex % 2 == 1;
				RunTo(wasBackwards ? 0f : duration, fireCallbacks);
				if (loopType != LoopType.Yoyo)
				{
					RunTo(0f, false);
					lastTime = -1f;
				}
				lastLoopIndex = loopIndex;
			}
			float time = loopPosition;
			if (loopType == LoopType.Yoyo && loopIndex % 2 == 1)
			{
				time = duration - time;
			}
			if (duration > 0f && (easeType != Ease.Linear || easeCurve != null || easeFunction != null))
			{
				time = EaseCurves.Evaluate(this, time, duration) * duration;
			}
			RunTo(time, fireCallbacks);
		}

		private void RunTo(float time, bool fireCallbacks)
		{
			float previous = lastTime;
			lastTime = time;
			bool forward = time >= previous;
			for (int n = 0; n < items.Count; n++)
			{
				Item item = items[forward ? n : items.Count - 1 - n];
				if (!active)
				{
					return;
				}
				if (item.callback != null)
				{
					bool passed = forward ? (previous < item.start && item.start <= time) : (time <= item.start && item.start < previous);
					if (passed && fireCallbacks)
					{
						item.callback();
					}
					continue;
				}
				Tween tween = item.tween;
				if (tween.TargetIsDestroyed())
				{
					continue;
				}
				float local = time - item.start - tween.delay;
				if (local < 0f && !tween.started)
				{
					continue;
				}
				tween.Goto(Math.Min(Math.Max(local, 0f), tween.FullDuration), fireCallbacks);
			}
		}

		internal override void OnKilled()
		{
			foreach (Item item in items)
			{
				if (item.tween != null)
				{
					item.tween.Kill(false);
				}
			}
		}
	}
}
