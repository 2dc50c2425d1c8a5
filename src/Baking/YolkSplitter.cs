/*
 * Implements an egg-separating device that is also a container. Left-clicking with an egg moves
 * the egg to the split point, punches it down and splits it; if a YolkSplitterContainer is
 * attached, fresh egg-white fluid is also added to that container. Attaching copies the
 * container's collision, prediction and contains-trigger colliders onto this device and freezes
 * the container. Detaching through the special action destroys those copies, restores the original
 * triggers, unfreezes the container and picks up the splitter. Saves store the attached
 * container's global id, and after the scene loads the splitter is moved back onto that container
 * and reattached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DG.Tweening;
using DG.Tweening.Core;
using LanleTix;

namespace Baking
{
	/// <summary>
	/// This represents a device (an attachable movable one) that is able to split a Egg into its Egg White and Egg Yolk.
	/// The usage is: users have to pick a Egg and place it into the spawn by left-clicking.
	/// Next they can shortly wait, and the Egg White automatically will be placed into a YolkSplitterContainer.
	/// </summary>
	public class YolkSplitter : Container
	{
		/// <summary>
		/// Null means nothing is attached; while this is set, AttachYolkSplitterContainer ignores
		/// further calls.
		/// </summary>
		public YolkSplitterContainer AttachedYolkSplitterContainer { get; private set; }

		[SerializeField] private SpawnPoint eggSplitPositionSpawnPoint = null;
		[SerializeField] private CollisionPredictionController collisionPredictionController = null;
		/// <summary>
		/// The punch offset along world down and the duration in seconds; the duration is also
		/// passed to Egg.SplitYolk.
		/// </summary>
		[SerializeField] private float yolkSplitEggPunchOffset = 0.05f;
		[SerializeField] private float yolkSplitSecondsDelay = 0.25f;

		private const int EggWhiteID = 2000;
		
		private List<Collider> ContainerCollisionColliders { get; set; }
		private List<Collider> ContainerPredictCollisionColliders { get; set; }
		private List<Collider> ContainerContainsTriggerColliders { get; set; }
		/// <summary>
		/// A snapshot of the triggers taken in Start; ResetContainsTriggersOnDettach destroys any
		/// trigger not in this list.
		/// </summary>
		private List<Collider> TriggersOriginal = null;
		/// <summary>
		/// The delegate is kept so that the same instance can be unsubscribed; a new lambda would
		/// not match.
		/// </summary>
		private Action AfterLoadAction = null;

		public override void OnLeftClick()
		{
			if ((Player.Me.ActiveMovable is Egg egg))
			{
				// The split runs only in the move callback, after the egg reaches the spawn point.
				ActionsManager.Me.Move(egg, eggSplitPositionSpawnPoint, () =>
				{
					SplitYolk(egg);
				});
			}
			else
			{
				base.OnLeftClick();
			}
		}

		public override void Start()
		{
			base.Start();
			// ToList makes a separate list, so triggers added later do not change the snapshot.
			TriggersOriginal = ContainsTrigger.Triggers.ToList(); //save original state triggers for reverting
		}

		public override void Update()
		{
			base.Update();

			// Detach input is checked every frame before the separate hint.
			if (ShouldDetachContainer())
			{
				DetachContainer();
			}

			SeparateHintContainer();
		}

		public void ApplyLoad(YolkSplitterSave save)
		{
			// If no container was attached, nothing happens; otherwise the lookup waits until
			// scene loading completes.
			if (save.attachedSplitter)
			{
				AfterLoadAction = () => Me_OnLoadSceneComplete(save);
				GameManager.Me.OnLoadSceneComplete += AfterLoadAction;
			}
		}

		private void Me_OnLoadSceneComplete(YolkSplitterSave save)
		{
			// If a service is missing the null-conditionals yield null, and FirstOrDefault yields
			// null if no container has the saved id; either way the reattach is skipped.
			YolkSplitterContainer cont = Game.KitchenServices?.ObjectContainer?.GetObjects<YolkSplitterContainer>().FirstOrDefault(y => y.GlobalId == save.attachedYolkSplitterContainerGlobalId);
			if (cont != null)
			{
				ActionsManager.Me.Move(this, cont.YolkSplitterPositionSpawnPoint, () =>
				{
					AttachYolkSplitterContainer(cont);
				});
			}

			// Unsubscribes whether or not a container was found, so the handler runs once.
			GameManager.Me.OnLoadSceneComplete -= AfterLoadAction;
		}

		private void SeparateHintContainer()
		{
			// The hint is shown only while this splitter is hovered and an egg is held.
			if (Game.KitchenServices.KitchenInput.hoveredClickable == this && Player.Me.ActiveMovable != null && Player.Me.ActiveMovable is Egg)
			{
				Game.Input.LeftClick.GetButtonDown(true, "desc_separate");
			}
		}

		public void AttachYolkSplitterContainer(YolkSplitterContainer yolkSplitterContainer)
		{
			if (AttachedYolkSplitterContainer != null)
			{
				return;
			}

			AttachedYolkSplitterContainer = yolkSplitterContainer;
			// The copies are kept in lists so that DetachContainer can destroy them later.
			ContainerCollisionColliders = AttachedYolkSplitterContainer.CreateCollisionCollidersCopy(_mbCollidersToClone.transform);
			ContainerPredictCollisionColliders = AttachedYolkSplitterContainer.CreateCollisionPredictionCollidersCopy(collisionPredictionController.transform);
			SetContainsTriggersOnAttach();
			AttachedYolkSplitterContainer.SetAttached();
			AttachedYolkSplitterContainer.GetComponent<MovableBackup>().Attach(transform);
			// Colliders are collected last so that prediction includes the new copies.
			collisionPredictionController.CollectColliders();
		}

		private void SetContainsTriggersOnAttach()
		{
            // The container's own trigger object is switched off, and its box sizes are copied
            // onto this splitter's trigger object.
            AttachedYolkSplitterContainer.ContainsTrigger.gameObject.SetActive(false);
			ContainerContainsTriggerColliders = AttachedYolkSplitterContainer.CreateContainsTriggerCollidersCopy();
            // The foreach casts each element to BoxCollider, so a collider of another type would
            // throw.
            foreach (BoxCollider boxCollider in ContainerContainsTriggerColliders)
            {
	            CopyBoxCollider(boxCollider, ContainsTrigger.gameObject);
            }
			ContainsTrigger.IgnoreIsBelow = true;
			ContainsTrigger.SetTriggers();
		}

		private BoxCollider CopyBoxCollider(BoxCollider original, GameObject destination)
		{
			// Only isTrigger, size and center are copied.
			BoxCollider copy = destination.AddComponent<BoxCollider>();
			copy.isTrigger = original.isTrigger;
			copy.size = original.size;
			copy.center = original.center;
			return copy;
		}

		private bool ShouldDetachContainer()
		{
			// Requires an attached container, this splitter hovered, an empty hand and the special
			// action pressed.
			return AttachedYolkSplitterContainer != null
			       && Game.KitchenServices.KitchenInput.hoveredClickable == this
			       && Player.Me.ActiveMovable == null
			       && Game.Input.SpecialAction.GetButtonDown(true, "DLC_CC_UI_eggsplit_split");
		}

		private void DetachContainer()
		{
			ContainerCollisionColliders.ForEach(collider => Destroy(collider.gameObject));
			ContainerPredictCollisionColliders.ForEach(collider => Destroy(collider.gameObject));
			
			// Movables below the splitter are detached before the triggers are reset.
			DettachMovables();
			ResetContainsTriggersOnDettach();
			
			AttachedYolkSplitterContainer.GetComponent<MovableBackup>().Detach();
			AttachedYolkSplitterContainer.transform.parent = null;
			AttachedYolkSplitterContainer.SetDetached();
			AttachedYolkSplitterContainer = null;
			
			collisionPredictionController.CollectColliders();

			// The contains-trigger list holds the container's own triggers, not copies, so only
			// the list is cleared.
			ContainerCollisionColliders.Clear();
			ContainerPredictCollisionColliders.Clear();
			ContainerContainsTriggerColliders.Clear();
			
			// The splitter ends up in the player's hand after detaching.
			ActionsManager.Me.Pick(this);
		}

		private void DettachMovables()
		{
			foreach (var value in MovablesRecursive.Where(value => value.PhysicsController.transform.IsBelow(transform, transform.up.Abs())))
			{
				ContainsTrigger.Detach(value.PhysicsController, value.PhysicsController.MovableBackup);
			}
		}

		private void ResetContainsTriggersOnDettach()
		{
			foreach (BoxCollider boxCollider in ContainsTrigger.Triggers)
			{
				if (!TriggersOriginal.Contains(boxCollider))
				{
					Destroy(boxCollider);
				}
			}

			ContainsTrigger.SetTriggers();
			ContainsTrigger.IgnoreIsBelow = false;
			// Runs while the container reference is still set, before DetachContainer nulls it.
			AttachedYolkSplitterContainer.ContainsTrigger.gameObject.SetActive(true);
		}

		private void SplitYolk(Egg egg)
		{
			DOGetter<Vector3> getter = () => egg.PhysicsController.MoveRigidbody.position;
			DOSetter<Vector3> setter = (x) => egg.PhysicsController.MoveRigidbody.MovePosition(x);
			// Kinematic mode lets the tween drive the position through MovePosition; the punch
			// uses one vibrato and zero elasticity.
			egg.PhysicsController.MoveRigidbody.isKinematic = true;
			DG.Tweening.DOTween.Punch(getter, setter, Vector3.down * yolkSplitEggPunchOffset, yolkSplitSecondsDelay, 1, 0f);
			egg.SplitYolk(this, yolkSplitSecondsDelay);

			// The egg white is added at once, not after the split delay.
			if (AttachedYolkSplitterContainer != null)
			{
				AddWhiteEggToContainer();
			}
		}

		private void AddWhiteEggToContainer()
		{
			ProductGroup eggWhiteProduct = LanleTix.TemporalSingleton<ProductsManager>.Me.GetProductGroup(EggWhiteID);
			// The amount added equals the product group's quantity, so a quantity of 30 adds 30.
			float capacity = eggWhiteProduct.stats.quantity;
			ProductPartStats newEggWhiteStats = eggWhiteProduct.stats.CloneToPartStats(eggWhiteProduct.id, ProductType.Liquid, capacity);
			// Wraps the single part as a mixture fluid; the out value is discarded.
			ProductPartStats eggWhite = ProductPartStats.PrepareFluid(new List<ProductPartStats>() {newEggWhiteStats}, Game.Configurations.Common.Products.GetProductByID(Constants.Me.fluidInfos.MixtureID).stats, out var _);
			AttachedYolkSplitterContainer.AddFluidToContainer(eggWhite, capacity, eggWhite.temperature);
		}

		/// <summary>
		/// Virtual product hits are ignored by this device.
		/// </summary>
		public override void OnVirtualProductsHit(Dictionary<ProductPartStats, float> virtualProducts, float quantity, bool containsFluid, float temperature) { }

		public override ISavePack SaveYourself()
		{
			YolkSplitterSave save = new YolkSplitterSave();
			return save.Set(this);
		}
	}
}
