/*
 * Coordinates the lottery phone view. The entry screen's start request runs the gacha in
 * RunLottery, which fills the result screen and starts the animation, and the result screen's
 * return action leads back through ShowEntryScreen. Back and the bottom bar both depend on whether
 * the result screen is open, and Update sends gamepad input to whichever screen is open.
 */
using Baking.GUI.PhoneUI;
using UnityEngine;

namespace Sushi.GUI.Phone.Gacha
{
    public class LotteryAppView : MobileAppView, IGachaAppView
    {
        [Header("Lottery View")]
        [SerializeField] private GUILotteryEntry entryScreen;
        [SerializeField] private GUILotteryResult resultScreen;
        [SerializeField] private LotteryAnimationController animationController;

        protected override bool ShouldDisplayVirtualCursor => false;

        public bool ShouldDisplayBottomBar => !resultScreen.IsOpen;

        protected override void InitView()
        {
            base.InitView();

            entryScreen.Init(RunLottery);
            resultScreen.Init(ShowEntryScreen);

            // Hands the entry screen's meters to the animation, which fills them during playback.
            animationController.Init(entryScreen.CoinsIndicators, entryScreen.GuaranteedPrizeMeter);

            ShowEntryScreen();
        }

        public override bool Back()
        {
            if (resultScreen.IsOpen)
            {
                ShowEntryScreen();
                return true;
            }

            return base.Back();
        }

        protected override void OnShowView()
        {
            base.OnShowView();

            if (entryScreen.IsOpen)
            {
                entryScreen.UpdateState();
            }
        }

        private void Update()
        {
            if (!Active || !Game.Input.JoystickControl)
            {
                return;
            }

            // Clears the gamepad hints every frame before the open screen shows its own.
            ShowHintsForGamepad(false, false, false, string.Empty);

            if (entryScreen.IsOpen)
            {
                entryScreen.HandleJoystickInput();
            }
            else if (resultScreen.IsOpen)
            {
                resultScreen.HandleJoystickInput();
            }
        }

        private void RunLottery(int ruleset, int cost)
        {
            // ruleset is the zero-based level from GUILotteryEntry; a None result stops here, with
            // nothing prepared or animated.
            var result = Game.CurrentSushiGameService.PlayerStats.PlayGacha(ruleset, cost);

            if (result.Type == GachaResultType.None)
            {
                Debug.LogWarning("Failed to run gacha lottery.");
                return;
            }

            resultScreen.Prepare(new ResultScreenData(result.Recipe));
            animationController.Play(result.Recipe.RecipeRarity, result.UsedGuaranteedPrize);
        }

        private void ShowEntryScreen()
        {
            // Resets the animated properties to the clip's first frame before the entry screen is
            // refreshed and shown.
            animationController.PrepareInitialState();
            resultScreen.Hide();
            entryScreen.UpdateState();
            entryScreen.Show();
        }
    }
}
