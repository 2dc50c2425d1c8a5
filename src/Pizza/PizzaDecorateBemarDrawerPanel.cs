/*
 * Colours one indicator image per drawer preset. All indicators get the disabled colour, then the
 * one at the bemar frame's current preset index gets the active colour. The frame is looked up on
 * the first Show and its spawn-point update event is subscribed then. Later updates refresh the
 * indicators until OnDestroy unsubscribes.
 */
using UnityEngine;
using UnityEngine.UI;

using LanleTix;

namespace Pizza
{
    public class PizzaDecorateBemarDrawerPanel : MonoBehaviour
    {
        private static readonly Color ACTIVE_DRAWER_PRESET_COLOR = new Color(0.83f, 0.64f, 0.34f);
        private static readonly Color DISABLED_DRAWER_PRESET_COLOR = new Color(0.37f, 0.33f, 0.3f);

        [SerializeField]
        private Image[] presetIndicators;

        private BemarsFrame bemarFrame;

        private void OnDestroy()
        {
            if (this.bemarFrame != null)
            {
                this.bemarFrame.VirtualDrawer.UpdateDrawerSpawnPoints -= this.UpdatePresetIndicators;
            }
        }

        public void Show()
        {
            gameObject.SetActive(true);
            if (this.bemarFrame == null)
            {
                this.bemarFrame = Game.KitchenServices?.ObjectContainer?.GetObject<BemarsFrame>();
                this.bemarFrame.VirtualDrawer.UpdateDrawerSpawnPoints += this.UpdatePresetIndicators;
            }
            this.UpdatePresetIndicators();
        }

        public void Hide()
        {
            this.gameObject.SetActive(false);
        }

        private void UpdatePresetIndicators()
        {
            for (int i = 0; i < this.presetIndicators.Length; ++i)
            {
                this.presetIndicators[i].color = PizzaDecorateBemarDrawerPanel.DISABLED_DRAWER_PRESET_COLOR;
            }

            // CurrentPresetID is used directly as an index, so it must lie in
            // 0..presetIndicators.Length-1.
            this.presetIndicators[this.bemarFrame.VirtualDrawer.CurrentPresetID].color = PizzaDecorateBemarDrawerPanel.ACTIVE_DRAWER_PRESET_COLOR;
        }
    }
}
