/*
 * Switches animation for every GUIFloatingItem under this background. The list is gathered in
 * Awake and gathered again on a call that finds it empty.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace CS.GUI
{
    public class GUIMainMenuBackground : MonoBehaviour
    {
        private List<GUIFloatingItem> movableElements = new List<GUIFloatingItem>();

        private void Awake()
        {
            movableElements = GetComponentsInChildren<GUIFloatingItem>().ToList();
        }

        public void HandleMovableElements(bool isAnimationEnabled)
        {
            if (movableElements.Count == 0)
            {
                movableElements = GetComponentsInChildren<GUIFloatingItem>().ToList();
            }

            for (int i = 0; i < movableElements.Count; i++)
            {
                movableElements[i].ShouldAnimate = isAnimationEnabled;
            }
        }
    }
}
