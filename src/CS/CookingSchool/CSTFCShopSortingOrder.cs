/*
 * Passes while the static current sort mode of the shop box equals sortMode.
 */
using CS.GUI;
using UnityEngine;

namespace CS.CookingSchool
{
    public class CSTFCShopSortingOrder : MonoBehaviour, ICookSchoolTaskFinishCondition
    {
        public GUIBoxOfStuff.SortMode sortMode;

        public bool Check()
        {
            return GUIBoxOfStuff.currentSortMode == sortMode;
        }
    }
}
