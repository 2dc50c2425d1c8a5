/*
 * Completes when the player picks up, or buys from a box of stuff, an object of the required type
 * whose ID is in TargetIds. Both events lead to OnPickUp. It matches on type and ID and then calls
 * UpdateQuest, which adds one to Counter. Init also checks the object the player is already
 * holding, so an item picked up earlier counts at once. The description names only the first
 * listed ID.
 */
using System.Collections.Generic;
using CS.GUI;
using LanleTix;

namespace CS.Quests
{
    public class QIPickItem : QuestItem
    {
        [ReadOnly]
        public ObjectType TargetType;
        [ReadOnly]
        public List<int> TargetIds;

        public void Init(ObjectType type, List<int> ids)
        {
            TargetType = type;
            TargetIds= ids;
            Init();
            // If the player holds nothing, every pattern test in OnPickUp fails and nothing is
            // counted.
            OnPickUp(Player.Me.ActiveMovable);
        }

        /// <summary>
        /// Uses only TargetIds[0] and picks the key prefix by type. UniqueClickable and any other
        /// type fall through to the literal "Error?".
        /// </summary>
        public string LocalizedTargetName()
        {
            switch (TargetType)
            {
                case ObjectType.Product:
                case ObjectType.ProductPart:
                    return Localization.Get("product_" + TargetIds[0]);
                case ObjectType.Container:
                    return Localization.Get("container_" + TargetIds[0]);
                case ObjectType.MovableTool:
                    return Localization.Get("tool_" + TargetIds[0]);
                case ObjectType.DummyMovable:
                case ObjectType.BoxOfStuff:
                    return Localization.Get("dummy_" + TargetIds[0]);
            }
            return "Error?";
        }

        void OnPickUp(IMovable movable)
        {

            // Each case needs both the runtime type and a listed ID. A held object of a different
            // type than TargetType is ignored even if its ID matches.
            switch (TargetType)
            {
                case ObjectType.Product:
                    // Products also need a non-null group, and product parts a non-null stats,
                    // before they can count.
                    if ((movable as Product) is Product product && product.group != null && TargetIds.Contains(product.ID))
                    {
                        UpdateQuest();
                    }
                    break;
                case ObjectType.ProductPart:
                    if ((movable as ProductPart) is ProductPart part && part.stats != null && TargetIds.Contains(part.ID))
                    {
                        UpdateQuest();
                    }
                    break;
                case ObjectType.Container:
                    if ((movable as Container) is Container container && TargetIds.Contains(container.id))
                    {
                        UpdateQuest();
                    }
                    break;
                case ObjectType.MovableTool:
                    if ((movable as MovableTool) is MovableTool tool && TargetIds.Contains(tool.id))
                    {
                        UpdateQuest();
                    }
                    break;
                case ObjectType.BoxOfStuff:
                    if ((movable as BoxOfStuff) is BoxOfStuff stack && TargetIds.Contains(stack.id))
                    {
                        UpdateQuest();
                    }
                    break;
                case ObjectType.DummyMovable:
                    if ((movable as DummyMovable) is DummyMovable dummy && TargetIds.Contains(dummy.id))
                    {
                        UpdateQuest();
                    }
                    break;
                case ObjectType.UniqueClickable:
                    {
                        // Unique clickables are matched by their UniqueTutorialId rather than by
                        // an object id.
                        if ((movable as Clickable) is Clickable clickable && TargetIds.Contains(clickable.UniqueTutorialId))
                        {
                            UpdateQuest();
                        }
                    }
                    break;
            }
        }

        void OnPickUp(Clickable c)
        {
            // Routes clickable events into the same matching. A clickable that is not an IMovable
            // becomes null and matches nothing.
            OnPickUp(c as IMovable);
        }

        protected override void RegisterObject()
        {
            base.RegisterObject();
            ActionsManager.OnPickUp += OnPickUp;
            GUIBoxOfStuff.OnBuy += OnPickUp;
        }

        protected override void UnregisterObject()
        {
            base.UnregisterObject();
            ActionsManager.OnPickUp -= OnPickUp;
            GUIBoxOfStuff.OnBuy -= OnPickUp;
        }

        protected override void ReloadDescription(string lang)
        {
            string target = LocalizedTargetName().FormatColor(RecipesComponentData.RecipeDescription.Colors[RecipesComponentData.TextColor.Orange]);
            // Shows "Counter/TargetQuantity" in grey until the target is reached, then the
            // localized completion word.
            string complete = CompleteState(Counter, TargetQuantity);
            string quest = Localization.Get("quest_pick_up").Replace("[A]", target) + complete;
            base.ReloadDescription(quest);
        }
    }
}
