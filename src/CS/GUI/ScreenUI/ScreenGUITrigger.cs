/*
 * A clickable stand that opens a ScreenGUI. A left click unlocks and shows the screen when no
 * checkout or next-day transition is running and the player holds nothing. Lock and Unlock switch
 * the stand's collider, the screen's virtual cursor and the objects in objectsEnabledWhenLocked
 * between the two states, so a locked stand cannot be clicked again until Unlock runs.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace CS.GUI.ScreenUI
{
    public class ScreenGUITrigger : Stand
    {
        [SerializeField] ScreenGUI screen;

        public List<GameObject> objectsEnabledWhenLocked = new List<GameObject>();

        private void Awake()
        {
            // In the Leaderboards or ChristmasDinner states the stand destroys itself before
            // base.Awake runs.
            if (LanleTix.Singleton<GameManager>.Me.GameState.HasFlag(GameState.Leaderboards) || LanleTix.Singleton<GameManager>.Me.GameState.HasFlag(GameState.ChristmasDinner))
            {
                Destroy(gameObject);
                return;
            }
            base.Awake();
        }
        private bool CanBeOpened
        {
            get
            {
                // Without a checkout stand in the scene, only the next-day transition blocks
                // opening.
                if(CheckoutStand.Me == null)
                {
                    return !Game.CurrentGameService.DayFlow.DuringNextDayCoroutine;
                }
                return !CheckoutStand.Me.DuringCheckout && !Game.CurrentGameService.DayFlow.DuringNextDayCoroutine;
            }
        }
        
        public override void OnLeftClick()
        {
            if (CanBeOpened)
            {
                base.OnLeftClick();

                // Carrying a movable object or a tool still lets the base click run but keeps the
                // screen closed.
                if (Player.Me.ActiveMovable == null && Player.Me.ActiveTool == null)
                {
                    screen.Locked = false;
                    screen.Show();
                }
            }
        }

        public override void Lock(OnMoveEndCallback onLockEnd = null, float time = 0.3F)
        {
            GetComponent<Collider>().enabled = false;

            screen.MatchCameraPositionToAspectRatio();

            // With joystick control, the virtual cursor starts centred on the screen.
            if (Game.Input.JoystickControl)
                screen.virtualCursor.ShowAtCenter();

            base.Lock(time, onLockEnd);

            foreach (GameObject go in objectsEnabledWhenLocked) go.SetActive(true);
        }

        public void Unlock(bool atStart)
        {
            LanleTix.Singleton<GameManager>.Me.UnPauseTimeScale();
            GUIKitchen.Me.intercom.Locked = false;

            GetComponent<Collider>().enabled = true;
            screen.virtualCursor.Hide();

            foreach (GameObject go in objectsEnabledWhenLocked) go.SetActive(false);

            // The player is locked again for 0.3 seconds unless atStart is set.
            if (!atStart)
                Player.Me.Lock(0.3F);
        }

        private void enableEffects()
        {
            FpsCamera.SetAllEffectsEnabled(true);
        }

        private void disableEffects()
        {
            FpsCamera.SetAllEffectsEnabled(false);
        }
    }
}
