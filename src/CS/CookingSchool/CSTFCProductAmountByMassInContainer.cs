/*
 * Container test that compares the summed mass of the accepted product parts with requiredAmount,
 * using strictly greater or strictly less depending on condition.
 */
using CS.GUI;
using System.Linq;
using UnityEngine;

namespace CS.CookingSchool
{
	public class CSTFCProductAmountByMassInContainer : CSTFCProductPartsInContainerBase
	{
		public InequalityCondition condition = InequalityCondition.GreaterThan;

		public float requiredAmount;

		public override bool Check(Container container)
		{
			if (container == null)
			{
				return false;
			}
			var products = CookSchoolUtils.GetProductPartsOfIdsFromContainer(container, acceptedProducts);
			var amount = products.Sum(x => x.GetMass());

			if (condition == InequalityCondition.GreaterThan)
			{
				return amount > requiredAmount;
			}
			else if (condition == InequalityCondition.LessThan)
			{
				return amount < requiredAmount;
			}
			// Any other condition value gives false. For example, parts of mass 0.3 and 0.5 sum to
			// 0.8, which passes GreaterThan with requiredAmount 0.5.
			return false;
		}
	}
}
