/*
 * Explains why the selected skill cannot be upgraded. With no skill selected, it shows the
 * no-selection message. If all of the skill's conditions are met, no tooltip appears. Otherwise it
 * shows the first failing reason, checked in the order max level, fame, then skill points.
 */
using CS.GUI.ScreenUI;
using UnityEngine;
using UnityEngine.EventSystems;
using LanleTix;

namespace CS.GUI
{
    public class SkillUpgradeToolTipTrigger : TooltipTrigger
    {
        [SerializeField] private string notEnoughFame;
        [SerializeField] private string notEnoughSkillPoints;
        [SerializeField] private string maxedSkillLevel;
        [SerializeField] private string noSkillSelected;
        [SerializeField] private ScreenGUISkills screenGUISkills;

        public override void OnPointerEnter(PointerEventData eventData)
        {
            if (screenGUISkills.SelectedSkillItem.IsNull())
            {
                localizationId = noSkillSelected;
                On();
                return;
            }

            BasicSkill skill = screenGUISkills.SelectedSkillItem.Skill;

            // No tooltip is shown when the upgrade is possible.
            if (skill.AreAllConditionsMet())
                return;

            DetermineTooltipMessage(skill);
            On();
        }

        /// <summary>
        /// If none of the three checks fails, localizationId keeps whatever key it held before.
        /// </summary>
        private void DetermineTooltipMessage(BasicSkill skill)
        {
            if (skill.IsMaxSkillLevel())
            {
                localizationId = maxedSkillLevel;
                return;
            }

            if (!skill.IsAppropriateFameLevel())
            {
                localizationId = notEnoughFame;
                return;
            }

            if (!skill.HasEnoughSkillPoints())
            {
                localizationId = notEnoughSkillPoints;
                return;
            }
        }
    }
}
