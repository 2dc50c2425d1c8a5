/*
 * Relays oven interactions to the baking service and passes itself along, so listeners can tell
 * which oven fired. Clicks on the door, the timer and the temperature knob all report the same
 * interaction notification. The door's open event reports a separate door-opened notification.
 * Each subscription made in Awake has a matching removal in OnDestroy.
 */
using CS.Timer;
using UnityEngine;

namespace Baking
{
    public class BakingOvenEventsController : MonoBehaviour
    {
        /// <summary>
        /// Exposes the movable from the serialized tray spawn point so other code can reach it
        /// through this controller.
        /// </summary>
        public IMovable TraySpawnPointMovable => traySpawnPoint.spawn;

        [SerializeField]
        private Door ovenDoor;
        [SerializeField]
        private TimerComponent ovenTimerComponent;
        [SerializeField]
        private Knob ovenTemperatureKnob;

        [SerializeField]
        private SpawnPoint traySpawnPoint;

        protected virtual void Awake()
        {
            ovenDoor.OnClick += HandleOvenDoorsOnLeftClick;
            // A door click and the door actually opening are separate events, so one click that
            // opens the door can raise both notifications.
            ovenDoor.OnDoorOpen += HandleOvenDoorsOnDoorOpen;
            ovenTimerComponent.LeftClicked += HandleOvenTimerComponentOnLeftClicked;
            ovenTemperatureKnob.LeftClicked += HandleOvenTemperatureKnobOnLeftClicked;
        }

        protected virtual void OnDestroy()
        {
            ovenDoor.OnClick -= HandleOvenDoorsOnLeftClick;
            ovenDoor.OnDoorOpen -= HandleOvenDoorsOnDoorOpen;
            ovenTimerComponent.LeftClicked -= HandleOvenTimerComponentOnLeftClicked;
            ovenTemperatureKnob.LeftClicked -= HandleOvenTemperatureKnobOnLeftClicked;
        }

        private void HandleOvenDoorsOnLeftClick()
        {
            // As in every handler here, a missing service or OthersEvents drops the notification
            // silently.
            Game.Services.GetService<BakingService>()?.OthersEvents?.NotifyInteractedWithOven(this);
        }

        private void HandleOvenDoorsOnDoorOpen()
        {
            Game.Services.GetService<BakingService>()?.OthersEvents?.NotifyOvenDoorOpened(this);
        }

        private void HandleOvenTimerComponentOnLeftClicked()
        {
            Game.Services.GetService<BakingService>()?.OthersEvents?.NotifyInteractedWithOven(this);
        }

        private void HandleOvenTemperatureKnobOnLeftClicked()
        {
            Game.Services.GetService<BakingService>()?.OthersEvents?.NotifyInteractedWithOven(this);
        }
    }
}
