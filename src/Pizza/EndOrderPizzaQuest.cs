/*
 * Counts collected orders toward a goal and completes the quest once the count reaches
 * ordersToEnd. Activate subscribes to order collection, order rerolls, day phase changes and the
 * kitchen's sauce and dough machines, and Deactivate removes the same handlers. Each collected
 * order is either accepted outright or judged by OrdersManager.CheckScore with the configured
 * score options, and an accepted order raises value by one. The other handlers only zero value,
 * each under its own flag, so several unrelated events can wipe the shared progress in value.
 */
using UnityEngine;
using Pizza;
using System.Collections.Generic;
using System.Text;
using static Pizza.OrderSummaryData;
using UnityEngine.Serialization;

namespace Pizza
{
    [CreateAssetMenu(fileName = "EndOrderPizzaQuest", menuName = "Pizza/Quests/EndOrderPizzaQuest")]
    public class EndOrderPizzaQuest : PizzaQuest
    {
        /// <summary>
        /// Number of accepted orders needed; zero makes the first collected order complete the
        /// quest without any score check.
        /// </summary>
        [SerializeField] private int ordersToEnd;
        [SerializeField] private bool resetWhenNotMatched;
        [SerializeField] private bool checkScore;
        [SerializeField, ConditionalHide(true, new string[] { "checkScore", "!checkAllSourcesScore" })] private bool checkWholePizzaScore;
        [SerializeField, ConditionalHide(true, new string[] { "checkScore", "!checkWholePizzaScore" })] private bool checkAllSourcesScore;
        [SerializeField, ConditionalHide(true, new string[] { "checkScore", "checkAllSourcesScore" })] private bool checkAllSourcesScoreWithMinimalMatchInAnySource;
        [SerializeField, ConditionalHide("checkAllSourcesScoreWithMinimalMatchInAnySource", true)] private int minimalMatchInAnySourceCount;
        [SerializeField, ConditionalHide("checkAllSourcesScoreWithMinimalMatchInAnySource", true)] private List<ScoreSourceType> mustHaveSources;
        [SerializeField, ConditionalHide(true, new string[] { "checkScore", "!checkWholePizzaScore", "!checkAllSourcesScore" })] private ScoreSourceType scoreSource;
        [SerializeField, ConditionalHide("checkScore", true)] private ScoreType minimumScoreToMatch;
        [SerializeField] private bool resetAtPrepTimePhase;
        [SerializeField] private bool resetAtPizzaTimePhaseWhenMakeDoughOrSauce;
        [SerializeField] private bool resetWhenRerollIsUsed;


        protected override object[] GetLocalizationParams()
        {
            // The parameter order depends on the perk: with RerollOrderPizzaPerk owned, the perk
            // name sits at index 3 and minimalMatchInAnySourceCount moves to index 4; without it,
            // minimalMatchInAnySourceCount is at index 3.
            if (SkillSystem.TryGetPerkStatic<RerollOrderPizzaPerk>(out var perk))
            {
                return new object[] { value, ordersToEnd, OrderSummaryData.GetLocalizationForScore(minimumScoreToMatch), perk.name, minimalMatchInAnySourceCount };
            }
            return new object[] { value, ordersToEnd, OrderSummaryData.GetLocalizationForScore(minimumScoreToMatch), minimalMatchInAnySourceCount };
        }

        public override string GetDebug()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("value: ").Append(value).AppendLine()
            .Append("ordersToEnd: ").Append(ordersToEnd).AppendLine()
            .Append("resetWhenNotMatched: ").Append(resetWhenNotMatched).AppendLine()
            .Append("checkScore: ").Append(checkScore).AppendLine()
            .Append("checkWholePizzaScore: ").Append(checkWholePizzaScore).AppendLine()
            .Append("checkAllSourcesScore: ").Append(checkAllSourcesScore).AppendLine()
            .Append("checkAllSourcesScoreWithMinimalMatchInAnySource: ").Append(checkAllSourcesScoreWithMinimalMatchInAnySource).AppendLine()
            .Append("minimalMatchInAnySourceCount: ").Append(minimalMatchInAnySourceCount).AppendLine()
            .Append("scoreSource: ").Append(scoreSource).AppendLine()
            .Append("minimumScoreToMatch: ").Append(minimumScoreToMatch).AppendLine()
            .Append("resetAtPrepTimePhase: ").Append(resetAtPrepTimePhase).AppendLine()
            .Append("resetAtPizzaTimePhaseWhenMakeDoughOrSauce: ").Append(resetAtPizzaTimePhaseWhenMakeDoughOrSauce).AppendLine()
            .Append("resetWhenRerollIsUsed: ").Append(resetWhenRerollIsUsed).AppendLine();
            // Each source is followed by ", ", so the list ends with a trailing separator, and
            // nothing follows the label when the list is empty.
            sb.Append("mustHaveSources:");
            foreach (ScoreSourceType scoreSourceType in mustHaveSources)
                sb.Append(scoreSourceType).Append(", ");
            return sb.ToString();
        }

        public override void Activate(System.Action<PizzaQuest> onCompleted, bool reset)
        {
            base.Activate(onCompleted, reset);

            // PizzaService is fetched again in Deactivate, so both calls must reach the same
            // managers for the handlers to be removed.
            Game.Services.GetService<PizzaService>().OrdersSummaryManager.OnCollectOrder += OrdersManager_OrderEnded;
            Game.Services.GetService<PizzaService>().OrdersManager.OrderRerolled += OrdersManager_OrderRerolled;

            Game.CurrentPizzaGameService.PizzaDayFlow.OnPhaseChanged += Me_PhaseChanged;

            // The null-conditional lookups skip machine subscriptions when no kitchen services or
            // object container exist; only machines present at this moment get the handlers.
            var sauceMachines = Game.KitchenServices?.ObjectContainer?.GetObjects<PizzaSauceMachine>(false);
            if (sauceMachines != null)
                foreach (var machine in sauceMachines)
                    machine.MakeSauceEnd += M_MakeSauceEnd;

            var doughMachines = Game.KitchenServices?.ObjectContainer?.GetObjects<PizzaDoughMachine>(false);
            if (doughMachines != null)
                foreach (var machine in doughMachines)
                    machine.DoughMade += M_MakeDoughEnd;

            // Zeroing after base.Activate makes a fresh start discard progress, while reset false
            // keeps the value already held.
            if (reset)
                value = 0;
        }

        public override void Deactivate()
        {
            base.Deactivate();

            Game.Services.GetService<PizzaService>().OrdersSummaryManager.OnCollectOrder -= OrdersManager_OrderEnded;
            Game.Services.GetService<PizzaService>().OrdersManager.OrderRerolled -= OrdersManager_OrderRerolled;

            Game.CurrentPizzaGameService.PizzaDayFlow.OnPhaseChanged -= Me_PhaseChanged;

            // Machines are looked up again rather than remembered, so only those found at this
            // moment are unsubscribed.
            var sauceMachines = Game.KitchenServices?.ObjectContainer?.GetObjects<PizzaSauceMachine>(false);
            if (sauceMachines != null)
                foreach (var machine in sauceMachines)
                    machine.MakeSauceEnd -= M_MakeSauceEnd;

            var doughMachines = Game.KitchenServices?.ObjectContainer?.GetObjects<PizzaDoughMachine>(false);
            if (doughMachines != null)
                foreach (var machine in doughMachines)
                    machine.DoughMade -= M_MakeDoughEnd;
        }

        void OrdersManager_OrderEnded(PizzaOrder order, OrderSummaryData orderSummaryData, PizzaBase pizzaBase)
        {
            // Checked before scoring, so the order's score does not matter when the goal is zero.
            if (ordersToEnd == 0)
            {
                Complete();
                return;
            }

            // With checkScore false every collected order counts as a success; otherwise the
            // verdict comes entirely from OrdersManager.CheckScore with this quest's score
            // options.
            bool success = checkScore ? OrdersManager.CheckScore(
                orderSummaryData,
                checkWholePizzaScore,
                checkAllSourcesScore,
                checkAllSourcesScoreWithMinimalMatchInAnySource,
                minimalMatchInAnySourceCount,
                scoreSource,
                minimumScoreToMatch,
                mustHaveSources) : true;

            // Example: with ordersToEnd 3 and value 2, a matching order makes value 3, which
            // reaches the goal and calls Complete.
            if (success)
            {
                value++;
                if (value >= ordersToEnd)
                    Complete();
            }
            // A failed order wipes progress only when resetWhenNotMatched is set; otherwise value
            // stays as it was.
            if (resetWhenNotMatched && !success)
                value = 0;
        }

        void Me_PhaseChanged(PizzaDayPhase phase)
        {
            // Only a change to the FreeTime phase triggers this reset; other phase changes leave
            // value alone.
            if (resetAtPrepTimePhase && phase == PizzaDayPhase.FreeTime)
                value = 0;
        }

        void M_MakeSauceEnd(PizzaSauceStats sauce, float quantity)
        {
            // Making sauce or dough resets progress only while the day is in PizzaTime; machine
            // output in other phases is ignored.
            if (resetAtPizzaTimePhaseWhenMakeDoughOrSauce && Game.CurrentPizzaGameService.PizzaDayFlow.Phase == PizzaDayPhase.PizzaTime)
                value = 0;
        }

        void M_MakeDoughEnd(PizzaDough dough)
        {
            if (resetAtPizzaTimePhaseWhenMakeDoughOrSauce && Game.CurrentPizzaGameService.PizzaDayFlow.Phase == PizzaDayPhase.PizzaTime)
                value = 0;
        }

        void OrdersManager_OrderRerolled(PizzaOrder oldOrder, PizzaOrder newOrder)
        {
            // Any reroll clears progress when the flag is set, whichever orders were swapped.
            if (resetWhenRerollIsUsed)
                value = 0;
        }
    }
}
