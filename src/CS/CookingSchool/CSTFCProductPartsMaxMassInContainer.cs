/*
 * Container test that passes when the heaviest accepted product part weighs less than maxMass.
 * When there are no accepted parts, the result is trueIfNoParts.
 */
using CS.GUI;
using UnityEngine;

namespace CS.CookingSchool
{
	public class CSTFCProductPartsMaxMassInContainer : CSTFCProductPartsInContainerBase
	{
		public bool trueIfNoParts;
		public float maxMass = 0.1f;

		public override bool Check(Container container)
		{
			if (container == null)
			{
				return false;
			}
			var products = CookSchoolUtils.GetProductPartsOfIdsFromContainer(container, acceptedProducts);

			if (products.Count == 0)
			{
				return trueIfNoParts;
			}

			var maxInPack = 0f;
			foreach(var product in products)
			{
				var mass = product.GetMass();
				if(mass > maxInPack)
				{
					maxInPack = mass;
				}
			}
			// The comparison is strict: with maxMass 0.1, a part weighing exactly 0.1 fails.
			return maxInPack < maxMass;
		}
	}
}
