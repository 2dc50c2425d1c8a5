/*
 * Draws a horizontal line from the right edge of one UI rect toward the left edge of another. It
 * does this by parenting a filled image to the left rect and setting its fill amount to the share
 * of the image's width needed to span the gap. It recomputes on Start, on inspector changes and
 * from the context menu.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Shelter.GUI {
    public class GUIConnectingLine : MonoBehaviour {
        [SerializeField]
        private RectTransform leftTransform;

        [SerializeField]
        private RectTransform rightTransform;

        [SerializeField]
        private Image line;

        [SerializeField]
        private float leftRightMargin = 5;

        private void OnValidate() {
            if (line != null) {
                // A horizontal fill from the left makes fillAmount shorten the line from its far
                // end while its start stays fixed.
                line.type = Image.Type.Filled;
                line.fillMethod = Image.FillMethod.Horizontal;
                line.fillOrigin = 0;
            }

            UpdateLine();
        }

        private void Start() {
            UpdateLine();
        }

        [ContextMenu("Update")]
        public void UpdateLine() {
            if (leftTransform == null || rightTransform == null || line == null) {
                return;
            }

            // Rebuilds the left rect's layout first so its size and corner reflect its current
            // content.
            LayoutRebuilder.ForceRebuildLayoutImmediate(leftTransform);
            Rect leftRect = leftTransform.rect;
            Vector3 leftCorner = leftTransform.localToWorldMatrix.MultiplyPoint(new Vector3(leftRect.xMax, leftRect.y));

            Rect rightRect = rightTransform.rect;
            Vector3 rightCorner = rightTransform.localToWorldMatrix.MultiplyPoint(new Vector3(rightRect.xMin, rightRect.y));

            RectTransform lineTransform = line.rectTransform;
            // Pivot at left-middle and anchors at the parent's right-middle put the line's start
            // on the left rect's right edge, shifted by the margin.
            lineTransform.pivot = new Vector2(0, 0.5f);
            lineTransform.anchorMin = new Vector2(1, 0.5f);
            lineTransform.anchorMax = new Vector2(1, 0.5f);
            lineTransform.SetParent(leftTransform, false);
            lineTransform.anchoredPosition = new Vector2(leftRightMargin, 0);

            // The world-space gap minus twice the margin, converted into the left rect's local
            // units. Example: a needed space of 50 and a line width of 200 give fillAmount 0.25. A
            // negative gap gives 0, and a gap wider than the line gives 1.
            float neededHorizontalSpace = leftTransform.InverseTransformVector(new Vector3(rightCorner.x - leftCorner.x - 2 * leftRightMargin, 0)).x;
            float availableFillSpace = lineTransform.sizeDelta.x;

            if (neededHorizontalSpace < 0) {
                line.fillAmount = 0;
            } else if (neededHorizontalSpace > availableFillSpace) {
                line.fillAmount = 1;
            }
            else {
                line.fillAmount = neededHorizontalSpace / availableFillSpace;
            }
        }
    }
}
