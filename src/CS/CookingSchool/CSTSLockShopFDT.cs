/*
 * Setup step that copies shopLockOn into the first-play tutorial's static BlockShop flag, blocking
 * or unblocking the shop.
 */
namespace CS.CookingSchool
{
    using CS.GUI.ScreenUI;
    using UnityEngine;
    
    public class CSTSLockShopFDT : MonoBehaviour, ICookSchoolTaskSetupElement
    {
        [SerializeField] bool shopLockOn;
        
        public void Apply()
        {
            FirstPlayTutorial.BlockShop = shopLockOn;
        }
    }
}
