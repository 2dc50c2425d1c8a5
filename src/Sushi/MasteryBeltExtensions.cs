/*
 * Belt helpers: an ordering check on the enum values, and a localization key built from the
 * numeric value, such as DLC_Sushi_BeltColor_2.
 */
namespace Sushi
{
    public static class MasteryBeltExtensions
    {
        public static bool IsContainedIn(this MasteryBelt beltA, MasteryBelt beltB)
        {
            return beltA <= beltB;
        }

        public static string LocId(this MasteryBelt belt)
        {
            return $"DLC_Sushi_BeltColor_{(int)belt}";
        }
    }
}
