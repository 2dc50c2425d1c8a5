/*
 * Inspector wrapper that creates a CanvasGroupVisibilityController on Awake and keeps a typed
 * reference to it, so OnValidate can push edited inspector values into the live controller.
 */
using UnityEngine;

namespace CS.GUI
{
    public class CanvasGroupVisibilityControllerMono : VisibilityControllerMono
    {
        [SerializeField]
        private CanvasGroup canvasGroup;
        [SerializeField]
        private float defaultTime = 0.2f;
        [SerializeField]
        private bool useUnscaledTime = true;

        private CanvasGroupVisibilityController controller;

        /// <summary>
        /// Before Awake the controller is null, and edits only change the serialized fields, which
        /// CreateController reads later.
        /// </summary>
        private void OnValidate()
        {
            if (controller != null)
            {
                controller.CanvasGroup = canvasGroup;
                controller.DefaultAnimationTime = defaultTime;
                controller.UseUnscaledTime = useUnscaledTime;
            }
        }

        protected override IVisibilityController CreateController()
        {
            controller = new CanvasGroupVisibilityController(canvasGroup, defaultTime, useUnscaledTime);

            return controller;
        }
    }
}
