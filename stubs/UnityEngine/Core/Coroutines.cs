// Stand-in for the Unity engine: coroutine handles and yield instructions, resumed by EngineLoop each frame.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal readonly IEnumerator Root;
		internal readonly string MethodName;
		internal bool done;
		internal WaitKind waitKind;
		internal int waitFrame;
		internal float waitTime;
		internal object waitTarget;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			this.owner = owner;
			Root = routine;
			MethodName = methodName;
			stack.Push(routine);
		}

		internal void Stop()
		{
			done = true;
			stack.Clear();
			if (owner != null)
			{
				owner.coroutines.Remove(this);
			}
		}

		// Runs the routine until its next yield and records what it waits for.
		internal void Advance()
		{
			while (!done)
			{
				if (stack.Count == 0)
				{
					Stop();
					return;
				}
				IEnumerator top = stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e, owner);
					Stop();
					return;
				}
				if (done)
				{
					return;
				}
				if (!moved)
				{
					stack.Pop();
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator nested)
				{
					stack.Push(nested);
					continue;
				}
				SetWait(y);
				return;
			}
		}

		private void SetWait(object y)
		{
			waitFrame = Time.frameCount;
			waitTarget = null;
			if (y == null)
			{
				waitKind = WaitKind.NextFrame;
			}
			else if (y is WaitForSeconds wfs)
			{
				waitKind = WaitKind.Seconds;
				waitTime = Time.time + wfs.seconds;
			}
			else if (y is WaitForEndOfFrame)
			{
				waitKind = WaitKind.EndOfFrame;
			}
			else if (y is WaitForFixedUpdate)
			{
				waitKind = WaitKind.FixedUpdate;
			}
			else if (y is Coroutine || y is AsyncOperation)
			{
				waitKind = WaitKind.Target;
				waitTarget = y;
			}
			else
			{
				waitKind = WaitKind.NextFrame;
			}
		}

		internal bool ReadyIn(WaitKind phase)
		{
			if (done)
			{
				return false;
			}
			switch (waitKind)
			{
				case WaitKind.NextFrame:
					return phase == WaitKind.NextFrame && Time.frameCount > waitFrame;
				case WaitKind.Seconds:
					return phase == WaitKind.NextFrame && Time.frameCount > waitFrame && Time.time >= waitTime;
				case WaitKind.EndOfFrame:
					return phase == WaitKind.EndOfFrame;
				case WaitKind.FixedUpdate:
					return phase == WaitKind.FixedUpdate;
				case WaitKind.Target:
					if (phase != WaitKind.NextFrame)
					{
						return false;
					}
					if (waitTarget is Coroutine c)
					{
						return c.done;
					}
					return ((AsyncOperation)waitTarget).isDone;
			}
			return false;
		}
	}

	internal enum WaitKind
	{
		NextFrame,
		Seconds,
		EndOfFrame,
		FixedUpdate,
		Target
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public sealed class WaitForFixedUpdate : YieldInstruction
	{
	}

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }

		public object Current
		{
			get
			{
				return null;
			}
		}

		public bool MoveNext()
		{
			return keepWaiting;
		}

		public virtual void Reset()
		{
		}
	}

	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		private float until = -1f;

		public WaitForSecondsRealtime(float time)
		{
			waitTime = time;
		}

		public float waitTime { get; set; }

		public override bool keepWaiting
		{
			get
			{
				if (until < 0f)
				{
					until = Time.realtimeSinceStartup + waitTime;
				}
				if (Time.realtimeSinceStartup < until)
				{
					return true;
				}
				until = -1f;
				return false;
			}
		}

		public override void Reset()
		{
			until = -1f;
		}
	}

	public sealed class WaitUntil : CustomYieldInstruction
	{
		private readonly Func<bool> predicate;

		public WaitUntil(Func<bool> predicate)
		{
			this.predicate = predicate;
		}

		public override bool keepWaiting
		{
			get
			{
				return !predicate();
			}
		}
	}

	public sealed class WaitWhile : CustomYieldInstruction
	{
		private readonly Func<bool> predicate;

		public WaitWhile(Func<bool> predicate)
		{
			this.predicate = predicate;
		}

		public override bool keepWaiting
		{
			get
			{
				return predicate();
			}
		}
	}

	// Completes on a later frame of EngineLoop (scene loads wait for allowSceneActivation).
	public class AsyncOperation : YieldInstruction
	{
		private bool doneFlag;
		private float progressValue;
		private Action<AsyncOperation> completedHandlers;
		internal Action finish;
		internal bool waitsForActivation;

		public AsyncOperation()
		{
			allowSceneActivation = true;
		}

		public bool isDone
		{
			get
			{
				return doneFlag;
			}
		}

		public float progress
		{
			get
			{
				return doneFlag ? 1f : progressValue;
			}
		}

		public int priority { get; set; }

		public bool allowSceneActivation { get; set; }

		public event Action<AsyncOperation> completed
		{
			add
			{
				if (doneFlag)
				{
					value(this);
				}
				else
				{
					completedHandlers += value;
				}
			}
			remove
			{
				completedHandlers -= value;
			}
		}

		// Queues the operation; EngineLoop finishes it on the next frame.
		internal void Schedule()
		{
			EngineLoop.ScheduleOperation(this);
		}

		// Returns true once finished.
		internal virtual bool TryFinish()
		{
			if (doneFlag)
			{
				return true;
			}
			if (waitsForActivation && !allowSceneActivation)
			{
				progressValue = 0.9f;
				return false;
			}
			Complete();
			return true;
		}

		// Marks the operation done and fires completed; for subclasses of the stand-in.
		protected internal void Complete()
		{
			if (doneFlag)
			{
				return;
			}
			Action f = finish;
			finish = null;
			if (f != null)
			{
				f();
			}
			doneFlag = true;
			progressValue = 1f;
			Action<AsyncOperation> handlers = completedHandlers;
			completedHandlers = null;
			if (handlers != null)
			{
				handlers(this);
			}
		}

		protected internal void SetProgress(float value)
		{
			progressValue = value;
		}
	}
}
