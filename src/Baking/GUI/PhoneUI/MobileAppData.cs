/*
 * Asset holding one phone app's icons, localization ids for its name and description, and a
 * sandbox-availability flag.
 */
using CS.GUI;
using UnityEngine;

namespace Baking.GUI.PhoneUI
{
    [CreateAssetMenu(menuName = "CS/MobileAppData", fileName = "MobileAppData", order = 109)]
    public class MobileAppData : ScriptableObject
    {
        public Sprite icon;
        public Sprite notificationIcon;
        public string nameLocID;
        public string descriptionLocID;
        public bool shouldBeAvaiableInSandbox;
    }
}
