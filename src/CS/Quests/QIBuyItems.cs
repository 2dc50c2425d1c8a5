/*
 * Tracks a "buy N items" quest: the target kind and the id list decide which purchases count, and
 * each matching purchase adds one to the counter. Init sets the starting count to zero or to the
 * number of matching objects already in the scene, then runs the base initialization. Registration
 * subscribes to the purchase events of the box of stuff, of stacks and of products, and
 * unregistration removes the same three. The description shows the target count, the first
 * target's localized name and the progress state.
 */
using System.Collections.Generic;
using System.Linq;
using CS.GUI;
using UnityEngine;
using LanleTix;

namespace CS.Quests
{
    public class QIBuyItems : QuestItem
    {
        [ReadOnly] public QIBuyTarget TargetType;

        [ReadOnly] public List<int> TargetIds;

        public void Init(QIBuyTarget targetType, List<int> ids, int itemsCount, bool discardExistingObjects)
        {
            TargetType = targetType;
            // The caller's list is stored by reference, so later changes to that list change which
            // ids match.
            TargetIds = ids;
            TargetQuantity = itemsCount;
            // With discardExistingObjects false, objects already placed count toward the goal: a
            // target of 3 with 2 matching containers in the scene starts at 2 of 3.
            Counter = discardExistingObjects ? 0 : ExistingObjectCount();

            Init();
        }

        private string LocalizedTargetName()
        {
            string key = "";

            switch (TargetType)
            {
                case QIBuyTarget.Container:
                    // Only the first id names the target, so TargetIds must hold at least one
                    // entry or the indexing throws.
                    key = "container_" + TargetIds[0];
                    break;
                case QIBuyTarget.Product:
                    key = "product_" + TargetIds[0];
                    break;
                case QIBuyTarget.Tool:
                    key = "tool_" + TargetIds[0];
                    break;
                case QIBuyTarget.DummyMovable:
                    key = "dummy_" + TargetIds[0];
                    break;
            }

            return Localization.Get(key);
        }

        /// <summary>
        /// Each bought item of the right kind whose id is in TargetIds adds exactly one, whichever
        /// of the three event sources raised it.
        /// </summary>
        public void OnBuy(Clickable item)
        {
            switch (TargetType)
            {
                case QIBuyTarget.Container:
                    if (item is Container && TargetIds.Contains((item as Container).id))
                        UpdateQuest(1);
                    break;
                case QIBuyTarget.Product:
                    if (item is Product && TargetIds.Contains((item as Product).ID))
                        UpdateQuest(1);
                    break;
                case QIBuyTarget.Tool:
                    if (item is Tool && TargetIds.Contains((item as Tool).id))
                        UpdateQuest(1);
                    break;
                case QIBuyTarget.DummyMovable:
                    if (item is DummyMovable && TargetIds.Contains((item as DummyMovable).id))
                        UpdateQuest(1);
                    break;
            }
        }

        private int ExistingObjectCount()
        {
            switch (TargetType)
            {
                case QIBuyTarget.Container:
                    return FindObjectsOfType<Container>().Count(x => TargetIds.Contains(x.id));
                case QIBuyTarget.Product:
                    return FindObjectsOfType<ProductPart>().Count(x => TargetIds.Contains(x.ID));
                case QIBuyTarget.Tool:
                    return FindObjectsOfType<MovableTool>().Count(x => TargetIds.Contains(x.id));
                case QIBuyTarget.DummyMovable:
                    return FindObjectsOfType<DummyMovable>().Count(x => TargetIds.Contains(x.id));
                default:
                    return 0;
            }
        }

        protected override void RegisterObject()
        {
            base.RegisterObject();
            GUIBoxOfStuff.OnBuy += OnBuy;
            Stack.OnBuy += OnBuy;
            Product.OnBuy += OnBuy;
        }

        protected override void UnregisterObject()
        {
            base.UnregisterObject();
            GUIBoxOfStuff.OnBuy -= OnBuy;
            Stack.OnBuy -= OnBuy;
            Product.OnBuy -= OnBuy;
        }

        protected override void ReloadDescription(string lang)
        {
            string targetNumString = TargetQuantity.ToString();
            string localizedTargetName = LocalizedTargetName().FormatColor(RecipesComponentData.RecipeDescription.Colors[RecipesComponentData.TextColor.Orange]);
            string completeState = CompleteState(Counter, TargetQuantity);
            // In the localized template, [A] becomes the target count and [B] the orange-coloured
            // name, and the progress state is appended after the text.
            string result = Localization.Get("quest_buy_items")
                .Replace("[A]", targetNumString)
                .Replace("[B]", localizedTargetName) + completeState;
            base.ReloadDescription(result);
        }
    }
}
