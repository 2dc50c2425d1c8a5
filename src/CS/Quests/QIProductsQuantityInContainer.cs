/*
 * Tracks the largest amount of one ingredient found in any single container with the required
 * container ID. Init collects the matching containers already in the scene. Containers bought
 * later through either OnBuy event are added to that list. Every frame, Update recomputes the
 * amount until the quest is done. Counter takes the truncated maximum, and the description is
 * rebuilt only when that value changes.
 */
using Pizza;
using System.Collections.Generic;
using System.Linq;
using CS.GUI;
using LanleTix;

namespace CS.Quests
{
    public class QIProductsQuantityInContainer : QuestItem
    {
        public int RequiredIngredientID { get; set; }
        public int RequiredContainerID { get; set; }
        PizzaDoughMachineMixerContainer DoughMachineContainer { get; set; }
        string CustomLocalizationKey { get; set; }

        /// <summary>
        /// Starts empty so UpdateContainers can add to it before Init. Init then replaces it with
        /// the scene search.
        /// </summary>
        List<Container> SelectedContainers { get; set; } = new List<Container>();

        public void Init(int requiredContainerID, int requiredIngredientID, int requiredIngredientGrams, string customLocalizationKey)
        {
            RequiredContainerID = requiredContainerID;
            RequiredIngredientID = requiredIngredientID;
            TargetQuantity = requiredIngredientGrams;
            CustomLocalizationKey = customLocalizationKey;
            Counter = 0;
            // FindObjectsOfType returns only active loaded objects, so inactive containers with
            // the right id are not tracked.
            SelectedContainers = UnityEngine.Object.FindObjectsOfType<Container>().Where(x => RequiredContainerID == x.id).ToList();
            Init();
        }

        protected override void RegisterObject()
        {
            base.RegisterObject();

            GUIBoxOfStuff.OnBuy += UpdateContainers;
            Stack.OnBuy += UpdateContainers;
        }

        protected override void UnregisterObject()
        {
            base.UnregisterObject();

            GUIBoxOfStuff.OnBuy -= UpdateContainers;
            Stack.OnBuy -= UpdateContainers;
        }

        protected override void ReloadDescription(string lang)
        {
            if (!string.IsNullOrEmpty(CustomLocalizationKey))
            {
                base.ReloadDescription(Localization.Get(CustomLocalizationKey));
                return;
            }

            ProductQuantityType type = LanleTix.TemporalSingleton<ProductsManager>.Me.GetProductGroup(RequiredIngredientID).type == ProductType.Liquid ? ProductQuantityType.MlL : ProductQuantityType.GKg;
            string requiredQuantity = PresentationUtils.ProductQuantityToString(TargetQuantity, type);
            string actualQuantity = PresentationUtils.ProductQuantityToString(Counter, type);

            string ingredient = LocalizedTargetName().FormatColor(RecipesComponentData.RecipeDescription.Colors[RecipesComponentData.TextColor.Orange]);
            string progress = Done ? string.Empty : "[" + actualQuantity + "/" + requiredQuantity + "]";
            string quest = Localization.Get("[A] ").Replace("[A]", ingredient) + progress;
            base.ReloadDescription(quest);
        }

        /// <summary>
        /// Polls every frame instead of listening to content-change events.
        /// </summary>
        protected override void Update()
        {
            base.Update();

            UpdateCounter();
        }

        string LocalizedTargetName()
        {
            return Localization.Get("product_" + RequiredIngredientID);
        }

        void UpdateCounter()
        {
            // Once done, the counter is frozen, so removing the ingredient later does not reopen
            // the quest.
            if (Done)
            {
                return;
            }

            // Takes the maximum over containers, not the sum. With 120 g in one bowl and 90 g in
            // another, Counter becomes 120, not 210.
            float largestQuantity = 0;
            foreach (Container container in SelectedContainers)
            {
                float containerQuantity = GetContainerProductQuantity(container);
                if (containerQuantity > largestQuantity)
                {
                    largestQuantity = containerQuantity;
                }
            }

            // Truncates rather than rounds, so 199.9 g becomes 199 and does not meet a 200 g
            // target.
            int rounded = (int)largestQuantity;
            if (Counter != rounded)
            {
                Counter = rounded;
                ReloadDescription(Localization.language);
            }
        }

        float GetContainerProductQuantity(Container container)
        {
            float quantity = 0;
            // Adds loose parts of the ingredient to whole products of it found anywhere inside the
            // container, nested ones included.
            List<ProductPart> parts = container.Parts.FindAll(x => x.ID == RequiredIngredientID);
            List<IMovable> movables = container.MovablesRecursive.FindAll(x => x is Product someProduct && someProduct.ID == RequiredIngredientID);
            foreach (ProductPart part in parts)
            {
                quantity += part.Quantity;
            }
            foreach (IMovable movable in movables)
            {
                // The filter above admits only Product instances, so this cast always succeeds.
                Product product = movable as Product;
                quantity += product.GetMass();
            }
            return quantity;
        }

        void UpdateContainers(Clickable c)
        {
            Container container = c as Container;
            // Only bought objects that are containers with the required id are added to the
            // tracked list.
            if (container != null && RequiredContainerID == container.id)
            {
                SelectedContainers.Add(container);
            }
        }
    }
}
