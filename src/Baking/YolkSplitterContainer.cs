using System.Collections.Generic;
using UnityEngine;

namespace Baking
{
	/// <summary>
	/// Bowl that can sit inside a YolkSplitter and collect egg white; supplies collider copies and
	/// toggles its physics while attached.
	/// </summary>
	public class YolkSplitterContainer : Container
	{
		public SpawnPoint YolkSplitterPositionSpawnPoint { get { return yolkSplitterPositionSpawnPoint; } }
		
		[SerializeField] private GameObject containsTriggerParent = null; //object that holds the visual vertices of container's ContainsTrigger
		[SerializeField] private Vector3 attachedStateContainsTriggerParentScale;
        [SerializeField] private Vector3 detachedStateContainsTriggerParentScale;
        
        [SerializeField] private Rigidbody physicsRigidbody = null; //rigidbody for PHYSICS
		[SerializeField] private SpawnPoint yolkSplitterPositionSpawnPoint = null; //spawn point for Yolk Splitter attach
		[SerializeField] private List<Collider> collisionColliders = null; //colliders for COLLISIONS
		[SerializeField] private List<Collider> predictCollisionColliders = null; //colliders for PREDICTION COLLISION
		[SerializeField] private List<Collider> allColliders = null; //colliders for objects collision detection

		public override void OnLeftClick()
		{
			if (Player.Me.ActiveMovable is YolkSplitter yolkSplitter)
			{
				// The callback runs after the drop completes; AttachYolkSplitterContainer ignores
				// it if the splitter already holds a container.
				ActionsManager.Me.Drop(yolkSplitterPositionSpawnPoint, () =>
				{
					yolkSplitter?.AttachYolkSplitterContainer(this);
				});
			}
			else
			{
				base.OnLeftClick();
			}
		}

		public override void Update()
		{
			base.Update();
		}

		/// <summary>
		/// Called by YolkSplitter in AttachYolkSplitterContainer method.
		/// CollisionColliders are used to disable movement of the container and it's children objects when container is placed inside the YolkSplitter
		/// </summary>
		public List<Collider> CreateCollisionCollidersCopy(Transform parent)
		{
			return CreateCollidersCopy(collisionColliders, parent);
		}
		
		public List<Collider> CreateCollisionPredictionCollidersCopy(Transform parent)
		{
			return CreateCollidersCopy(predictCollisionColliders, parent);
		}
		
		/// <summary>
		/// Called by YolkSplitter when the container is attached. Container is inside YolkSplitter so we need to expand the area within we can place items.
		/// </summary>
		public List<Collider> CreateContainsTriggerCollidersCopy()
		{
			// Returns a new list of the existing trigger colliders, not new colliders.
			return new List<Collider>(ContainsTrigger.Triggers);
		}

		public void SetPhysicsEnabled(bool enabled)
		{
			// Kinematic while attached so the bowl follows the splitter's parenting instead of
			// simulating.
			physicsRigidbody.isKinematic = !enabled;
			predictCollisionColliders.ForEach(collider => collider.enabled = enabled);
			collisionColliders.ForEach(collider => collider.enabled = enabled);
			allColliders.ForEach(collider => collider.enabled = enabled);
		}

		public void SetAttached()
		{
            SetPhysicsEnabled(false);

			if (containsTriggerParent != null)
			{
				containsTriggerParent.transform.localScale = attachedStateContainsTriggerParentScale;
			}
        }
        
		public void SetDetached()
		{
			SetPhysicsEnabled(true);

            if (containsTriggerParent != null)
            {
	            containsTriggerParent.transform.localScale = detachedStateContainsTriggerParentScale;
            }
		}

		private List<Collider> CreateCollidersCopy(List<Collider> colliders, Transform parent)
		{
			List<Collider> colliderList = new List<Collider>();
			
			foreach (Collider collider in colliders)
			{
				// World-space position is kept when reparenting, so copies line up with the
				// originals at attach time.
				Collider collisionColliderCopy = Instantiate(collider, parent, true);
				
				MovableBackup movableBackup = collisionColliderCopy.GetComponent<MovableBackup>();
				if (movableBackup != null)
				{
					// A copied MovableBackup is initialized and bound to the new parent so it
					// moves with the splitter.
					movableBackup.Init();
					movableBackup.Attach(parent);
				}
				
				colliderList.Add(collisionColliderCopy);
			}
			
			return colliderList;
		}
	}
}
