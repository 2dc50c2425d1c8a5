/*
 * A window that shows grating progress. After Initialize stores the controller, the progress
 * image's fill and color follow CurrentProgress01 every frame, with the color blending from the
 * zero-progress color to the full-progress color.
 */
using CS.GUI;
using UnityEngine;

namespace Sushi.GUI {
    public class GUISushiGrating : GUIGenericWindow {
        [SerializeField] private UnityEngine.UI.Image progressImage;
        [SerializeField] private Color zeroProgressColor;
        [SerializeField] private Color fullProgressColor;

        private WasabiGraterContextController contextController;

        public void Initialize(WasabiGraterContextController contextController) {
            this.contextController = contextController;
            RefreshProgressImage();
        }

        public void Deinitialize() {
            contextController = null;
        }

        protected virtual void Update() {
            RefreshProgressImage();
        }

        private void RefreshProgressImage() {
            progressImage.fillAmount = contextController.CurrentProgress01;
            // For example, progress 0.5 fills half the image with the color midway between the
            // two.
            progressImage.color = Color.Lerp(zeroProgressColor, fullProgressColor, contextController.CurrentProgress01);
        }
    }
}
