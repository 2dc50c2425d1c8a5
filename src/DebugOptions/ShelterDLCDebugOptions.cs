/*
 * Debug options for the ShelterSandbox state, with the base, weapon and recipe tabs in that order,
 * so the base tab is selected first. The weapon tab appears only while a Rifle is the current
 * weapon.
 */
using Shelter;

namespace DebugOptions
{
    public class ShelterDLCDebugOptions : ContentDebugOptionsBase
    {
        public override GameState ContentState => GameState.ShelterSandbox;

        protected override void InitDependencies()
        {
            debugDrawers.Add(new ShelterDLCBaseDebugView());
            debugDrawers.Add(new ShelterDLCWeaponDebugView());
            debugDrawers.Add(new BaseRecipeManagerDebug());
        }
    }
}
