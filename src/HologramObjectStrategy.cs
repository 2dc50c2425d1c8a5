/*
 * Enters hologram placement for a product. It swaps the product's material for HologramManager's
 * hologram material, makes its colliders triggers and its rigidbodies kinematic, adds a
 * HologramTriggerDetector and deactivates the object. The renderer, original material, camera pose
 * and bones are stored on HologramManager for ExitHologramObjectStrategy to restore. A product
 * with its own rigidbody is handled as jointless; otherwise its JointCorrections bones are
 * gathered under the root rigidbody. Ground-plane forward and right from the player toward the
 * destination are also computed.
 */
using UnityEngine;

public class HologramObjectStrategy : BaseContextStrategy
{
	public float Context_Speed { get; set; }

	private GameObject _destGameObject;
	private GameObject _srcGameObject;
	private Renderer _srcRenderer;
	private Rigidbody _srcRigidbody;
	private MeshCollider _srcMeshCollider;

	private Vector3 _forwardDirection;
	private Vector3 _rightDirection;
	private Vector3 _startPosition;

	private bool _firstFrameOfFixedUpdate;

	private Vector2 _delta;

	public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData, ContextStrategies strategy, System.Action callback)
	{
		base.ExecuteContext(srcData, destData, strategy, callback);

		Context_Speed = GetFloatPropertyValue(strategy, "Context_Speed");

		_destGameObject = DestData.gameObject;
		_srcGameObject = SrcData.gameObject;
		_srcRigidbody = SrcData.GetComponent<Rigidbody>();
		_srcRenderer = SrcData.GetComponent<Renderer>();
		_srcMeshCollider = SrcData.GetComponentInChildren<MeshCollider>();

		_srcGameObject.layer = LayerMask.NameToLayer("IngredientAreaTrigger");

		LanleTix.TemporalSingleton<HologramManager>.Me.ProductTrigger = _srcGameObject.AddComponent<HologramTriggerDetector>();
		// Cleared before either setup because the jointed path appends to this list.
		LanleTix.TemporalSingleton<HologramManager>.Me.Bones.Clear();

		if (_srcRigidbody != null)
		{
			SetProductPartWithoutJoints();
		}
		else
		{
			SetProductPartWithJoints();
		}

		_firstFrameOfFixedUpdate = true;

		LanleTix.TemporalSingleton<HologramManager>.Me.StartCameraPosition = Player.Me.CameraPoint.transform.localPosition;
		LanleTix.TemporalSingleton<HologramManager>.Me.StartCameraRotation = Player.Me.CameraPoint.transform.localRotation;
		LanleTix.TemporalSingleton<HologramManager>.Me.ProductRenderer = _srcRenderer;
		LanleTix.TemporalSingleton<HologramManager>.Me.ProductMaterial = _srcRenderer.material;

		_srcRenderer.material = LanleTix.TemporalSingleton<HologramManager>.Me.HologramMaterial;

		var direction = _destGameObject.transform.position - Player.Me.transform.position;
		direction[1] = 0;
		direction = direction.normalized;

		_forwardDirection = direction;
		// Right is forward turned 90 degrees about Y, so forward (0, 0, 1) gives right (1, 0, 0).
		_rightDirection = new Vector3(direction.z, 0, -direction.x);
		_startPosition = Vector3.zero;

		_srcGameObject.SetActive(false);

		Initialize(false);
		return this;
	}

	private void SetProductPartWithoutJoints()
	{
		_srcMeshCollider.isTrigger = true;
		_srcRigidbody.isKinematic = true;
	}

	private void SetProductPartWithJoints()
	{
		var corrections = _srcGameObject.GetComponent<JointCorrections>();

		_srcRenderer = _srcGameObject.GetComponentInChildren<Renderer>();
		// For jointed products, the root rigidbody comes from the UpdateTransform's Source and the
		// renderer from a child.
		_srcRigidbody = _srcGameObject.GetComponent<UpdateTransform>().Source.GetComponent<Rigidbody>();

		foreach (var bone in corrections.BonesRigidbodies)
		{
			bone.gameObject.GetComponentInChildren<Collider>().isTrigger = true;
			bone.isKinematic = true;

			LanleTix.TemporalSingleton<HologramManager>.Me.Bones.Add(bone);

			// Every bone except the root is reparented under the root rigidbody.
			if (bone != _srcRigidbody)
			{
				bone.gameObject.transform.SetParent(_srcRigidbody.transform);
			}

			// Layer 2 is Unity's built-in Ignore Raycast layer.
			SetLayerRecursively(bone.gameObject.transform, 2);
		}

		_srcRigidbody.gameObject.transform.SetParent(null);
		_srcRigidbody.isKinematic = true;

		LanleTix.TemporalSingleton<HologramManager>.Me.ProductTrigger.GetMeshViaProductPart = true;

		_srcGameObject.transform.SetParent(null);
		SetLayerRecursively(_srcGameObject.transform, 2);
		foreach (Transform bone in _srcGameObject.transform)
		{
			bone.gameObject.layer = 2;
		}
	}

	/// <summary>
	/// Sets the layer on a transform and all of its descendants depth first;
	/// ExitHologramObjectStrategy uses it to restore the Ingredient layer.
	/// </summary>
	public static void SetLayerRecursively(Transform obj, int layer)
	{
		obj.gameObject.layer = layer;
		foreach (Transform child in obj)
		{
			SetLayerRecursively(child, layer);
		}
	}

	protected override void FixedUpdate()
	{
	}

	protected override void Update()
	{
	}

	private void Rotate(bool isJoystickAttached)
	{
	}

	private void CameraRotating(bool isJoystickAttached)
	{
	}
}
