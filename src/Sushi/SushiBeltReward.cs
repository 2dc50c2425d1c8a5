/*
 * Shows or hides this object's collider and renderer depending on whether the player holds the
 * configured mastery belt. Outside sandbox mode it refreshes once the player stats are
 * initialized, and again after the first cooking save is applied. It turns both elements on as
 * soon as that exact belt is awarded. Both one-shot handlers unsubscribe themselves after they
 * fire.
 */
using Initialization;
using UnityEngine;
using LanleTix;

namespace Sushi {
    public class SushiBeltReward : MonoBehaviour {
        [SerializeField] private MasteryBelt beltType;
        [SerializeField] private BoxCollider boxCollider;
        [SerializeField] private MeshRenderer meshRenderer;

        private void Start() {
            // In sandbox mode no handlers are attached, so the collider and renderer keep whatever
            // enabled state they have in the scene.
            if (GameManager.Me.IsSandboxMode) {
                return;
            }
            
            CookingSave.SaveApplied += CookingSaveOnSaveApplied;
            Game.CurrentSushiGameService.PlayerStats.BeltAwarded += OnBeltAwarded;
            Game.CurrentSushiGameService.PlayerStats.PerformWhenInitialized(Refresh);
        }

        private void OnDestroy() {
            CookingSave.SaveApplied -= CookingSaveOnSaveApplied;
            Game.CurrentSushiGameService.PlayerStats.BeltAwarded -= OnBeltAwarded;
        }

        private void CookingSaveOnSaveApplied() {
            CookingSave.SaveApplied -= CookingSaveOnSaveApplied;
            Refresh();
        }

        private void OnBeltAwarded(MasteryBelt awardedBelt) {
            if (awardedBelt == beltType) {
                SetBeltElementsEnabled(true);
                Game.CurrentSushiGameService.PlayerStats.BeltAwarded -= OnBeltAwarded;
            }
        }

        private void Refresh() {
            var playerStats = Game.CurrentSushiGameService.PlayerStats;
            SetBeltElementsEnabled(beltType.IsContainedIn(playerStats.AchievedBelt));
        }

        private void SetBeltElementsEnabled(bool value) {
            boxCollider.enabled = value;
            meshRenderer.enabled = value;
        }
    }
}
