/*
 * Makes the tooltip follow the virtual cursor while the cursor is active and enabled, falling back
 * to the screen-centre position otherwise.
 */
using CS.GUI;

namespace CS.GUI
{
    public class TooltipAgentWithVirtualCursor : TooltipAgentWithPlane
    {
        public WorldSpaceVirtualCursor virtualCursor;

        public override UnityEngine.Vector3 GetPosition()
        {
            if (virtualCursor != null && virtualCursor.isActiveAndEnabled)
                return virtualCursor.transform.position;
            else
                return base.GetPosition();
        }
    }
}
