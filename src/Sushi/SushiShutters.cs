/*
 * Opens the shutters during the Regular day phase and closes them during Preparation and Cleanup,
 * following the sushi time's phase changes. The initial state is applied without animation once
 * the game is running; later changes play from the start. Clicks try to skip the phase through the
 * sushi clock, and each frame the clock is asked to show its skip hint.
 */
using System;
using UnityEngine;

namespace Sushi {
    public class SushiShutters : Clickable {
        public SushiClockInteractable SushiClock { get; private set; }

        private Animator animator;

        private static readonly int OpenShuttersHash = Animator.StringToHash("OpenShutters");
        private static readonly int CloseShuttersHash = Animator.StringToHash("CloseShutters");

        protected virtual void Start() {
            Game.CurrentSushiGameService.SushiTime.CurrentPhaseChanged += SushiTimeOnCurrentPhaseChanged;
            SushiClock = Game.KitchenServices?.ObjectContainer?.GetObject<SushiClockInteractable>();
            animator = GetComponent<Animator>();
            DelayInitializingShuttersState();
        }

        private void DelayInitializingShuttersState() {
            // The initial phase is read only after GameManager.DuringGame becomes true.
            Game.Coroutines.StartWaitForPredicate(() => GameManager.DuringGame, () => {
                HandleShuttersState(Game.CurrentSushiGameService.SushiTime.CurrentPhase, false);
            });
        }

        protected virtual void OnDestroy() {
            Game.CurrentSushiGameService.SushiTime.CurrentPhaseChanged -= SushiTimeOnCurrentPhaseChanged;
        }

        protected virtual void Update() {
            SushiClock.TryShowSkipPhaseHint();
        }

        public override void OnLeftClick() {
            SushiClock.TrySkipPhase();
        }

        private void SushiTimeOnCurrentPhaseChanged(SushiDayPhase previous, SushiDayPhase current) {
            HandleShuttersState(current, true);
        }

        private void HandleShuttersState(SushiDayPhase sushiDayPhase, bool animated) {
            switch (sushiDayPhase) {
                case SushiDayPhase.Regular:
                    ChangeShutterState(true, animated);
                    break;
                case SushiDayPhase.Preparation:
                case SushiDayPhase.Cleanup:
                    ChangeShutterState(false, animated);
                    break;
                default:
                    // Any other phase value throws, so each new phase needs a case here.
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void ChangeShutterState(bool open, bool animated) {
            // The normalized start time selects the mode: 0 plays the clip from its start, while 1
            // jumps straight to its final pose, as for the initial state on load.
            animator.Play(open ? OpenShuttersHash : CloseShuttersHash, 0, animated ? 0.0f : 1.0f);
        }
    }
}
