/*
 * Completes the step when a container with the configured id enters this object's trigger
 * collider. Apply can report a standard quest and looks up the dough machine. OnTriggerEnter then
 * filters colliders by container id. When ignoreWhenInPlayerHand is set, it also skips the
 * container the player is holding, so only a container that is not in hand counts.
 */
using Pizza;
using UnityEngine;

namespace CS.Quests
{
    public class CSQCContainerInArea : CSQuestCondition
    {
        [SerializeField]
        private int containerID;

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
            if (AllQuestsFinished())
            {
                return;
            }

            // The lookup searches the collider's own object and its parents, so a hit on any child
            // collider of the container still matches.
            Container confrontedContainer = collider.GetComponentInParent<Container>();
            if (confrontedContainer == null || confrontedContainer.id != containerID)
            {
                return;
            }

            if (ignoreWhenInPlayerHand && confrontedContainer == Player.Me.ActiveContainer)
            {
                return;
            }

            FinishQuests();
        }
    }
}
