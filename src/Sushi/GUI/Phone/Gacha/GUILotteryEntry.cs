/*
 * Drives the lottery entry screen: the player picks a level and starts a draw. Each level from 1
 * up to the length of costPerLevel costs the matching entry of that array, and the callback given
 * to Init receives the zero-based level and its cost. Level changes come from the level buttons
 * and the vertical gamepad axis. Both go through TrySetLevel, which checks them against the
 * player's current gacha points in CanSetLevel. UpdateState chooses the enabled or disabled look
 * from whether the player can play, and the screen counts as open while its canvas is enabled.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Rewired;

namespace Sushi.GUI.Phone.Gacha
{
    public class GUILotteryEntry : MonoBehaviour
    {
        [SerializeField] private Button startLotteryButton;
        [SerializeField] private GUICoinsCount coinsCount;
        [SerializeField] private GUICoinsIndicators coinsIndicators;
        [SerializeField] private GUIGuaranteedPrizeMeter guaranteedPrizeMeter;
        [SerializeField] private GUICircleDecorations circleDecorations;
        [SerializeField] private GUICoinsButtons selectLevelButtons;
        /// <summary>
        /// Index n-1 holds the cost of level n, and level 0 costs nothing; ShowEnabled reads index
        /// 0, so the array needs at least one entry.
        /// </summary>
        [SerializeField] private int[] costPerLevel;
        [SerializeField] private Canvas canvas;
        [SerializeField] private DisabledVisualsControl disabledVisualsControl;

        private int selectedLevel;
        private Action<int, int> startLotteryAction;

        public GUICoinsIndicators CoinsIndicators => coinsIndicators;

        public GUIGuaranteedPrizeMeter GuaranteedPrizeMeter => guaranteedPrizeMeter;

        private SushiPlayerStats Stats => Game.CurrentSushiGameService.PlayerStats;

        public bool IsOpen
        {
            get => canvas.enabled;
            private set => canvas.enabled = value;
        }

        /// <summary>
        /// Call this once before the screen is used: StartLottery invokes the stored callback
        /// without a null check, and each call adds another click listener.
        /// </summary>
        public void Init(Action<int, int> startLotteryAction)
        {
            this.startLotteryAction = startLotteryAction;

            startLotteryButton.onClick.AddListener(StartLottery);
            selectLevelButtons.Init(TrySetLevel);
        }

        public void HandleJoystickInput()
        {
            // The start check runs before this frame's level change, so a draw uses the level that
            // was selected before the stick moves it.
            if (startLotteryButton.interactable && Game.Input.UIAccept2.GetButtonDown(true, "DLC_Sushi_Gacha_Input_Play"))
            {
                startLotteryButton.onClick.Invoke();
            }

            var isHigherPlayable = CanSetLevel(selectedLevel + 1);
            // The stick never lowers the level below 1, even though CanSetLevel allows level 0.
            var isLowerPlayable = selectedLevel > 1 && CanSetLevel(selectedLevel - 1);

            if (!isHigherPlayable && !isLowerPlayable)
            {
                return;
            }

            // The hint direction is built by subtraction: only higher available gives 3-2=1, only
            // lower gives 3-1=2, and both give 3-2-1=0. The result is cast to AxisRange, so 1 and
            // 2 must line up with the Positive and Negative members checked below.
            const int defaultAxis = 3;
            var axis = defaultAxis;

            if (isHigherPlayable)
            {
                axis -= 2;
                if (Game.Input.UIVertical.GetButtonDown(AxisRange.Positive))
                {
                    TrySetLevel(selectedLevel + 1);
                }
            }

            if (isLowerPlayable)
            {
                axis--;
                if (Game.Input.UIVertical.GetButtonDown(AxisRange.Negative))
                {
                    TrySetLevel(selectedLevel - 1);
                }
            }

            if (axis != defaultAxis)
            {
                Game.Input.UIVertical.ShowUIHint((AxisRange) axis, "DLC_Sushi_Gacha_Input_ChangeCoins");
            }
        }

        public void Show()
        {
            IsOpen = true;
        }

        public void Hide()
        {
            IsOpen = false;
        }

        public void UpdateState()
        {
            if (Stats.CanPlayGacha())
            {
                ShowEnabled();
            }
            else
            {
                ShowDisabled();
            }
        }

        [ContextMenu("Show enabled")]
        private void ShowEnabled()
        {
            var stats = Stats;
            
            disabledVisualsControl.SetDisabled(false);
            coinsCount.SetCount(stats.GachaPoints, stats.GachaPoints > 0);

            // The selection resets on every refresh and never starts above 1: with costPerLevel =
            // {2, 5}, 1 point gives level 0 and 3 points give level 1.
            selectedLevel = stats.GachaPoints < costPerLevel[0] ? 0 : 1;

            guaranteedPrizeMeter.SetGuaranteedPrizeProgress(stats.GuaranteedPrizeProgress);

            UpdateLevelVisuals(selectedLevel);

            // The button stays interactable even at level 0; StartLottery then plays the
            // insufficient animation instead of starting a draw.
            startLotteryButton.interactable = true;
        }

        [ContextMenu("Show disabled")]
        private void ShowDisabled()
        {
            coinsCount.SetCount(Stats.GachaPoints, false);
            disabledVisualsControl.SetDisabled(true);
            guaranteedPrizeMeter.SetGuaranteedPrizeProgress(0);

            UpdateLevelVisuals(0);

            startLotteryButton.interactable = false;
        }

        private void UpdateLevelVisuals(int value)
        {
            coinsIndicators.SetLevel(value);
            circleDecorations.SetLevel(value);
            selectLevelButtons.SetLevel(value);
        }

        /// <summary>
        /// Shared by the level buttons and the stick. Reselecting the current level does nothing,
        /// and an unaffordable level plays the insufficient animation and keeps the old level.
        /// </summary>
        private void TrySetLevel(int value)
        {
            if (value == selectedLevel)
            {
                return;
            }

            if (!CanSetLevel(value))
            {
                coinsCount.AnimateInsufficient();
                return;
            }

            selectedLevel = value;

            UpdateLevelVisuals(value);
        }

        /// <summary>
        /// Level 0 is free, so it is affordable whenever the balance is not negative, and levels
        /// outside 0..costPerLevel.Length are rejected. With costPerLevel = {1, 3, 5} and 4 points,
        /// level 2 costs 3 and passes, while level 3 costs 5 and fails.
        /// </summary>
        private bool CanSetLevel(int value)
        {
            if (value < 0 || value > costPerLevel.Length)
            {
                return false;
            }

            var cost = 0;

            if (value > 0 && costPerLevel.Length >= value)
            {
                cost = costPerLevel[value - 1];
            }

            return cost <= Stats.GachaPoints;
        }

        private void StartLottery()
        {
            if (selectedLevel == 0)
            {
                coinsCount.AnimateInsufficient();
                return;
            }
            // Converts the 1-based level into the zero-based index that the callback and the cost
            // lookup use; for example, level 2 sends (1, costPerLevel[1]).
            startLotteryAction.Invoke(selectedLevel - 1, costPerLevel[selectedLevel - 1]);
        }

        /// <summary>
        /// Switches between the enabled and disabled looks in one call: it swaps the frame sprite,
        /// recolors the listed graphics and toggles the listed objects.
        /// </summary>
        [Serializable]
        private class DisabledVisualsControl
        {
            [SerializeField] private Image mainFrame;
            [SerializeField] private Sprite normalFrame;
            [SerializeField] private Sprite disabledFrame;
            [SerializeField] private List<ColoredObject> coloredObjects;
            [SerializeField] private List<ActivatedObject> activatedObjects;

            public void SetDisabled(bool value)
            {
                mainFrame.sprite = value ? disabledFrame : normalFrame;
            
                foreach (var coloredObject in coloredObjects)
                {
                    coloredObject.SetDisabled(value);
                }
            
                foreach (var activatedObject in activatedObjects)
                {
                    activatedObject.SetDisabled(value);
                }
            }

            [Serializable]
            private class ColoredObject
            {
                [SerializeField] private Graphic image;
                [SerializeField] private Color normalColor;
                [SerializeField] private Color disabledColor;

                public void SetDisabled(bool value)
                {
                    image.color = value ? disabledColor : normalColor;
                }
            }

            [Serializable]
            private class ActivatedObject
            {
                [SerializeField] private GameObject gameObject;
                [SerializeField] private bool activeWhenDisabled;

                public void SetDisabled(bool value)
                {
                    // The object is active exactly when the flag matches the state: with
                    // activeWhenDisabled true it shows only while disabled, and with false only
                    // while enabled.
                    gameObject.SetActive(activeWhenDisabled == value);
                }
            }
        }
    }
}
