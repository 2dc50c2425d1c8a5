/*
 * Pointer enter and exit call On and Off on the receiving agent. Disabling the trigger also calls
 * Off, so the tooltip of a hidden element is cleared.
 */
using CS.GUI;
using UnityEngine.EventSystems;

namespace CS.GUI
{
    public class TooltipTrigger : EventTrigger
    {
        public TooltipAgent receiver;
        /// <summary>
        /// Subclasses rewrite this key before calling On to pick the message.
        /// </summary>
        public string localizationId;

        public void On()
        {
            receiver.TriggerOn(this);
        }
        public void Off()
        {
            receiver.TriggerOff(this);
        }

        public override void OnPointerEnter(PointerEventData eventData)
        {
            On();
        }
        public override void OnPointerExit(PointerEventData eventData)
        {
            Off();
        }

        private void OnDisable()
        {
            Off();
        }
    }
}
