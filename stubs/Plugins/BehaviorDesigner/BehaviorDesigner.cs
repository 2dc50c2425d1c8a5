// Stand-in for Behavior Designer: a behaviour runs its tasks as a sequence, one tick per frame, and passes events to listeners.
using System;
using System.Collections.Generic;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks
{
	public enum TaskStatus
	{
		Inactive,
		Failure,
		Success,
		Running
	}

	public abstract class Task
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject != null ? gameObject.transform : null;
		public Behavior Owner { get; internal set; }

		public virtual void OnAwake()
		{
		}

		public virtual void OnStart()
		{
		}

		/// <summary>A task that only acts in OnStart succeeds.</summary>
		public virtual TaskStatus OnUpdate()
		{
			return TaskStatus.Success;
		}

		public virtual void OnEnd()
		{
		}
	}

	public abstract class Action : Task
	{
	}

	public abstract class Conditional : Task
	{
	}
}

namespace BehaviorDesigner.Runtime
{
	/// <summary>
	/// Holds a list of tasks run as a sequence: each tick updates the current task; success moves on,
	/// failure or the end of the list starts over on the next tick.
	/// </summary>
	public abstract class Behavior : MonoBehaviour
	{
		private readonly List<Task> tasks = new List<Task>();
		private readonly Dictionary<string, List<System.Action>> eventHandlers = new Dictionary<string, List<System.Action>>();
		private int current;
		private bool started;

		public bool IsPaused { get; private set; }
		public TaskStatus ExecutionStatus { get; private set; } = TaskStatus.Inactive;
		public IList<Task> Tasks => tasks;

		/// <summary>Runs one step of the sequence and returns the tree's status.</summary>
		public TaskStatus Tick()
		{
			if (IsPaused || tasks.Count == 0)
			{
				return ExecutionStatus;
			}
			var task = tasks[current];
			if (!started)
			{
				task.OnStart();
				started = true;
			}
			var status = task.OnUpdate();
			if (status == TaskStatus.Running)
			{
				return ExecutionStatus = TaskStatus.Running;
			}
			task.OnEnd();
			started = false;
			if (status == TaskStatus.Success && current + 1 < tasks.Count)
			{
				current++;
				return ExecutionStatus = TaskStatus.Running;
			}
			current = 0;
			return ExecutionStatus = status;
		}

		public void SendEvent(string name)
		{
			if (eventHandlers.TryGetValue(name, out var list))
			{
				foreach (var handler in list.ToArray())
				{
					handler();
				}
			}
		}

		protected virtual void Update()
		{
			Tick();
		}
	}

	public class BehaviorTree : Behavior
	{
	}
}
