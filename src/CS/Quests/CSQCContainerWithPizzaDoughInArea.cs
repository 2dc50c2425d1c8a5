/*
 * Completes the step when any container holding pizza dough enters this object's trigger. Unlike
 * the id-based variant, any container qualifies. The check walks MovablesRecursive, so dough
 * nested inside other movables in the container also counts. The container held by the player is
 * skipped when ignoreWhenInPlayerHand is set.
 */
using Pizza;
using UnityEngine;

namespace CS.Quests
{
    public class CSQCContainerWithPizzaDoughInArea : CSQuestCondition
    {
        [SerializeField]
        private bool createQuest;

        [SerializeField]
        private string textLocalizationKey;

        [SerializeField]
        private string[] textParametersLocalizationKeys;

        [SerializeField]
        private bool ignoreWhenInPlayerHand = true;

        private PizzaDoughMachine DoughMachine { get; set; }

        public override void Apply()
        {
            base.Apply();

            DoughMachine = Game.KitchenServices?.ObjectContainer?.GetObject<PizzaDoughMachine>();

            if (createQuest)
            {
                createdQuests.Add(QuestsPanel.Me.ReportStandardQuest(TargetStep, new[] { textLocalizationKey }, textParametersLocalizationKeys));
            }
        }

        protected virtual void OnTriggerEnter(Collider collider)
        {
            // Once every quest is finished, later trigger entries are ignored.
            if (AllQuestsFinished())
            {
                return;
            }

            Container confrontedContainer = collider.GetComponentInParent<Container>();
            if (confrontedContainer == null)
            {
                return;
            }

            if (ignoreWhenInPlayerHand && confrontedContainer == Player.Me.ActiveContainer)
            {
                return;
            }

            // The loop stops at the first PizzaDough found; a container without dough falls
            // through without finishing.
            foreach (IMovable movable in confrontedContainer.MovablesRecursive)
            {
                if (movable is PizzaDough)
                {
                    FinishQuests();
                    return;
                }
            }
        }
    }
}
