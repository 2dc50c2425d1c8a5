/*
 * Container test that passes when the container's virtual stats hold the mixture fluid above
 * minimumQuantity.
 */
using CS.GUI;
using System.Linq;
using UnityEngine;

namespace CS.CookingSchool
{
	public class CSTFCMixtureInContainer : CSTFCContainerStateBase
	{
		public float minimumQuantity = 10;

		public override bool Check(Container container)
		{
			// The comparison is strict: with the default of 10, a quantity of exactly 10 fails.
			var system = container.virtualProductPartStats.Where(x => x.productID == Constants.Me.fluidInfos.MixtureID).Select(x => new { x.productID, x.quantity }).FirstOrDefault();

			return system != null && system.quantity > minimumQuantity;
		}
	}
}
