/*
 * Scales a drag delta from screen pixels into UI units, clamps the result inside the padding, and
 * applies it to the dragged rect.
 */
using UnityEngine;

namespace CS.GUI
{
    public class DragGUIWorldSpace : DragGUI
    {
        protected override Vector2 GetNewPosition(Vector2 startPosition, Vector2 delta)
        {
            // Pixels are scaled by UI resolution height over screen height, then divided by
            // coverage; for example, 1080 over 2160 with coverage 1 halves the delta.
            Vector2 position = startPosition + delta * (GUI.ScreenUI.ScreenGUI.Me.Resolution.y / Screen.height) / GUI.ScreenUI.ScreenGUI.Me.ScreenHeightCoverage;
            position = new Vector2(Mathf.Clamp(position.x, padding.left - GUI.ScreenUI.ScreenGUI.Me.Resolution.x, padding.right), Mathf.Clamp(position.y, padding.bottom - GUI.ScreenUI.ScreenGUI.Me.Resolution.y, padding.top));
            rectToMove.anchoredPosition = position;
            return position;
        }
    }
}
