/*
 * A setup step that allows or blocks use of the checkout spawn point, depending on lockOn.
 */
using UnityEngine;

namespace CS.CookingSchool
{
    public class CSTSCheckoutLock : MonoBehaviour, ICookSchoolTaskSetupElement
    {
        [SerializeField]
        private bool lockOn;

        /// <summary>
        /// A static cache shared by every instance. It is looked up again only when it is null, for
        /// example after the object is destroyed.
        /// </summary>
        private static CheckoutSpawnPoint target;

        public void Apply()
        {
            if (target == null)
            {
                target = Object.FindObjectOfType<CheckoutSpawnPoint>();
            }
            target.CanUseCheckout = !lockOn;
        }
    }
}
