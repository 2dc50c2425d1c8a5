/*
 * Passes while the handbook's open state equals the configured value, so it can wait for opening
 * or for closing.
 */
using CS.Quests;
using Shelter.GUI.Handbook;
using UnityEngine;

namespace Shelter.Tutorial
{
    public class CSQCShelterConditionHandbookState : CSQuestCondition
    {
        [SerializeField]
        private bool open = true;

        public override bool Check()
        {
            return GUIHandbook.Me.IsActive == open;
        }
    }
}
