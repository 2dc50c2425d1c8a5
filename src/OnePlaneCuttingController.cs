using UnityEngine;

/// <summary>
/// Clip controller of one renderer, bound to the camera that clips it. It registers itself with
/// WaterClipCamera while enabled; other cameras swap its renderer to the alternate material and
/// its own camera reverts it.
/// </summary>
public class OnePlaneCuttingController : MonoBehaviour
{
	public Camera clipCamera;

	public Renderer rend;

	public Material otherMaterial;

	private Material ownMaterial;

	private void Awake()
	{
		if (rend == null)
		{
			rend = GetComponent<Renderer>();
		}
		if (rend != null)
		{
			ownMaterial = rend.sharedMaterial;
		}
	}

	private void OnEnable()
	{
		if (!WaterClipCamera.OnePlaneCuttingControllers.Contains(this))
		{
			WaterClipCamera.OnePlaneCuttingControllers.Add(this);
		}
	}

	private void OnDisable()
	{
		WaterClipCamera.OnePlaneCuttingControllers.Remove(this);
	}

	/// <summary>
	/// A null material means the controller's own alternate material.
	/// </summary>
	public void SetOtherMaterial(Material material)
	{
		Material alternate = material != null ? material : otherMaterial;
		if (rend != null && alternate != null)
		{
			rend.sharedMaterial = alternate;
		}
	}

	public void RevertMaterial()
	{
		if (rend != null && ownMaterial != null)
		{
			rend.sharedMaterial = ownMaterial;
		}
	}
}
