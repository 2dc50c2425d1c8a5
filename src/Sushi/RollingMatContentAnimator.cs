/*
 * Plays the roll animation for a mat content. Before the animation starts, every spawned product
 * in each slot is moved under that slot's animation parent, so the products follow the animated
 * transforms. The two callbacks are scheduled as separate delays, both counted from the same
 * start.
 */
using System.Collections.Generic;
using LanleTix;
using UnityEngine;
using System;

namespace Sushi
{
	public class RollingMatContentAnimator : MonoBehaviour
	{
		#region Structs

		[Serializable]
		private class MakiParentData
		{
			#region Properties

			public int       SlotCount => slotCount;
			public Transform Parent    => parent;

			#endregion

			#region Fields

			[SerializeField] private int       slotCount;
			[SerializeField] private Transform parent;

			#endregion
		}

		#endregion

		#region Methods

		public Transform GetMakiParent(int makiSlotCount)
		{
			// Returns null when no entry matches the slot count.
			return makiParentDataCollection.Find(x => x.SlotCount == makiSlotCount)?.Parent;
		}

		public void VisualizeRoll(Action contentSwap, Action finished)
		{
			ParentProducts();
			animator.Play(animationName);

			// contentSwap fires after contentSwapTime and finished after animationDuration, each
			// measured from this call.
			Game.Coroutines.StartWaitForSeconds(contentSwap, contentSwapTime);
			Game.Coroutines.StartWaitForSeconds(finished,    animationDuration);
		}

		private void ParentProducts()
		{
			for (int i = 0; i < rollingMatContent.ProductSlots.Count; i++)
			{
				foreach (SpawnPoint spawnPoint in rollingMatContent.ProductSlots[i].ProductPlacementCollection)
				{
					if (spawnPoint.spawn != null)
					{
						// Slot i maps to productSlotsAnimationParents[i], so that list needs at
						// least as many entries as ProductSlots.
						spawnPoint.spawn.gameObject.transform.parent = productSlotsAnimationParents[i];
					}
				}
			}
		}

		#endregion

		#region Fields

		[SerializeField] private RollingMatContent           rollingMatContent;
		[SerializeField] private List<Transform>             productSlotsAnimationParents;
		[SerializeField] private List<MakiParentData>        makiParentDataCollection;
		[SerializeField] private Animator                    animator;
		[SerializeField] private string                      animationName;
		[SerializeField] private float                       contentSwapTime;
		[SerializeField] private float                       animationDuration;
		private                  Vector3                     makiSpawnPointCachedPosition;
		private                  Quaternion                  makiSpawnPointCachedRotation;
		private                  Transform                   makiSpawnPointCachedParent;

		#endregion
	}
}
