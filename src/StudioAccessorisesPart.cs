/*
 * Makes a piece of a StudioAccessories object break off when its health percent falls to a
 * threshold, and snap back on repair. Init records the local pose and subscribes to the parent's
 * health and repair events. Detach unparents the piece, turns on its physics, sets up collision
 * prediction and plays a crash sound once. Attach restores the parent, pose, body settings and
 * colliders. While detached, collisions are forwarded to the parent's DestructibleBase.
 */
using DarkTonic.MasterAudio;
using System.Collections.Generic;
using UnityEngine;
using LanleTix;

public class StudioAccessorisesPart : DummyMovable
{
	[SerializeField] protected float bodyMas = 1f;
	[SerializeField] private float bodyDrag = 0;
	[SerializeField] private float bodyAngularDrag = 0.05f;
	[Header("Studio Accessories Part"), Header("Settings"), SerializeField] protected float percentHpValueToDetach;

	[SerializeField] protected List<Collider> collidersToDisable = new List<Collider>();
	[SerializeField] private bool destroyRigibody;
	[SerializeField] private bool disableColliderOnStart;

	protected StudioAccessories studioAccessories;
	protected MeshRenderer meshRenderer;
	private Transform parent;
	private Vector3 position;
	private Quaternion rotation;
	private Rigidbody rigidbody;
	private Rigidbody connectedBody;
	public bool isSaperate;
	private bool crashSoundWasPlayed;

	public override void Awake()
	{
		base.Awake();
		SaveIsBlocked = true;
		// The parent is captured here, before Init, so Attach can return the part to it.
		parent = transform.parent;
		Init();
	}

	public virtual void Init()
	{
		if (PhysicsController.Renderers.Count == 0)
		{
			PhysicsController.FindRenderers();
		}

		studioAccessories = GetComponentInParent<StudioAccessories>();
		// Without a StudioAccessories above it, the part keeps its physics and this component
		// enabled and never detaches.
		if (studioAccessories == null) return;
		position = transform.localPosition;
		rotation = transform.localRotation;
		id = studioAccessories.id;

		studioAccessories.OnHpChanged += OnHpChanged;
		studioAccessories.OnRepaired += Attach;

		meshRenderer = GetComponent<MeshRenderer>();

		// Physics and this component stay off until Detach, so an attached part does not move on
		// its own.
		PhysicsController.enabled = false;
		enabled = false;

		foreach (Collider collider in collidersToDisable)
		{
			if (collider == null) continue;

			collider.enabled = !disableColliderOnStart;
		}

		// Colliders on the other parts are switched on once the light part falls off.
		if (studioAccessories.LightPart != null && studioAccessories.LightPart != this)
		{
			studioAccessories.LightPart.OnDetached += EnableColliders;
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		if (studioAccessories != null)
		{
			studioAccessories.OnHpChanged -= OnHpChanged;
			studioAccessories.OnRepaired -= Attach;
		}
	}

	protected virtual void OnHpChanged()
	{
		var percentHpValue = studioAccessories.PercentHpValue;
		// Detach fires once health is at or below the threshold while the part is attached; the
		// sound flag keeps the crash sound to one play.
		if (!isSaperate && percentHpValueToDetach >= percentHpValue)
		{
			Detach();
		}
	}

	protected virtual void Detach()
	{
		transform.parent = null;
		enabled = true;
		PhysicsController.enabled = true;
		isSaperate = true;

		// With destroyRigibody set, the part has a Rigidbody only while detached; one is added and
		// registered here when the controller holds none.
		if (destroyRigibody && PhysicsController.MoveRigidbody == null)
		{
			rigidbody = gameObject.AddComponent<Rigidbody>();  
			PhysicsController.SetMoveRigidbody(rigidbody);
		}

		SetDefaultMoveRidigbodyValues();
		PhysicsController.myContainsTrigger = collider;
		cantPickup = false;

		PhysicsController.MovableBackup.Detach();

		// Collision prediction is built only when none exists; Attach destroys its object, so the
		// next detach builds it again.
		if (PhysicsController.CPController == null)
		{
			PhysicsController.SetupPredictingCollisions();
		}

		PhysicsController.MovableBackup.AddMovablebackToChildren();

		EnableColliders();
		PlaySound();
	}

	private void PlaySound()
	{
		// The flag is never cleared, so a part that is repaired and broken again stays silent.
		if (crashSoundWasPlayed) return;
		MasterAudio.PlaySound("SFX_DestroyThinStand");
		crashSoundWasPlayed = true;
	}

	protected virtual void EnableColliders()
	{
		foreach (Collider collider in collidersToDisable)
		{
			if (collider == null) continue;

			collider.enabled = true;
		}
	}

	private void SetDefaultMoveRidigbodyValues()
	{
		PhysicsController.MoveRigidbody.mass = bodyMas;
		PhysicsController.MoveRigidbody.drag = bodyDrag;
		PhysicsController.MoveRigidbody.angularDrag = bodyAngularDrag;
		PhysicsController.MoveRigidbody.isKinematic = false;
		PhysicsController.MoveRigidbody.useGravity = true;
		PhysicsController.MoveRigidbody.constraints = ~RigidbodyConstraints.FreezeAll;
	}

	protected virtual void Attach()
	{

		foreach (Collider collider in collidersToDisable)
		{
			if (collider == null) continue;
			collider.enabled = !disableColliderOnStart;
		}

		// Unity's overloaded null check ends the method if this component was destroyed, since
		// Attach can arrive through the repair event; the colliders above are still reset.
		if (this == null) return;

		if (destroyRigibody)
		{
			gameObject.RemoveComponentRecursive<Rigidbody>();
		}
        else
        {
			// Without destroyRigibody, the body is kept but made kinematic and gravity-free, so it
			// follows its parent.
			PhysicsController.MoveRigidbody.isKinematic = true;
			PhysicsController.MoveRigidbody.useGravity = false;
		} 
		isSaperate = false;
		transform.SetParent(parent);
		transform.localPosition = position;
		transform.localRotation = rotation;
		PhysicsController.enabled = false;
		PhysicsController.myContainsTrigger = null;
		cantPickup = true;

		PhysicsController.MovableBackup.Attach(parent);

		if (PhysicsController.CPController != null)
		{
			Destroy(PhysicsController.CPController.gameObject);
		}
	}

	/// <summary>
	/// Changes where the next Attach puts the part.
	/// </summary>
	public void SetNewParent(Transform parent)
	{
		this.parent = parent;
	}

	private void OnCollisionEnter(Collision other)
	{
		if (isSaperate && studioAccessories != null) studioAccessories.DestructibleBase.CollisionEnter(other);
	}
}
