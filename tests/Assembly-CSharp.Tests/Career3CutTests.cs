using System.Collections.Generic;
using DranoRia.MuffinSlicer;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class Career3CutTests
{
	private static Mesh Cube()
	{
		var mesh = new Mesh();
		mesh.vertices = new[]
		{
			new Vector3(-0.5f, -0.5f, -0.5f), new Vector3(0.5f, -0.5f, -0.5f), new Vector3(0.5f, 0.5f, -0.5f), new Vector3(-0.5f, 0.5f, -0.5f),
			new Vector3(-0.5f, -0.5f, 0.5f), new Vector3(0.5f, -0.5f, 0.5f), new Vector3(0.5f, 0.5f, 0.5f), new Vector3(-0.5f, 0.5f, 0.5f)
		};
		mesh.triangles = new[]
		{
			0, 2, 1, 0, 3, 2, 4, 5, 6, 4, 6, 7, 0, 1, 5, 0, 5, 4,
			3, 6, 2, 3, 7, 6, 0, 4, 7, 0, 7, 3, 1, 2, 6, 1, 6, 5
		};
		return mesh;
	}

	[Fact]
	public void AKnifeCutSplitsThePartInTwoWhoseMassAndQuantityAddUpToTheWhole()
	{
		Career2Kitchen.Start();
		new GameObject("Products").AddComponent<StandardProductsManager>();
		var go = new GameObject("carrot");
		go.AddComponent<MeshFilter>().sharedMesh = Cube();
		go.AddComponent<MeshRenderer>();
		go.AddComponent<Sliceable>();
		go.AddComponent<Rigidbody>().mass = 2f;
		var part = go.AddComponent<ProductPart>();
		part.stats = new ProductPartStats { productID = 1, quantity = 100f, flavour = new ProductFlavour { mainValues = new float[0] }, thermalGoodness = new ThermalGoodness() };
		part.sliceEnabled = true;
		EngineLoop.Step(2);

		List<ProductPart> cut = part.KnifeCut(part.Sliceable.GetPlaneInLocalSpace(new Vector3(0.25f, 0f, 0f), Vector3.right));

		Assert.Equal(2, cut.Count);
		Assert.NotSame(cut[0].stats, cut[1].stats);
		Assert.Equal(2f, cut[0].PhysicsController.MoveRigidbody.mass + cut[1].PhysicsController.MoveRigidbody.mass, 4);
		Assert.Equal(100f, cut[0].stats.quantity + cut[1].stats.quantity, 4);
		Assert.Equal(25f, Mathf.Min(cut[0].stats.quantity, cut[1].stats.quantity), 0);
		Assert.Equal(1, cut[0].Sliceable.CutCount);
	}
}
