/*
 * One recipe button on the tablet list. It shows the recipe's image, name, special-order icon and
 * remaining time, and recolours a ribbon by the share of time left. Click invokes the Action set
 * by the list that spawned it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace CS.GUI.ScreenUI
{
    public class TabletGUIRecipeChoiceButton : MonoBehaviour
    {
        [SerializeField] private Image image;
        [SerializeField] private Image ribbon;
        [SerializeField] private Image specialOrderIcon;
        [SerializeField] private Text nameText;
        [SerializeField] private Text timerText;

        private Recipe recipe;
        private int lastTime = int.MaxValue;
        /// <summary>
        /// The value -1 matches none of the ribbon types 0 to 3, so the first UpdateRibbon call
        /// always assigns a sprite.
        /// </summary>
        private int lastRibbonType = -1;

        public Action Action;
        /// <summary>
        /// Must hold at least four sprites: index 0 for more than half the time left, then 1, 2 and
        /// 3 for the lower bands.
        /// </summary>
        public Sprite[] spritesToUse;

        public void SetData(Recipe r)
        {
            recipe = r;
            (nameText as AutoLocalizedText).text = "recipe_" + r.ID;
            if (r.image)
            {
                image.sprite = r.image;
                image.enabled = true;
            }
            else image.enabled = false;
            
            // The special-order icon is set at the end of the frame rather than immediately.
            Game.Coroutines.StartWaitForEndOfFrame(() => LanleTix.TemporalSingleton<SpecialOrderIcon>.Me.SetSpecialIcon(r, specialOrderIcon, false));

            // When recipes are not time-constrained, the ribbon is hidden.
            if (Game.CurrentClassicGameService.StandardTime.IsRecipeTimeConstrained == false)
                ribbon.gameObject.SetActive(false);
        }

        private void UpdateRibbon(float value)
        {
            // Maps the fraction of time left to a type: above 0.5 gives 3, above 0.2 gives 2,
            // above 0 gives 1, and anything else gives 0. For example, 0.4 gives type 2 and sprite
            // index 1.
            int type = 0;
            if (value> 0.5f) type = 3;
            else if (value > 0.2f) type = 2;
            else if (value > 0f) type = 1;
            else type = 0;

            //optymalizacja żeby nie zmieniać za każdym razem sprite'a na ten sam
            if (type != lastRibbonType) {
                switch (type)
                {
                    case 3:
                        ribbon.sprite = spritesToUse[0];
                        break;
                    case 2:
                        ribbon.sprite = spritesToUse[1];
                        break;
                    case 1:
                        ribbon.sprite = spritesToUse[2];
                        break;
                    case 0:
                        ribbon.sprite = spritesToUse[3];
                        break;
                }
                lastRibbonType = type;
            }
        }

        public void Click()
        {
            if(Action != null) Action();
        }

        void Update()
        {
            timerText.text = Recipe.TimeToMinuteString(recipe.RemainingTime);
            // Fraction of the estimated time still left; EstimatedTime 100 and currentTime 60 give
            // 0.4.
            float value = (recipe.EstimatedTime - recipe.currentTime) / recipe.EstimatedTime;
            int curTime = (int)recipe.RemainingTime;
            // The ribbon is reconsidered only when the whole-number remaining time changes, not
            // every frame.
            if (curTime != lastTime) {
                UpdateRibbon(value);
                lastTime = curTime;
            }
        }
    }
}
