/*
 * Passes while the player holds a skewer with at least one attached product of the configured ID;
 * holding anything else fails.
 */
using System.Linq;
using CS.Quests;

namespace Shelter.Tutorial
{
    public class CSQCShelterConditionSkewerProduct : CSQuestCondition
    {
        [UnityEngine.SerializeField]
        private int productID;

        public override bool Check()
        {
            if(Player.Me.ActiveMovable is Skewer s)
            {
                return s.AttachedProducts.Any(prod => prod.ID == productID);
            }

            return false;
        }
    }
}
