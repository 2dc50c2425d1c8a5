/*
 * Places the tooltip at the screen centre, projected at the main camera's near clip plane.
 * Afterwards it optionally clamps the local x and y to the bounds and sets the local z to zero.
 */
using UnityEngine;

namespace CS.GUI
{
    public class TooltipAgentWithPlane : TooltipAgent
    {
        public Plane plane;

        public bool hasBoundsX;
        public bool hasBoundsY;

        public Vector2 boundsX;
        public Vector2 boundsY;

        protected Vector3 GetPositionFromPlane()
        {
            return Camera.main.ScreenToWorldPoint(new Vector3(Screen.width / 2, Screen.height / 2, Camera.main.nearClipPlane));
        }
        public override Vector3 GetPosition()
        {
            return GetPositionFromPlane();
        }

        protected override void AfterPositionUpdate()
        {
            base.AfterPositionUpdate();

            if (hasBoundsX)
            {
                Vector3 v = transform.localPosition;
                // boundsX holds the minimum in x and the maximum in y; boundsY works the same way.
                v.x = Mathf.Clamp(v.x, boundsX.x, boundsX.y);
                transform.localPosition = v;
            }

            if (hasBoundsY)
            {
                Vector3 v = transform.localPosition;
                v.y = Mathf.Clamp(v.y, boundsY.x, boundsY.y);
                transform.localPosition = v;
            }

            // The cast drops z, so the tooltip sits flat on its parent's plane.
            transform.localPosition = (Vector2)transform.localPosition;
        }
    }
}
