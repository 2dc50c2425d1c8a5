/*
 * Wraps the SpawnPoint that holds a cardboard's dish. DishInSpot exposes the point's spawned
 * object as a Container. After Initialize, the point's register and unregister events are passed
 * on as SpotContentGiven and SpotContentTaken; Deinitialize unsubscribes.
 */
namespace Cardboards
{
	using System;
	using UnityEngine;

	public class CardboardDishSpot : MonoBehaviour
	{
		public event Action SpotContentGiven;
		public event Action SpotContentTaken;
		
		[SerializeField]
		private SpawnPoint dishTarget;

		public Container DishInSpot
		{
			get {
				return dishTarget.spawn as Container;
			}
		}

		public void Initialize()
		{
			AttachToEvents();
		}

		public void Deinitialize()
		{
			DetachFromEvents();
		}

		public void LockSpot()
		{


		}

		public void UnlockSpot()
		{
		}

		private void AttachToEvents()
		{
			dishTarget.MovableRegistered += HandleOnMovableRegistered;
			dishTarget.MovableUnregistered += HandleOnMovableUnregistered;
		}

		public void DetachFromEvents()
		{
			dishTarget.MovableRegistered -= HandleOnMovableRegistered;
			dishTarget.MovableUnregistered -= HandleOnMovableUnregistered;
		}

		/// <summary>
		/// The movable argument is dropped, so listeners learn only that something arrived, not
		/// what.
		/// </summary>
		private void HandleOnMovableRegistered(IMovable movable)
		{
			if (SpotContentGiven != null)
			{
				SpotContentGiven();
			}
		}

		private void HandleOnMovableUnregistered(IMovable movable)
		{
			if (SpotContentTaken != null)
			{
				SpotContentTaken();
			}
		}
	}
}
