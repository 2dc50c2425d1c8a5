/*
 * Each physics step, projects a fading shape under whatever movable the player holds. It keeps a
 * copy of the movable stripped down to its renderers in step with the movable, and places a child
 * camera just above and a child projector just below the movable's renderer bounds. A downward
 * raycast then finds the ground, and the distance to it sets the projector material's alpha. The
 * projector is switched off when nothing is held or the ray hits nothing. Awake must run first,
 * since it finds both child components.
 */
using System;
using UnityEngine;
using LanleTix;

public class MovableShadowController : MonoBehaviour
{
	private void Awake()
	{
		this.projector = base.GetComponentInChildren<Projector>();
		this.shadowCamera = base.GetComponentInChildren<Camera>();
		// Working on a new material lets this controller change the alpha without writing to the
		// material it was assigned.
		this.projector.material = new Material(this.projector?.material);
		this.layerMask = 1073745921;
	}

	/// <summary>
	/// Either copies only the listed renderers, each without its children, under an empty root at
	/// the movable's pose, or clones the whole movable. The copy is then stripped to Transform,
	/// Renderer and MeshFilter components and moved to layer 14.
	/// </summary>
	private GameObject CreateCopyOfMovableRenderes(IMovable movable)
	{
		GameObject gameObject = null;
		if (movable.PhysicsController.useOnlyRenderersForMovableShadow)
		{
			gameObject = new GameObject();
			gameObject.transform.SetPositionAndRotation(movable.gameObject.transform.position, movable.gameObject.transform.rotation);
			foreach (Renderer renderer in movable.PhysicsController.Renderers)
			{
				GameObject rendererCopy = UnityEngine.Object.Instantiate<GameObject>(renderer.gameObject);
				rendererCopy.transform.DestroyChildrenImmediate();
				rendererCopy.transform.SetParent(gameObject.transform);
			}
		}
		else
		{
			gameObject = UnityEngine.Object.Instantiate<GameObject>(movable.gameObject, movable.gameObject.transform.position, movable.gameObject.transform.rotation, null);
		}
		gameObject.RemoveComponentsExcluding(new Type[]
		{
			typeof(Transform),
			typeof(Renderer),
			typeof(MeshFilter)
		}, true);
		gameObject.SetLayerRecursive(14, new int[0]);
		return gameObject;
	}

	/// <summary>
	/// The field is not cleared here; once Unity finishes the destroy, the null check in
	/// FixedUpdate sees null and a new copy is built for the next held movable.
	/// </summary>
	private void DeleteCopyOfMovableRenderes()
	{
		if (this.currentCopiedMovable != null)
		{
			UnityEngine.Object.Destroy(this.currentCopiedMovable.gameObject);
		}
	}

	private void FixedUpdate()
	{
		IMovable activeMovable = Player.Me.ActiveMovable;
		if (activeMovable == null)
		{
			this.DisableSight();
			this.DeleteCopyOfMovableRenderes();
			return;
		}
		if (this.currentCopiedMovable == null)
		{
			this.currentCopiedMovable = this.CreateCopyOfMovableRenderes(activeMovable);
		}
		this.currentCopiedMovable.transform.position = activeMovable.gameObject.transform.position;
		this.currentCopiedMovable.transform.rotation = activeMovable.gameObject.transform.rotation;
		// Without a current renderer, the projector keeps whatever enabled state and colour it had
		// on the previous step.
		if (activeMovable.PhysicsController.CurrentRenderer == null)
		{
			return;
		}
		Bounds bounds = activeMovable.PhysicsController.CurrentRenderer.bounds;
		base.transform.position = Player.Me.HandSpawnPoint.transform.position;
		// Looking at the point straight below at y = 0 makes the camera face downward. It then
		// sits 0.01 above the top of the bounds, and the projector sits 0.01 below the bottom.
		this.shadowCamera.transform.LookAt(this.shadowCamera.transform.position.With(null, new float?(0f), null));
		this.shadowCamera.transform.position = this.shadowCamera.transform.position.With(null, new float?(bounds.max.y + CameraOffset), null);
		this.projector.transform.LookAt(this.projector.transform.position.With(null, new float?(0f), null));
		this.projector.transform.position = this.projector.transform.position.With(null, new float?(bounds.min.y - CameraOffset), null);
		// The ray starts 0.0025 below the bounds, at the rig's horizontal position, and only hits
		// layers in layerMask. With no hit, hit.collider is null.
		Physics.Raycast(base.transform.position.With(null, new float?(bounds.min.y - RaycastOffset), null), this.projector.transform.forward, out this.hit, float.PositiveInfinity, this.layerMask);
		if (this.hit.collider != null)
		{
			if (this.projector != null && this.projector.material != null)
			{
				this.EnableSight();
				float distanceToGround = Vector3.Distance(base.transform.position.With(null, new float?(bounds.min.y - CameraOffset), null), this.hit.point);
				Color color = this.projector.material.GetColor("_Color");
				// With MaxDistance 2, a distance of 1.6 gives 1 - 0.8 = 0.2. Any distance under
				// 1.4 clamps to 0.3 and any distance over 1.8 clamps to 0.1, so only that band
				// changes the alpha.
				float shadowAlpha = Mathf.Clamp(1f - Mathf.Clamp01(distanceToGround / this.MaxDistance), MinAlpha, MaxAlpha);
				Color value = color.With(-1f, -1f, -1f, shadowAlpha);
				this.projector.material.SetColor("_Color", value);
				return;
			}
			Debug.LogErrorFormat("[MovableShadowController] Projector is broken! Movable: {0}", new object[]
			{
				activeMovable.gameObject.name
			});
			return;
		}
		else
		{
			this.DisableSight();
		}
	}

	public void EnableSight()
	{
		if (!this.projector.enabled)
		{
			this.projector.enabled = true;
		}
	}

	public void DisableSight()
	{
		if (this.projector.enabled)
		{
			this.projector.enabled = false;
		}
	}

	private const float CameraOffset = 0.01f;

	private const float RaycastOffset = 0.0025f;

	private const float MinAlpha = 0.1f;

	private const float MaxAlpha = 0.3f;

	/// <summary>
	/// Distance at which the alpha term reaches zero, before it is clamped to MinAlpha.
	/// </summary>
	[SerializeField]
	private float MaxDistance = 2f;

	private GameObject currentCopiedMovable;

	private Camera shadowCamera;

	private Projector projector;

	private LayerMask layerMask;

	private RaycastHit hit;
}
