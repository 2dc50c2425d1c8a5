/*
 * Tracks the dough mass made per known dough recipe during the FreeTime phase and completes the
 * quest when the combined total reaches doughQuantityToMake times the number of tracked recipes.
 * knownDoughsQuantity is seeded from the known recipes on a reset activation, grows on each
 * DoughMade event and is zeroed on every phase change, so progress only builds up within one
 * FreeTime phase. Save and Load carry the dictionary itself rather than relying on value.
 */
using UnityEngine;
using Pizza;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Pizza
{
    [CreateAssetMenu(fileName = "MakeDoughListPizzaQuest", menuName = "Pizza/Quests/MakeDoughListPizzaQuest")]
    public class MakeDoughListPizzaQuest : PizzaQuest
    {
        [SerializeField] private int doughQuantityToMake;

        /// <summary>
        /// Keys are dough recipe ids; values are the dough mass counted for each recipe since the
        /// last phase change.
        /// </summary>
        private Dictionary<int, float> knownDoughsQuantity = new Dictionary<int, float>();

        protected override object[] GetLocalizationParams()
        {
            return new object[] { value, doughQuantityToMake };
        }

        public override string GetDebug()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("value: ").Append(value).AppendLine()
            .Append("doughQuantityToMake: ").Append(doughQuantityToMake).AppendLine()
            .Append("knownDoughsQuantity: ");
            foreach (var doughQuantity in knownDoughsQuantity)
            {
                sb.Append("recipe id: ").Append(doughQuantity.Key).Append(" quantity: ").Append(doughQuantity.Value).AppendLine();
            }
            return sb.ToString();
        }

        public override void Activate(System.Action<PizzaQuest> onCompleted, bool reset)
        {
            base.Activate(onCompleted, reset);

            var doughMachines = Game.KitchenServices?.ObjectContainer?.GetObjects<PizzaDoughMachine>(false) ?? new List<PizzaDoughMachine>();
            foreach (var machine in doughMachines)
            {
                machine.DoughMade += M_MakeDoughEnd;
            }

            Game.CurrentPizzaGameService.PizzaDayFlow.OnPhaseChanged += Me_PhaseChanged;

            if (!reset)
                return;

            value = 0;
            var knownDoughs = Game.Services.GetService<PizzaService>().RecipesManager.GetKnownDoughRecipes();
            // Only missing ids are added, so recipes already tracked keep their quantities across
            // a reset activation.
            for (int i = 0; i < knownDoughs.Count; i++)
            {
                var doughId = knownDoughs[i];
                if (!knownDoughsQuantity.Keys.Contains(doughId))
                {
                    knownDoughsQuantity.Add(doughId, 0);
                }
            }
        }

        public override void Deactivate()
        {
            base.Deactivate();

            var doughMachines = Game.KitchenServices?.ObjectContainer?.GetObjects<PizzaDoughMachine>(false) ?? new List<PizzaDoughMachine>();
            foreach (var machine in doughMachines)
            {
                machine.DoughMade -= M_MakeDoughEnd;
            }

            Game.CurrentPizzaGameService.PizzaDayFlow.OnPhaseChanged -= Me_PhaseChanged;
        }

        void M_MakeDoughEnd(PizzaDough dough)
        {
            if (Game.CurrentPizzaGameService.PizzaDayFlow.Phase != PizzaDayPhase.FreeTime)
                return;

            // Dough from a recipe that is not tracked adds nothing but still runs the completion
            // check below.
            if (knownDoughsQuantity.ContainsKey(dough.PizzaDoughStats.RecipeID))
                knownDoughsQuantity[dough.PizzaDoughStats.RecipeID] += dough.GetMass;

            // The target is a combined total, not a per-recipe minimum: with 3 tracked recipes and
            // doughQuantityToMake 2, 6 of one recipe completes the quest just as 2 of each would.
            // With no tracked recipes the check is 0 >= 0, and any FreeTime dough completes it.
            if (knownDoughsQuantity.Sum(k => k.Value) >= (knownDoughsQuantity.Count * doughQuantityToMake))
                Complete();
        }

        private void Me_PhaseChanged(PizzaDayPhase obj)
        {
            // Copies the keys first so the dictionary is written without enumerating its own key
            // collection.
            var doughIds = knownDoughsQuantity.Keys.ToList();
            for (int i = doughIds.Count - 1; i >= 0; i--)
            {
                knownDoughsQuantity[doughIds[i]] = 0;
            }
        }

        public override PizzaQuestSave Save()
        {
            // The dictionary is handed to the save object by reference, not copied.
            return new MakeDoughListPizzaQuestSave(Id, value, knownDoughsQuantity);
        }

        public override void Load(PizzaQuestSave save)
        {
            base.Load(save);

            MakeDoughListPizzaQuestSave saveData;
            if ((saveData = save as MakeDoughListPizzaQuestSave) != null)
            {
                // Replaces the tracked dictionary with the saved one, so the tracked recipes and
                // their quantities come from the save.
                knownDoughsQuantity = saveData.knownDoughsQuantity;
            }
        }

        public class MakeDoughListPizzaQuestSave : PizzaQuestSave
        {
            public Dictionary<int, float> knownDoughsQuantity;

            public MakeDoughListPizzaQuestSave() { }

            public MakeDoughListPizzaQuestSave(int questId, float value, Dictionary<int, float> knownDoughsQuantity) : base(questId, value)
            {
                this.knownDoughsQuantity = knownDoughsQuantity;
            }
        }
    }
}
