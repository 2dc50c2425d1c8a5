/*
 * Keeps one clock per active faction order and shows the panel only while some clock is visible.
 * Clocks come from a pool that starts with the scene template. GetNext reuses an inactive clock or
 * clones the template under the same parent. Orders already active at Start get clocks at once,
 * and later activations arrive by event. Every clock event reruns UpdateMinimized, which switches
 * the minimized background to a warning when any shown order has one day left.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Shelter.GUI
{
    public class GUIShelterOrdersPanel : MonoBehaviour
    {
        [SerializeField] private GUIOrdersPanelClock clockTemplate;

        [SerializeField] private GameObject normalRepresentation;
        [SerializeField] private GameObject minimizedRepresentation;
        [SerializeField] private Image minimizedBg;
        [SerializeField] private Sprite normalMinimizedBg;
        [SerializeField] private Sprite warningMinimizedBg;

        private readonly List<GUIOrdersPanelClock> spawnedClocks = new List<GUIOrdersPanelClock>();
        
        private void Start()
        {
            // The template is pooled and hidden like any other clock, so the first order reuses it
            // rather than cloning.
            spawnedClocks.Add(clockTemplate);
            clockTemplate.StateChanged += OnClockStateChanged;
            clockTemplate.gameObject.SetActive(false);
            // Orders that are already active get clocks here; later activations come through
            // OrderActivated.
            foreach (FactionOrder order in Game.CurrentShelterGameService.FactionsService.CurrentFaction.Orders)
            {
                if (order.State == FactionOrderState.Active)
                {
                    FactionsServiceOnOrderActivated(order);
                }
            }

            Game.CurrentShelterGameService.FactionsService.OrderActivated += FactionsServiceOnOrderActivated;
            UpdateMinimized();
        }

        private void OnDestroy()
        {
            Game.CurrentShelterGameService.FactionsService.OrderActivated -= FactionsServiceOnOrderActivated;
        }

        private void FactionsServiceOnOrderActivated(FactionOrder order)
        {
            GUIOrdersPanelClock clock = GetNext();
            clock.Set(order);
            clock.gameObject.SetActive(true);
            UpdateMinimized();
        }

        private GUIOrdersPanelClock GetNext()
        {
            foreach (GUIOrdersPanelClock orderClock in spawnedClocks)
            {
                if (!orderClock.gameObject.activeSelf)
                {
                    return orderClock;
                }
            }

            // A new clone is subscribed and pooled immediately, so it is reused after its order
            // ends.
            var newClock = Instantiate(clockTemplate, clockTemplate.transform.parent);
            newClock.StateChanged += OnClockStateChanged;
            spawnedClocks.Add(newClock);
            return newClock;
        }

        private void OnClockStateChanged(GUIOrdersPanelClock deactivatedClock)
        {
            UpdateMinimized();
        }

        /// <summary>
        /// Both representations are switched together. The loop stops at the first shown clock with
        /// exactly one day left. Otherwise the normal background is used, and both representations
        /// show only if some clock is active.
        /// </summary>
        private void UpdateMinimized()
        {
            bool showSomething = false;
            foreach (GUIOrdersPanelClock orderClock in spawnedClocks)
            {
                if (orderClock.gameObject.activeSelf)
                {
                    showSomething = true;
                    if (orderClock.FactionOrder.DaysLeft == 1)
                    {
                        minimizedBg.sprite = warningMinimizedBg;
                        minimizedRepresentation.SetActive(true);
                        normalRepresentation.SetActive(true);
                        return;
                    }
                }
            }

            minimizedBg.sprite = normalMinimizedBg;
            minimizedRepresentation.SetActive(showSomething);
            normalRepresentation.SetActive(showSomething);
        }
    }
}
