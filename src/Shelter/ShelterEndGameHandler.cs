/*
 * Handles leaving the end-game state to keep playing, and locking gameplay around it.
 * ContinuePlaying is a coroutine: it blocks the endgame lore, restores input, audio and time,
 * turns saving back on and prepares the day. It then waits for any scene load before refreshing
 * the environment, clearing checkout points, resetting the player and fading the screen back in.
 * LockGameplay is the reverse: it blocks the pause menu and photo mode, disables recipes, clicks,
 * movement and standard actions, and pauses time.
 */
using System.Collections;
using CS.GUI;
using CS.GUI.ScreenUI;
using UnityEngine;

namespace Shelter
{
    public class ShelterEndGameHandler
    {
        private const float FADE_DURATION = 1f;
        
        public IEnumerator ContinuePlaying()
        {
            Game.CurrentShelterGameService.Lore.BlockEndgame();

            UnlockGameplay();
            Game.SaveLoadManager.EnableSaving();
            Game.CurrentShelterGameService.ShelterDayFlowManager.PrepareDay();
           
            // Checks once per frame until the scene loader is idle; the steps below run only after
            // that.
            while (Game.SceneLoader.IsLoadingScene)
            {
                yield return null;
            }
            
            Game.CurrentShelterGameService.EnvironmentSceneService.UpdateEnvironment();
            Game.CurrentShelterGameService.CheckoutService.ClearCheckoutPoints();
            
            SetPlayerPositionToDefault();
            Game.KitchenServices.KitchenInput.SetCursor(true, false);
           
            Game.UIFacade.FadeOut(duration:FADE_DURATION);
        }

        public void LockGameplay()
        {
            GUIKitchen.Me.BlockPauseMenu(true);
            RecipesManager.Me.active = false;
            
            Game.KitchenServices.KitchenInput.DisableClick();
            Game.KitchenServices.KitchenInput.PlayerMovementEnabled = false;
            PhotoModeEffects.Me.BlockPhotomode = true;
            ActionsManager.Me.StandardActionsAreLocked = true;
            GameManager.Me.PauseTime();
        }

        /// <summary>
        /// With no player it logs and returns. Otherwise it moves the player to its default
        /// transform and restarts mouse look against the main camera with the cursor on.
        /// </summary>
        private void SetPlayerPositionToDefault()
        {
            var player = Player.Me;
            if(player == null)
            {
                Debug.Log("There is no player instance, early return");
                return;
            }
                
            player.transform.position = player.playerDefaultPosition.position;
            player.transform.rotation = player.playerDefaultPosition.rotation;
            player.m_MouseLook.Init(player.transform,Camera.main.transform, cursor: true);
        }
        
        private void UnlockGameplay()
        {
            var kitchenInput = Game.KitchenServices?.KitchenInput;
            
            kitchenInput.PlayerMovementEnabled = true;
           
            MusicManager.Me.InstantUnmute(MusicManager.MusicMode.Radio);
            DarkTonic.MasterAudio.MasterAudio.UnmuteEverything();
            PhotoModeEffects.Me.BlockPhotomode = false;
            ActionsManager.Me.StandardActionsAreLocked = false;
            kitchenInput?.EnableClick();
            RecipesManager.Me.active = true;

            ScreenGUI.Me?.RefreshOpened();

            GUIKitchen.Me.BlockPauseMenu(false);
            GameManager.Me.UnpauseTime();
        }
    }
}
