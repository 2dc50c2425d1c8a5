/*
 * Completes the tutorial when the caravan trade window opens showing at least one element whose ID
 * is in the configured list. On each open it gathers IDs across all tabs: recipe IDs or price-data
 * IDs, depending on the type field. It then checks them for any overlap with ids. The
 * window-opened hook is added only if the day summary has a trade window screen at attach time.
 */
namespace Shelter.Tutorial
{
using System.Collections.Generic;
using System.Linq;
using Shelter.GUI;
using Shelter.GUI.CaravanTrade;
using UnityEngine;

    public class ShelterCaravanTradeTutorialTracker : ShelterPhaseTutorialTracker
    {
        [SerializeField]
        private List<int> ids;

        [SerializeField]
        private TradeElementType type;

        protected override void AttachToEvents()
        {
            base.AttachToEvents();
            var screen = LanleTix.TemporalSingleton<GUIShelter>.Me.DaySummary.GetScreenOfType<GUICaravanTradeWindow>();
            // Unity's object test is false for both null and destroyed objects.
            if (screen)
            {
                screen.WindowOpened += this.OnOnOpenWindow;
            }
        }

        protected override void DetachFromEvents()
        {
            base.DetachFromEvents();
            if (LanleTix.TemporalSingleton<GUIShelter>.Me)
            {
                var screen = LanleTix.TemporalSingleton<GUIShelter>.Me.DaySummary.GetScreenOfType<GUICaravanTradeWindow>();
                if (screen)
                {
                    screen.WindowOpened -= this.OnOnOpenWindow;
                }
            }
        }

        private void OnOnOpenWindow()
        {
            // Rebuilt on every open, so the check reflects the tabs' contents at that moment.
            List<int> allIds = new List<int>();
            GUICaravanTradeWindow window = (GUICaravanTradeWindow)LanleTix.TemporalSingleton<GUIShelter>.Me.DaySummary.GetScreenOfType<GUICaravanTradeWindow>();
            switch (this.type)
            {
                case TradeElementType.Recipe:
                    foreach (GUICaravanTradeWindowTab tab in window.Tabs.Tabs)
                    {
                        foreach (GUICaravanTradeListElementData caravanElement in tab.CaravanElements)
                        {
                            // Elements of other kinds are skipped, so mixed tabs contribute only
                            // IDs of the selected type.
                            if (caravanElement is GUICaravanTradeListElementRecipeData data)
                            {
                                allIds.Add(data.Recipe.ID);
                            }
                        }
                    }

                    break;
                case TradeElementType.WithPrice:
                    foreach (GUICaravanTradeWindowTab tab in window.Tabs.Tabs)
                    {
                        foreach (GUICaravanTradeListElementData caravanElement in tab.CaravanElements)
                        {
                            if (caravanElement is GUICaravanTradeListElementWithPriceData data)
                            {
                                allIds.Add(data.PriceData.Id);
                            }
                        }
                    }

                    break;
            }


            // Example: allIds {3, 7} and ids {7, 9} intersect to {7}, a count of 1, so completion
            // runs; an empty ids list never completes.
            if (allIds.Intersect(this.ids).Count() > 0)
            {
                this.CompleteTutorial();
            }
        }

        public enum TradeElementType
        {
            Recipe,
            WithPrice
        }
    }
}
