/*
 * Asks the player whether recipes should be time-constrained. Opening the window locks kitchen
 * input, player movement and photo mode. Either button records the choice on the current game's
 * standard time and then closes the window. Declining also disables the reset-dish-time and
 * time-enhancer perks, deactivating their buttons on every TV, and the longer-recipe-time and
 * longer-overtime skills, then notifies the time manager. Closing restarts game time at once, but
 * unlocks input, movement, the pause menu and photo mode only when the fade finishes.
 */
using CS.GUI.TV;
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LanleTix;

namespace CS.GUI
{
    public class GUITimeConstraintSelection : GUIGenericWindow
    {
        private const float FADE_DURATION = 1.0f;

        [SerializeField]
        private Button acceptButton;
        [SerializeField]
        private Button declineButton;

        private void Awake()
        {
            // The accept button is wired to accept and the decline button to decline; removal
            // below uses the same pairs.
            acceptButton.onClick.AddListener(AcceptTimeConstraint);
            declineButton.onClick.AddListener(DeclineTimeConstraint);
        }

        protected override void OnDestroy()
        {
            // Removal passes the same method groups used in Awake, so the matching listeners are
            // found and removed.
            acceptButton.onClick.RemoveListener(AcceptTimeConstraint);
            declineButton.onClick.RemoveListener(DeclineTimeConstraint);
            base.OnDestroy();
        }

        public override void OpenWindow()
        {
            base.OpenWindow();

            Game.KitchenServices.KitchenInput.SetCursor(Game.Input.JoystickControl, !Game.Input.JoystickControl);
            Game.KitchenServices.KitchenInput.IsLocked = true;
            Game.KitchenServices.KitchenInput.PlayerMovementEnabled = false;
            LanleTix.Singleton<PhotoModeEffects>.Me.BlockPhotomode = true;
        }

        public override void CloseWindow()
        {
            Game.KitchenServices.KitchenInput.SetCursor(true, false);
            // Game time resumes immediately, while the unlocking below waits for the fade of
            // FADE_DURATION seconds.
            Game.CurrentClassicGameService.Time.timeRunning = true;

            Game.UIFacade.ToggleFade(false, FADE_DURATION, () => 
            {
                Game.KitchenServices.KitchenInput.IsLocked = false;
                Game.KitchenServices.KitchenInput.PlayerMovementEnabled = true;
                Game.UIFacade.BlockPauseMenu(false);
                LanleTix.Singleton<PhotoModeEffects>.Me.BlockPhotomode = false;
            });

            base.CloseWindow();
        }

        private void AcceptTimeConstraint()
        {
            // Without a current game service the choice is not recorded, but the window still
            // closes.
            if (Game.CurrentClassicGameService.IsNotNull())
            {
                Game.CurrentClassicGameService.StandardTime.SetIsRecipeTimeConstrained(true);
            }

            CloseWindow();
        }

        private void DeclineTimeConstraint()
        {
            if (Game.CurrentClassicGameService.IsNotNull())
            {
                // The TV list is fetched once and shared by both button-deactivation callbacks.
                var TVUIs = TVUI.GetTVs();

                TryDisablePerks(TVUIs);
                TryDisableSkills();

                var standardTimeManager = Game.CurrentClassicGameService.StandardTime;
                // The flag is set before OnRecipeTimeConstrainChanged so the notification sees the
                // new value.
                Game.CurrentClassicGameService.StandardTime.SetIsRecipeTimeConstrained(false);
                standardTimeManager.OnRecipeTimeConstrainChanged();
            }

            CloseWindow();
        }

        private void TryDisableSkills()
        {
            // Each skill is disabled only if TryGetSkillStatic finds it; a missing skill is
            // skipped.
            if (SkillSystem.TryGetSkillStatic<LongerRecipeTime>(out var skill1))
            {
                TryDisableSkill(skill1);
            }

            if (SkillSystem.TryGetSkillStatic<LongerOvertime>(out var skill2))
            {
                TryDisableSkill(skill2);
            }

        }

        private void TryDisablePerks(List<TVUI> TVUIs)
        {
            if (SkillSystem.TryGetPerkStatic<ResetDishTimePerk>(out var perk1))
            {
                TryDisablePerk(perk1, () => { DeactivateResetButtons(TVUIs); });
            }

            if (SkillSystem.TryGetPerkStatic<TimeEnhancerPerk>(out var perk2))
            {
                TryDisablePerk(perk2, () => { DeactivateEnhanceButtons(TVUIs); });
            }
        }

        private void TryDisablePerk<T>(T perk, Action callback) where T: BasicPerk
        {
            perk.TryDisablePerk();
            // The callback runs after TryDisablePerk whatever that call did, because its outcome
            // is not checked.
            callback?.Invoke();
        }

        private void TryDisableSkill<T>(T skill) where T: BasicSkill
        {
            skill.TryDisableSkill();
        }

        private void DeactivateResetButtons(List<TVUI> TVUIs)
        {
            foreach (var TVUI in TVUIs)
            {
                TVUI.orders.DeactivateResetButton();
            }
        }

        private void DeactivateEnhanceButtons(List<TVUI> TVUIs)
        {
            foreach (var TVUI in TVUIs)
            {
                TVUI.orders.DeactivateEnhanceButton();
            }
        }
    }
}
