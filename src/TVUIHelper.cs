/*
 * Tests whether the TV cursor is hovering over a round control, measured in the circle's local
 * space.
 */
using UnityEngine;
using CS.GUI.TV;

public class TVUIHelper : MonoBehaviour
{
    public static bool CursorInCircle(TVUIOrdersChoice choiceMenu, RectTransform circleRT, RectTransform top, RectTransform left, RectTransform topForward)
    {
        Vector3 cursorPos = circleRT.InverseTransformPoint(choiceMenu.TV.cursorSprite.position);
        Vector3 leftPos = circleRT.InverseTransformPoint(left.position);
        Vector3 topPos = circleRT.InverseTransformPoint(top.position);

        // Hovered only when the cursor object is active, the vector from topForward to top has a
        // positive dot product with the main camera's forward, and the cursor is closer to the
        // circle's pivot than the left marker is.
        return (choiceMenu.TV.cursorSprite.gameObject.activeInHierarchy &&
                Vector3.Dot(Camera.main.transform.forward, top.transform.position - topForward.transform.position) > 0 &&
                cursorPos.magnitude < leftPos.magnitude);
    }
}
