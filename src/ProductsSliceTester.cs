/*
 * Test harness that swaps to a second camera, spawns a product group at this spawn point and
 * slices it along a random plane, keeping the first slice.
 */
using System.Collections;
using System.Collections.Generic;
using DranoRia.MuffinSlicer;
using UnityEngine;
using LanleTix;

public class ProductsSliceTester : MonoBehaviour
{
	public Camera second;

	private SpawnPoint sp;

	private ProductPart firstR;

	private Vector2 scrollPos;

	private void Start()
	{
		sp = GetComponent<SpawnPoint>();
		Player.Me.enabled = false;
		Camera.main.enabled = false;
		second.enabled = true;
	}

	private void Slice(ProductGroup pg)
	{
		if (firstR != null)
		{
			Object.DestroyImmediate(firstR);
		}
		sp.spawn = null;
		TemporalSingleton<ProductsManager>.Me.CreateProduct(pg.id, sp, false);
		StartCoroutine(Wait());
	}

	private IEnumerator Wait()
	{
		// spawn is cleared before CreateProduct, so the loop waits frame by frame until the new
		// product is assigned.
		while (sp.spawn == null)
		{
			yield return null;
		}
		ProductPart component = (ProductPart)sp.spawn;
		if (component != null)
		{
			component.enabled = false;
			component.PhysicsController.MoveRigidbody.isKinematic = true;
			// The world origin and a random unit direction are converted into this object's local
			// space to build the slicing plane.
			Matrix4x4 worldToLocalMatrix = base.transform.worldToLocalMatrix;
			Vector3 p_point = worldToLocalMatrix.MultiplyPoint3x4(Vector3.zero);
			Vector3 normalized = worldToLocalMatrix.MultiplyVector(Random.onUnitSphere).normalized;
			Vector4 plane = MuffinSliceCommon.planeFromPointAndNormal(p_point, normalized);
			List<GameObject> slices = component.Sliceable.Slice(plane);
			firstR = slices[0].GetComponent<ProductPart>();
			Object.Destroy(slices[1]);
		}
	}
}
