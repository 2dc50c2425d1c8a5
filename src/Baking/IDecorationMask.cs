/*
 * Provides the collider used as a decoration mask.
 */
namespace Baking
{
	using UnityEngine;

	public interface IDecorationMask
	{
		Collider MaskCollider { get; }
	}
}
