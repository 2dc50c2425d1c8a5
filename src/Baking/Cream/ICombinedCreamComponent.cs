/*
 * A combined cream piece with a settable base cream type and shape, plus its GameObject, mesh
 * filter and renderer.
 */
namespace Baking.Cream
{
	using UnityEngine;

	public interface ICombinedCreamComponent
	{
		CreamType BaseCreamType { get; set; }
		CreamShapeType BaseCreamShapeType { get; set; }
		GameObject GameObject { get; }
		MeshFilter MeshFilter { get; }
		MeshRenderer MeshRenderer { get; }
	}
}
