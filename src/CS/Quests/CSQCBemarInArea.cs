/*
 * Quest condition tied to a trigger volume. After Apply has optionally reported a standard quest,
 * a collider entering the trigger finishes the quests if its parent BemarBase passes the
 * configured filters. IsBemarValid rejects a missing bemar and, optionally, the one in the
 * player's hand. It then applies either the empty-only rule or the optional insides-type and
 * concrete-ID checks.
 */
using UnityEngine;
using Pizza;

namespace CS.Quests
{
    public class CSQCBemarInArea : CSQuestCondition
    {
        [SerializeField] private bool ignoreWhenInPlayerHand = true;
        [SerializeField] private bool emptyBemarOnly;
        [SerializeField] private bool requireInsidesType;
        [SerializeField] private BemarInsidesType requiredInsidesType;
        [SerializeField] private bool requireConcreteID;
        [SerializeField] private int requiredConcreteID;
        [SerializeField] private bool createQuest;
        [SerializeField] private string textLocalizationKey;
        [SerializeField] private string[] textParametersLocalizationKeys;

        /// <summary>
        /// Filled in Apply from the kitchen object container; the null-conditional chain leaves it
        /// null when kitchen services or the container are missing.
        /// </summary>
        private PizzaDoughMachine DoughMachine { get; set; }

        public override void Apply()
        {
            base.Apply();

            DoughMachine = Game.KitchenServices?.ObjectContainer?.GetObject<PizzaDoughMachine>();
            
            if (createQuest == true)
            {
                createdQuests.Add(QuestsPanel.Me.ReportStandardQuest(
                                      TargetStep,
                                      new[]{textLocalizationKey},
                                      textParametersLocalizationKeys));
            }
        }

        protected virtual void OnTriggerEnter(Collider collider)
        {
            // Once every quest is finished, later entries return early, so FinishQuests is not
            // called again.
            if (AllQuestsFinished())
            {
                return;
            }
            
            // GetComponentInParent also searches the collider's ancestors, so a child collider of
            // a bemar counts; a collider with no bemar above it yields null and fails.
            if (IsBemarValid(collider.GetComponentInParent<BemarBase>()))
            {
                FinishQuests();
            }
        }

        private bool IsBemarValid(BemarBase bemarBase)
        {
            if (bemarBase == null)
            {
                return false;
            }

            // The bemar the player is currently carrying does not count, so carrying it through
            // the area does not finish the quest.
            if (ignoreWhenInPlayerHand && bemarBase == Player.Me.ActiveMovable)
            {
                return false;
            }
            
            // With emptyBemarOnly, an empty bemar passes at once and skips the type and ID checks;
            // a full one is rejected.
            if (emptyBemarOnly)
            {
                return bemarBase.IsEmpty;
            }
            
            // When both type and ID checks are on, both must match; for example, with
            // requireConcreteID set to 7, a bemar of the right type containing ID 5 fails.
            if (requireInsidesType && bemarBase.BemarContains.CurrentInsidesType != requiredInsidesType)
            {
                return false;
            }
            
            if (requireConcreteID && bemarBase.BemarContains.CurrentContainsID != requiredConcreteID)
            {
                return false;
            }
            
            // With all filters off, any bemar that is not in the player's hand passes.
            return true;
        }
    }
}
