/*
 * A clickable clock stand that lets the player skip the current sushi day phase. It registers with
 * the kitchen object container on Awake and unregisters on destroy; both calls are skipped when
 * the services or container are null. Left click skips the phase when allowed, and while hovered
 * it shows a left-click hint every frame in which skipping is allowed.
 */
namespace Sushi
{
    public class SushiClockInteractable : Stand
    {
        private const string NEXT_PHASE_HINT_KEY = "DLC_Sushi_skipPhase";

        public override void Awake()
        {
            base.Awake();
            Game.KitchenServices?.ObjectContainer?.RegisterObject(this);
        }

        private void OnDestroy()
        {
            Game.KitchenServices?.ObjectContainer?.UnRegisterObject<SushiClockInteractable>(this);
        }

        public override void OnLeftClick()
        {
            TrySkipPhase();
        }

        public void TrySkipPhase()
        {
            if (Game.CurrentSushiGameService.SushiTime.CanSkipCurrentPhase())
            {
                Game.CurrentSushiGameService.SushiTime.SkipToNextDayPhase();
            }
        }

        protected virtual void Update()
        {
            TryShowSkipPhaseHint();
        }

        public void TryShowSkipPhaseHint()
        {
            if (IsHovered && Game.CurrentSushiGameService.SushiTime.CanSkipCurrentPhase())
            {
                Game.Input.LeftClick.ShowUIHint(NEXT_PHASE_HINT_KEY);
            }
        }
    }
}
