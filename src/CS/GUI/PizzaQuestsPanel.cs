/*
 * Hides the quests panel while the pizza day summary view is opening and shows it again when that
 * view closes, but only while the pizza tutorial is active. The view is fetched from the kitchen
 * object container at Start, and fetched again at OnDestroy to unsubscribe; if none is found,
 * nothing is hooked.
 */
using CS.Quests;
using UnityEngine;
using Pizza.GUI.DaySummary;

namespace CS.GUI
{
    public class PizzaQuestsPanel : QuestsPanel
    {
        protected virtual void Start()
        {
            PizzaDaySummaryView view = Game.KitchenServices.ObjectContainer?.GetObject<PizzaDaySummaryView>();
            if (view != null)
            {
                view.WindowOpening += HandleSkipDayOnBeforeOpenWindow;
                view.WindowClosed += HandleSkipDayOnCloseWindow;
            }
        }

        protected virtual void OnDestroy()
        {
            PizzaDaySummaryView view = Game.KitchenServices.ObjectContainer?.GetObject<PizzaDaySummaryView>();
            if (view != null)
            {
                view.WindowOpening -= HandleSkipDayOnBeforeOpenWindow;
                view.WindowClosed -= HandleSkipDayOnCloseWindow;
            }
        }

        private void HandleSkipDayOnBeforeOpenWindow()
        {
            // A missing tutorial controller counts as inactive.
            if (LanleTix.TemporalSingleton<PizzaTutorialController>.Me?.Active ?? false)
            {
                Game.Coroutines.StartCoroutine(HideRoutine(null, null));
            }
        }

        private void HandleSkipDayOnCloseWindow()
        {
            if (LanleTix.TemporalSingleton<PizzaTutorialController>.Me?.Active ?? false)
            {
                Game.Coroutines.StartCoroutine(ShowRoutine(null, null));
            }
        }
    }
}
