/*
 * Turns physics for a holder's loose products on or off depending on how far the holder is tilted.
 * While the holder is tilted past enablePhysicsTiltAngle, every loose product moves freely. Once
 * it is upright, a coroutine checks each physics step and pins every product that has slowed below
 * both sleep thresholds to productAttachRigidbody with a FixedJoint. Holder events start this
 * settling pass for added products and free products that leave.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace LooseObjects
{
	[RequireComponent(typeof(LooseObjectsHolder))]
	public class LooseObjectsHolderPhysicsController : MonoBehaviour
	{
		[SerializeField]
		private LooseObjectsHolder looseObjectsHolder;
		[SerializeField]
		private Rigidbody productAttachRigidbody;

		[Tooltip("Content physics will be enabled if container is tilted by greater than this value.")]
		[SerializeField]
		private float enablePhysicsTiltAngle = 30;

		[SerializeField]
		private float velocitySleepThreshold = 0.05f;
		[SerializeField]
		private float angularVelocitySleepThreshold = 0.1f;

		/// <summary>
		/// A key is present only while that product is pinned; the value is the joint that is
		/// destroyed to free it.
		/// </summary>
		private readonly Dictionary<ProductPartLooseComponent, FixedJoint> existingJoints = new Dictionary<ProductPartLooseComponent, FixedJoint>();

		private bool isContentPhysicsEnabled;

		private Coroutine disablePhysicsCoroutine;

		private void Start()
		{
			looseObjectsHolder.LooseProductAdded += LooseObjectsHolderOnLooseProductAdded;
			looseObjectsHolder.LooseProductsRemoved += LooseObjectsHolderOnLooseProductsRemoved;

			// The starting state comes from the current tilt, so an upright holder begins settling
			// any content it already has.
			SetContentPhysicsEnabled(IsHolderTilted());
		}

		private void OnDestroy()
		{
			looseObjectsHolder.LooseProductAdded -= LooseObjectsHolderOnLooseProductAdded;
			looseObjectsHolder.LooseProductsRemoved -= LooseObjectsHolderOnLooseProductsRemoved;
		}

		private void LooseObjectsHolderOnLooseProductAdded(ProductPartLooseComponent looseProduct)
		{
			StartDisablePhysicsCoroutineIfNeeded();
		}

		private void LooseObjectsHolderOnLooseProductsRemoved(ProductPartLooseComponent looseProduct)
		{
			// The product is freed only when it no longer belongs to any holder.
			if (looseProduct.LooseObjectsHolder == null)
			{
				SetProductPhysicsEnabled(looseProduct, true);
			}
		}

		private void Update()
		{
			if (IsHolderTilted())
			{
				if (!isContentPhysicsEnabled)
				{
					SetContentPhysicsEnabled(true);
				}
			}
			else
			{
				if (isContentPhysicsEnabled)
				{
					SetContentPhysicsEnabled(false);
				}
			}
		}

		private bool IsHolderTilted()
		{
			// Example: with the default 30, a holder rolled 45 degrees away from world up counts
			// as tilted, and one at 20 degrees does not.
			return Vector3.Angle(Vector3.up, transform.up) > enablePhysicsTiltAngle;
		}

		private void SetContentPhysicsEnabled(bool value)
		{
			isContentPhysicsEnabled = value;

			if (value)
			{
				if (disablePhysicsCoroutine != null)
				{
					StopCoroutine(disablePhysicsCoroutine);
					disablePhysicsCoroutine = null;
				}

				foreach (ProductPartLooseComponent looseProduct in looseObjectsHolder.LooseProductsRead)
				{
					SetProductPhysicsEnabled(looseProduct, true);
				}
			}
			else
			{
				StartDisablePhysicsCoroutineIfNeeded();
			}
		}

		private void StartDisablePhysicsCoroutineIfNeeded()
		{
			// Requires content, an upright holder and no pass already running, so repeated adds
			// never start a second coroutine.
			if (looseObjectsHolder.LooseProductsRead.Count > 0 && !isContentPhysicsEnabled && disablePhysicsCoroutine == null)
			{
				disablePhysicsCoroutine = StartCoroutine(DisableContentPhysicsCoroutine());
			}
		}

		private IEnumerator DisableContentPhysicsCoroutine()
		{
			WaitForFixedUpdate waitForFixedUpdate = new WaitForFixedUpdate();

			// Repeats once per physics step until no non-kinematic product is still moving.
			while (DisableSleepingContentPhysics())
			{
				yield return waitForFixedUpdate;
			}

			disablePhysicsCoroutine = null;
		}

		private bool DisableSleepingContentPhysics()
		{
			bool stillProcessing = false;

			foreach (ProductPartLooseComponent looseObject in looseObjectsHolder.LooseProductsRead)
			{
				Rigidbody rigidbody = looseObject.Rigidbody;

				// Kinematic bodies are skipped and never keep the pass running.
				if (!rigidbody.isKinematic)
				{
					if (!IsSleeping(rigidbody))
					{
						stillProcessing = true;
					}
					else
					{
						SetProductPhysicsEnabled(looseObject, false);
					}
				}
			}

			return stillProcessing;
		}

		private bool IsSleeping(Rigidbody rigidbody)
		{
			// Both speeds must be under their thresholds. Under the defaults, velocity 0.03 with
			// angular velocity 0.2 still counts as moving.
			return rigidbody.velocity.magnitude < velocitySleepThreshold && rigidbody.angularVelocity.magnitude < angularVelocitySleepThreshold;
		}

		private void SetProductPhysicsEnabled(ProductPartLooseComponent looseProduct, bool value)
		{
			if (value)
			{
				if (existingJoints.TryGetValue(looseProduct, out FixedJoint joint))
				{
					Destroy(joint);
					existingJoints.Remove(looseProduct);
				}
			}
			else
			{
				if (!existingJoints.ContainsKey(looseProduct))
				{
					// Leftover velocity is zeroed before the joint is attached.
					StopRigidbody(looseProduct.Rigidbody);

					FixedJoint joint = looseProduct.gameObject.AddComponent<FixedJoint>();
					joint.connectedBody = productAttachRigidbody;
					existingJoints.Add(looseProduct, joint);
				}
			}
		}

		private void StopRigidbody(Rigidbody rigidbody)
		{
			rigidbody.velocity = Vector3.zero;
			rigidbody.angularVelocity = Vector3.zero;
		}
	}
}
