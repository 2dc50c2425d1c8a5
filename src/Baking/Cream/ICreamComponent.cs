/*
 * A cream piece that is set up from cream data, executed at a point under a parent transform, and
 * baked with a list of peer components into a cake. Its create-request callback is settable.
 */
namespace Baking.Cream
{
	using System;
	using UnityEngine;

	public interface ICreamComponent
	{
		MeshFilter MeshFilter { get; }
		MeshRenderer MeshRenderer { get; }
		Action<ICreamComponent, Transform> OnCreateRequest { get; set; }
		CreamShapeType CreamShapeType { get; }

		void Initialize(CreamDataDefinitionInstance creamData);
		void Execute(Vector3 point, Transform parent);
		void Bake(System.Collections.Generic.List<ICreamComponent> creamComponentsCollection, Cake cake);
	}
}
