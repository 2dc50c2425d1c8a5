/*
 * Gates a context action from source onto target: anything other than a booster applied to a plant
 * pot passes, while a booster passes only when it is usable and the pot is Planted.
 */
namespace Shelter.Farm;

using UnityEngine;

public class BoosterContextCheck : MonoBehaviour
{
	public static bool CheckBoosterContextObjects(ContextObjectData srcObjectData, ContextObjectData dstObjectData)
	{
		if (srcObjectData == null || dstObjectData == null)
		{
			return true;
		}
		Booster booster = srcObjectData.GetComponent<Booster>();
		PlantPot plantPot = dstObjectData.GetComponent<PlantPot>();
		if (booster == null || plantPot == null)
		{
			return true;
		}
		if (!booster.IsBoosterUsable)
		{
			return false;
		}
		if (plantPot.CurrentState != PlantPot.PlantPotStates.Planted)
		{
			return false;
		}
		return true;
	}
}
