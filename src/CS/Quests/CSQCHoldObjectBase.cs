/*
 * Completes a quest step when the player holds, picks up, gets a hand spawn registration for, or
 * buys an object that IsObjectCorrect accepts. Apply optionally reports a standard quest and hooks
 * handlers to four event sources. It then tests the object already in hand, so a step begun while
 * holding the item finishes at once. OnDisable removes the same four handlers. Subclasses narrow
 * IsObjectCorrect; here it accepts anything, null included.
 */
using UnityEngine;

namespace CS.Quests
{
    public class CSQCHoldObjectBase : CSQuestCondition
    {
        [SerializeField] private bool createQuest;
        [SerializeField] private string textLocalizationKey;
        [SerializeField] private string[] textParametersLocalizationKeys;

        public override void Apply()
        {
            base.Apply();

            if (createQuest)
            {
                createdQuests.Add(QuestsPanel.Me.ReportStandardQuest(TargetStep, new string[] { textLocalizationKey }, textParametersLocalizationKeys));
            }

            // Pick-up and hand spawn registration both deliver an IMovable to HandleOnPickUp, and
            // both buy events deliver an object to HandleProductOnBuy.
            ActionsManager.OnPickUp += HandleOnPickUp;
            Product.OnBuy += HandleProductOnBuy;
            GUI.GUIBoxOfStuff.OnBuy += HandleProductOnBuy;
            Player.Me.HandSpawnPoint.MovableRegistered += HandleOnPickUp;

            if (IsObjectCorrect(Player.Me.ActiveMovable))
            {
                FinishQuests();
            }
        }

        private void HandleProductOnBuy(object targetObject)
        {
            if (IsObjectCorrect(targetObject))
            {
                FinishQuests();
            }
        }

        protected virtual void OnDisable()
        {
            ActionsManager.OnPickUp -= HandleOnPickUp;
            Product.OnBuy -= HandleProductOnBuy;
            GUI.GUIBoxOfStuff.OnBuy -= HandleProductOnBuy;
            Player.Me.HandSpawnPoint.MovableRegistered -= HandleOnPickUp;
        }

        private void HandleOnPickUp(IMovable movable)
        {
            if (IsObjectCorrect(movable))
            {
                FinishQuests();
            }
        }

        public override bool Check()
        {
            if (createQuest) // when quests created by this instance check both - active one and one-time completed
            {
                return AllQuestsFinished();
            }
            else
            {
                // Without a created quest the result is live, so dropping the object makes Check
                // false again.
                return IsObjectCorrect(Player.Me.ActiveMovable);
            }
        }

        protected virtual bool IsObjectCorrect(object targetObject)
        {
            return true;
        }
    }
}
