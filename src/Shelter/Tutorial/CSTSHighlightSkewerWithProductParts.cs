/*
 * Shows or hides the tutorial outline on each Skewer in the scene whose contents pass both the
 * product quantity check and the product thermal check. CheckSkewer rejects a null skewer and
 * otherwise ANDs the two results, so one failing check leaves that skewer untouched.
 */
using CS.CookingSchool;
using UnityEngine;
using static Shelter.Tutorial.CSShelterExtensions;

namespace Shelter.Tutorial
{
    public class CSTSHighlightSkewerWithProductParts : MonoBehaviour, ICookSchoolTaskSetupOrFinaleElement
    {
        /// <summary>
        /// Defaults to false, so unless it is set in the Inspector, Apply hides outlines.
        /// </summary>
        [SerializeField]
        private bool onOff;
        [SerializeField]
        private bool atFinale;
        [SerializeField]
        private ProductWithQuantity[] productQuantities;
        [SerializeField]
        private ProductWithThermal[] productThermals;

        public bool AtFinale => atFinale;

        public void Apply()
        {
            foreach (var skewer in FindObjectsOfType<Skewer>())
            {
                if (CheckSkewer(skewer))
                    skewer.ShowTutorialOutline(onOff);
            }
        }

        private bool CheckSkewer(Skewer skewer)
        {
            var condition = true;

            if (skewer == null)
                return false;

            condition &= skewer.CheckSkewerProducts(productQuantities);
            condition &= skewer.CheckSkewerProductThermals(productThermals);

            return condition;
        }
    }
}
