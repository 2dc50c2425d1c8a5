/*
 * Two-segment heat bar. Heat from 0 to 100 fills the ok image, heat above 100 fills the overdone
 * image, and both are clamped to full. The bar stays invisible below 0.1 heat, while force hidden,
 * and after Awake until the first Refresh.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Sushi.GUI.Hovers
{
    public class GUISushiThermalProgressBar : MonoBehaviour
    {
        [SerializeField]
        private Image okImage;
        [SerializeField]
        private Image overdoneImage;
        [SerializeField]
        private CanvasGroup myGroup;

        private bool isForceHidden;

        protected virtual void Awake()
        {
            myGroup.alpha = 0f;
        }

        public void Refresh(float heat)
        {
            if (heat < 0.1f || isForceHidden)
            {
                myGroup.alpha = 0;
                return;
            }
            
            myGroup.alpha = 1;
            
            // Example: heat 150 gives ok 100 (fill 1) and overdone 50 (fill 0.5), and heat 250
            // fills both completely.
            var overdone = Mathf.Clamp(heat - 100, 0, 100);
            var ok = Mathf.Clamp(heat, 0, 100);

            okImage.fillAmount = ok / 100;
            overdoneImage.fillAmount = overdone / 100;
        }

        public void SetForceHidden(bool hidden)
        {
            isForceHidden = hidden;
        }
    }
}
