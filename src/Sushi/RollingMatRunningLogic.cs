/*
 * On each update, the mat's interactions system tries to run an interaction on the currently
 * hovered clickable.
 */
using UnityEngine;

namespace Sushi
{
    public class RollingMatRunningLogic : SushiStandVirtualCursorController
    {
        protected override void OnUpdate()
        {
            interactionsSystem.TryExecute(CurrentHoveredClickable);
        }

        public StandInteractionsSystem InteractionsSystem => interactionsSystem;

        [SerializeField] private StandInteractionsSystem interactionsSystem;
    }
}
