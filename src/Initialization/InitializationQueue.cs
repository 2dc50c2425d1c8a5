/*
 * Collects initializables, starts all of them together, and calls one completion callback once
 * every element reports Initialized. Each element's completion call rechecks the whole list, so
 * the order in which elements finish does not matter.
 */
namespace Initialization
{
	using System.Collections.Generic;
	using UnityEngine;

	public class InitializationQueue
	{
		public IEnumerable<IInitializable> Initializables => ObjectsToInitialize;

		private System.Action CallbackToInvoke { get; set; }
		private List<IInitializable> ObjectsToInitialize { get; set; }

		public InitializationQueue()
		{
			ObjectsToInitialize = new List<IInitializable>();
		}

		public void Add(IInitializable initializable)
		{
			ObjectsToInitialize.Add(initializable);
		}

		public void InitializeAll(System.Action completed)
		{
			// The callback is stored before any element starts, because an element may report
			// completion synchronously inside Initialize.
			CallbackToInvoke = completed;

			foreach (var initializable in ObjectsToInitialize)
			{
				initializable.Initialize(OnSingleElementInitialized);
			}

			// With nothing queued, no element would ever report back, so completion is signalled
			// directly.
			if (ObjectsToInitialize.Count == 0)
			{
				OnSingleElementInitialized();
			}
		}

		private void OnSingleElementInitialized()
		{
			foreach (var initializable in ObjectsToInitialize)
			{
				if (!initializable.Initialized)
				{
					return;
				}
			}

			// Runs once; later completion reports find the callback already cleared.
			var callback = CallbackToInvoke;
			CallbackToInvoke = null;
			callback?.Invoke();
		}
	}

}
