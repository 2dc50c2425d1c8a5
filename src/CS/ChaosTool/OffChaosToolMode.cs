/*
 * Inert mode with Id "off": every flag, combat mode included, is false and no handler is
 * overridden.
 */
namespace CS.ChaosTool
{
    public class OffChaosToolMode : ChaosToolMode
    {
        public override bool LeftClickEnabled => false;
        public override bool RightClickEnabled => false;
        public override bool CombatModeEnabled => false;
        public override string Id => "off";
        public override bool LeftHoldEnabled => false;
        public override bool RightHoldEnabled => false;
    }
}
