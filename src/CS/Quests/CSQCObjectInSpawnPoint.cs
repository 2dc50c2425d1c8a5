/*
 * Completes a quest step when a movable of the serialized type and id is registered in the spawn
 * point found by spawnPointID. Apply finds the point, subscribes to its registration event and
 * then passes in the current spawn, so an object already in place counts. If no point is found the
 * step finishes at once. The handler unsubscribes before finishing, so the event path finishes at
 * most once, and OnDisable also detaches.
 */
using UnityEngine;

namespace CS.Quests
{
    public class CSQCObjectInSpawnPoint : CSQuestCondition
    {
        [SerializeField] private int spawnPointID;
        [SerializeField] private int objectID;
        [SerializeField] private ObjectType objectType;
        [SerializeField] private bool createQuest;
        [SerializeField] private string textLocalizationKey;
        [SerializeField] private string[] textParametersLocalizationKeys;
        /// <summary>
        /// Cached so that DetachFromEvents unsubscribes from the same point Apply subscribed to; it
        /// stays null when the lookup fails.
        /// </summary>
        private SpawnPoint TargetSpawnPoint { get; set; }

        public override void Apply()
        {
            base.Apply();

            if (createQuest)
            {
                createdQuests.Add(QuestsPanel.Me.ReportStandardQuest(TargetStep, new string[] { textLocalizationKey }, textParametersLocalizationKeys));
            }

            TargetSpawnPoint = Game.KitchenServices.Tools.FindTool<SpawnPoint>(spawnPointID);
            if (TargetSpawnPoint != null)
            {
                TargetSpawnPoint.MovableRegistered += HandleOnMovableRegistered;
                // If spawn holds nothing, every pattern in IsObjectCorrect fails on null and the
                // subscription stays in place.
                HandleOnMovableRegistered(TargetSpawnPoint.spawn);
            }
            else
            {
                FinishQuests();
            }
        }

        protected virtual void OnDisable()
        {
            DetachFromEvents();
        }

        private void HandleOnMovableRegistered(IMovable movable)
        {
            if (IsObjectCorrect(movable))
            {
                DetachFromEvents();
                FinishQuests();
            }
        }

        private bool IsObjectCorrect(IMovable movable)
        {
            // Example: objectType Product with objectID 7 accepts only a Product whose ID is 7.
            // DummyMovable has no case here, so that type yields false for any movable.
            switch (objectType)
            {
                case ObjectType.Product:
                    {
                        return movable is Product product && product.ID == objectID;
                    }
                case ObjectType.ProductPart:
                    {
                        return movable is ProductPart productPart && productPart.ID == objectID;
                    }
                case ObjectType.Container:
                    {
                        return movable is Container container && container.id == objectID;
                    }
                case ObjectType.MovableTool:
                    {
                        return movable is MovableTool movableTool && movableTool.id == objectID;
                    }
                case ObjectType.BoxOfStuff:
                    {
                        return movable is BoxOfStuff boxOfStuff && boxOfStuff.id == objectID;
                    }
            }

            return false;
        }

        private void DetachFromEvents()
        {
            if (TargetSpawnPoint != null)
            {
                TargetSpawnPoint.MovableRegistered -= HandleOnMovableRegistered;
            }
        }
    }
}
