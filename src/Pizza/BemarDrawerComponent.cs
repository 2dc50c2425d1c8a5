/*
 * Records which virtual drawer preset and spot a bemar belongs to, and saves and loads it through
 * BemarDrawerComponentSave. BemarBase reads these values at Start to register with the drawer
 * spot. IsAttachedToDrawer is nullable, and BemarBase treats the null default of AttachToDrawer
 * the same as false.
 */
using Pizza.Saves;
using WI;

namespace Pizza
{
    public class BemarDrawerComponent : UnityEngine.MonoBehaviour, IBemarComponent
    {
        public int DrawerPresetID { get; private set; }
        public int DrawerSpotID { get; private set; }
        public bool? IsAttachedToDrawer { get; private set; } 

        public System.Type SaveType => typeof(BemarDrawerComponentSave);

        public BemarComponentSave SaveYourself() => new BemarDrawerComponentSave().Set(this);

        public void LoadData(BemarComponentSave savedData)
        {
            if (savedData is BemarDrawerComponentSave data)
            {
                DrawerPresetID = data.DrawerPresetID;
                IsAttachedToDrawer = data.IsAttachedToDrawer;
                DrawerSpotID = data.DrawerSpotID;
            }
        }

        public void AttachToDrawer(int drawerPresetID = 0, int drawerSpotID = 0, bool? isAttachedToDrawer = null)
        {
            DrawerPresetID = drawerPresetID;
            IsAttachedToDrawer = isAttachedToDrawer;
            DrawerSpotID = drawerSpotID;
        }
        /// <summary>
        /// Sets false explicitly and resets both IDs to 0.
        /// </summary>
        public void DetachFromDrawer()
        {
            DrawerPresetID = 0;
            IsAttachedToDrawer = false;
            DrawerSpotID = 0;
        }
    }
}
