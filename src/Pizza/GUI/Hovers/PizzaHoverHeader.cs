/*
 * Shows the tracked pizza's name, quantity and taken heat, polling the heat every frame and
 * showing zero heat when no pizza is tracked.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Pizza.GUI.Hovers
{
    public class PizzaHoverHeader : MonoBehaviour
    {
        [SerializeField] private AutoLocalizedTextMeshProUGUI tmpName;
        [SerializeField] private TextMeshProUGUI tmpQuantity;
        [SerializeField] private Image nameBackground;
        [SerializeField] private Image greenBar;
        [SerializeField] private Image redBar;
        [SerializeField] private Color colorDark;
        [SerializeField] private Color colorLight;

        private PizzaBase trackedPizza;
        
        private void Update()
        {
            if (trackedPizza != null)
            {
                SetHeat(trackedPizza.PizzaHeatTakerComponent.TakenHeat);
            }
            else
            {
                SetHeat(0.0f);
            }
        }

        public void SetTrackedPizza(PizzaBase pizza)
        {
            trackedPizza = pizza;
        }

        public void SetHeat(float heat)
        {
            // Heat above 0.01 switches on the name background and the light text colour; anything
            // lower counts as unheated.
            var isActivated = heat > 0.01f;
            nameBackground.gameObject.SetActive(isActivated);
            tmpName.color = tmpQuantity.color = isActivated ? colorLight : colorDark;
            // Heat 100 fills the green bar. Unity clamps fillAmount to 0–1, so heat 150 gives a
            // full green bar and a half red bar (0.5), while heat 40 leaves the red bar at −0.6,
            // which shows as empty.
            var progress = heat * 0.01f;
            greenBar.fillAmount = progress;
            redBar.fillAmount = progress - 1;
        }
    }
}
