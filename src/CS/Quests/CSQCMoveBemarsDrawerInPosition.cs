/*
 * Completes a quest step when the Bemars drawer is in the serialized target position, judged by
 * IsLockedInStand: locked means DecorationRoom and unlocked means MachinesRoom. Apply looks the
 * drawer up once and caches it. If none exists the step finishes immediately and Check keeps
 * returning true.
 */
using Pizza;
using UnityEngine;

namespace CS.Quests
{
    public class CSQCMoveBemarsDrawerInPosition : CSQuestCondition
    {
        [SerializeField] private PositionType targetPosition;
        [SerializeField] private bool createQuest;
        [SerializeField] private string textLocalizationKey;
        [SerializeField] private string[] textParametersLocalizationKeys;
        private BemarsDrawer BemarDrawer { get; set; }

        public override void Apply()
        {
            base.Apply();

            if (createQuest)
            {
                createdQuests.Add(QuestsPanel.Me.ReportStandardQuest(TargetStep, new string[] { textLocalizationKey }, textParametersLocalizationKeys));
            }

            BemarDrawer = Game.KitchenServices?.ObjectContainer?.GetObject<BemarsDrawer>();

            if (BemarDrawer == null)
            {
                FinishQuests();
            }
        }

        public override bool Check()
        {
            if (IsDrawerInCorrectPosition())
            {
                FinishQuests();
                return true;
            }

            // When the position is wrong, the base class decides the result.
            return base.Check();
        }

        private bool IsDrawerInCorrectPosition()
        {
            if (BemarDrawer == null)
            {
                return true;
            }

            switch (targetPosition)
            {
                case PositionType.DecorationRoom:
                    return BemarDrawer.IsLockedInStand;
                case PositionType.MachinesRoom:
                    return !BemarDrawer.IsLockedInStand;
            }

            // Reached only for a PositionType value that has no case.
            return false;
        }

        /// <summary>
        /// The two positions that the drawer's lock state maps to.
        /// </summary>
        enum PositionType
        {
            DecorationRoom,
            MachinesRoom
        }
    }
}
