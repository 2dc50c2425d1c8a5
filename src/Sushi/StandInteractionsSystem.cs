/*
 * Picks and runs one stand interaction at a time from a serialized list. Each entry pairs an
 * interaction with an input action and a hint label. On each TryExecute call, if no interaction is
 * current, the first entry in list order whose interaction can run and whose input was just
 * pressed gets executed. If none fires, every interaction gets to outline its objects. A current
 * interaction blocks all others until it stops executing. ForceComplete ends the current one at
 * once.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using UnityEngine;

namespace Sushi
{
    public class StandInteractionsSystem : MonoBehaviour
    {
        [Serializable]
        private class InteractionData
        {
            [SerializeField] private StandInteraction interaction;

            [SerializeField]
            private string inputHint;

            [SerializeField] private InteractionInputAction inputAction;
            public StandInteraction Interaction => interaction;
            public string InputHint => inputHint;

            public InteractionInputAction InputAction => inputAction;
        }

        [SerializeField] private List<InteractionData> interactions;
        public StandInteraction CurrentActiveInteraction => currentActiveInteraction;
        private StandInteraction currentActiveInteraction;

        public void TryExecute(Clickable clickable)
        {
            // A current interaction blocks new ones; once it has stopped executing it is cleared
            // here, but nothing else is started until the next call.
            if (currentActiveInteraction != null)
            {
                if (!currentActiveInteraction.IsExecuting)
                {
                    currentActiveInteraction = null;
                }

                return;
            }

            foreach (InteractionData interactionData in interactions)
            {
                var interaction = interactionData.Interaction;
                // The input is checked only after CanExecute succeeds, so inputs for interactions
                // that cannot run are never queried.
                if (!interaction.CanExecute(clickable) ||
                    !IsInputTriggered(interactionData.InputAction, interactionData.InputHint))
                {
                    continue;
                }

                currentActiveInteraction = interaction;
                interaction.Execute(clickable);
                return;
            }

            // Reached only when nothing was executed, so outlines are shown while the player has
            // not yet triggered an interaction.
            HighlightInteractableObjects(clickable);
        }

        public void ForceComplete()
        {
            if (currentActiveInteraction != null && currentActiveInteraction.IsExecuting)
            {
                currentActiveInteraction.Complete();
                currentActiveInteraction = null;
            }
        }

        private void HighlightInteractableObjects(Clickable clickable)
        {
            foreach (InteractionData interactionData in interactions)
            {
                interactionData.Interaction.HighlightInteractableObjects(clickable);
            }
        }

        private bool IsInputTriggered(InteractionInputAction inputAction, string localizedLabelId)
        {
            switch (inputAction)
            {
                case InteractionInputAction.LeftClick:
                    return Game.Input.LeftClick.GetButtonDown(true, localizedLabelId);
                case InteractionInputAction.RightClick:
                    return Game.Input.RightClick.GetButtonDown(true, localizedLabelId);
                case InteractionInputAction.SpecialAction:
                    return Game.Input.SpecialAction.GetButtonDown(true, localizedLabelId);
                default:
                    // None and any undefined value end here.
                    throw new InvalidEnumArgumentException();
            }
        }

        private enum InteractionInputAction
        {
            None,
            LeftClick,
            RightClick,
            SpecialAction
        }
    }
}
