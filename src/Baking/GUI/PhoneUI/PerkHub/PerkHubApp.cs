
/*
 * After base initialization, adds an open handler that notifies the baking service's smartphone
 * events. The null-conditionals skip it when either is missing.
 */
namespace Baking.GUI.PhoneUI.PerkHub
{
    public class PerkHubApp : MobileApp
    {
        protected override void InitView()
        {
            base.InitView();

            OnOpen += delegate
            {
                Game.Services.GetService<BakingService>()?.SmartphoneEvents?.NotifySmartphonePerkApplicationOpened();
            };
        }
    }
}
