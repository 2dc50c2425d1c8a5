/*
 * Adds acceptedProducts, the product ids that the container tests built on this class count.
 */
using CS.GUI;
using UnityEngine;

namespace CS.CookingSchool
{
	public class CSTFCProductPartsInContainerBase : CSTFCContainerStateBase
	{
		public int[] acceptedProducts;
	}
}
