/*
 * Runs the click callback whenever the event system selects this skill entry.
 */
using UnityEngine.EventSystems;

namespace CS.GUI
{
    public class SelectableGUISkillItem : GUISkillItem, ISelectHandler
    {
        public void OnSelect(BaseEventData eventData) => this.Click();
    }
}
