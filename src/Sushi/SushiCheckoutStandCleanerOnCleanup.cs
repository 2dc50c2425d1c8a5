/*
 * Empties the assigned checkout stand whenever the sushi day enters the Cleanup phase. It
 * subscribes to phase changes in Awake and unsubscribes in OnDestroy.
 */
using LanleTix;
using UnityEngine;

namespace Sushi
{
    public sealed class SushiCheckoutStandCleanerOnCleanup : MonoBehaviour
    {
        [SerializeField] private SushiCheckoutStand stand;

        private void Awake()
        {
            Game.CurrentSushiGameService.SushiTime.CurrentPhaseChanged += SushiTimeOnCurrentPhaseChanged;
        }
        
        private void OnDestroy()
        {
            Game.CurrentSushiGameService.SushiTime.CurrentPhaseChanged -= SushiTimeOnCurrentPhaseChanged;
        }

        private void SushiTimeOnCurrentPhaseChanged(SushiDayPhase previous, SushiDayPhase current)
        {
            // Only the new phase is checked, so entering Cleanup from any earlier phase triggers
            // the clear.
            if (current == SushiDayPhase.Cleanup)
            {
                stand.ClearAllContent();
            }
        }
    }
}
