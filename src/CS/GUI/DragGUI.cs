/*
 * Lets the player drag a panel with the mouse. OnPointerDown starts a coroutine that runs every
 * frame while the left button is held, measures the pointer's offset from where the press began
 * and hands it to GetNewPosition, which scales, clamps and applies the position.
 */
namespace CS.GUI
{
    using UnityEngine;
    using System.Collections;

    public class DragGUI : MonoBehaviour
    {
        public RectTransform rectToMove;
        public RectOffset padding;

        public void OnPointerDown()
        {
            StartCoroutine(Drag());
        }

        private IEnumerator Drag()
        {
            Vector2 startPosition = rectToMove.anchoredPosition;
            Vector2 startPointer = Input.mousePosition;

            while (Input.GetMouseButton(0))
            {
                Vector2 diff = (Vector2)Input.mousePosition - startPointer;
                Vector2 finalPosition = GetNewPosition(startPosition, diff);
                yield return null;
            }
        }

        protected virtual Vector2 GetNewPosition(Vector2 startPosition, Vector2 delta)
        {
            Vector2 position = startPosition + GUIKitchen.Me.MousePositionToScaledPosition(delta);

            // Y is kept negative, e.g. referenceHeight 1080, bottom 10 and top 20 allow -1070 to
            // -20.
            position = new Vector2(Mathf.Clamp(position.x, padding.left, GUIKitchen.Me.actualWidth - padding.right),
                                Mathf.Clamp(position.y, -GUIKitchen.Me.referenceHeight + padding.bottom, -padding.top));

            rectToMove.anchoredPosition = position;
            return position;
        }
    }
}
