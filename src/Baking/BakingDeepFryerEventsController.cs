/*
 * Forwards clicks on the deep fryer's switches, baskets and fryer buttons to the baking service as
 * one shared "interacted with deep fryer" notification. Handlers are attached in Awake and
 * detached in OnDestroy by walking the same three serialized lists, so an element added or removed
 * between those calls would not be paired up.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Baking
{
    public class BakingDeepFryerEventsController : MonoBehaviour
    {
        [SerializeField]
        private List<Switch> allSwitches;
        [SerializeField]
        private List<BakingDeepFryerBasket> allBaskets;
        [SerializeField]
        private List<FrierButton> allFrierButtons;

        protected virtual void Awake()
        {
            allSwitches.ForEach(element => element.OnClick += HandleOnElementClicked);
            allBaskets.ForEach(element => element.LeftClicked += HandleOnElementClicked);
            allFrierButtons.ForEach(element => element.LeftClicked += HandleOnElementClicked);
        }

        protected virtual void OnDestroy()
        {
            allSwitches.ForEach(element => element.OnClick -= HandleOnElementClicked);
            allBaskets.ForEach(element => element.LeftClicked -= HandleOnElementClicked);
            allFrierButtons.ForEach(element => element.LeftClicked -= HandleOnElementClicked);
        }

        private void HandleOnElementClicked()
        {
            // Both lookups are null-conditional, so a click is dropped without error when no
            // BakingService is registered or its OthersEvents is null.
            Game.Services.GetService<BakingService>()?.OthersEvents?.NotifyInteractedWithDeepFryer();
        }
    }
}
