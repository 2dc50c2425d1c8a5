/*
 * Decides whether the rolling mat's active content can be rolled into a maki, and runs the roll
 * when the interaction executes. The check and the roll both count fully filled product slots; the
 * roll uses that count to pick the prefab and the parent it spawns under. RollMaki hands two
 * callbacks to the roll animator: the content swap spawns and fills a maki from the mat's products
 * and rice, then clears the content, and the finished callback hands the maki to the mat's spawn
 * point and leaves decoration.
 */
using System.Linq;
using UnityEngine;
using LanleTix;

namespace Sushi
{
    public class RollMakiInteraction : RollingMatInteraction
    {
        protected override bool HideCursor => true;

        /// <summary>
        /// Ignores the hovered object: whether the interaction may run depends only on the mat's
        /// active content.
        /// </summary>
        public override bool CanExecute(Clickable hoveredClickable)
        {
            return CanRollMaki(rollingMat, out _);
        }

        /// <summary>
        /// Public and static so other code can ask the same question and also get the count of
        /// fully filled slots.
        /// </summary>
        public static bool CanRollMaki(RollingMat mat, out int filledRowCount)
        {
            RollingMatContent rollingMatContent = mat.GetActiveContent();
            // The minimum is capped by the slot count, so a content with 2 slots and a minimum of
            // 3 needs only 2 filled rows, which keeps rolling reachable.
            int requiredRowCount = Mathf.Min(rollingMatContent.MinNumberOfFilledRowsToRoll,
                rollingMatContent.ProductSlots.Count);

            filledRowCount = GetMakiFilledSlotCount(rollingMatContent);
            // A slot with some product but not fully filled blocks the roll even when enough other
            // rows are full; slots with nothing assigned never block it.
            return filledRowCount >= requiredRowCount && !IsAnySlotPartiallyFilled(rollingMatContent);
        }

        public static int GetMakiFilledSlotCount(RollingMatContent rollingMatContent)
        {
            return rollingMatContent.ProductSlots.Count(x => x.IsFullyFilled());
        }

        private static bool IsAnySlotPartiallyFilled(RollingMatContent rollingMatContent)
        {
            return rollingMatContent.ProductSlots.Any(x => !x.IsFullyFilled() && x.HasAnyProductAssigned());
        }

        protected override void StartExecution(Clickable hoveredClickable)
        {
            base.StartExecution(hoveredClickable);
            RollMaki(rollingMat.GetActiveContent());
        }

        private void RollMaki(RollingMatContent rollingMatContent)
        {
            // Counted before the callbacks run because the content swap clears the content, after
            // which the count would no longer hold.
            int filledSlotCount = GetMakiFilledSlotCount(rollingMatContent);
            Maki makiInstance = null;

            rollingMatContent.RollAnimator.VisualizeRoll(
                contentSwap: delegate
                {
                    Transform makiPostRollDestinationParent = rollingMatContent.RollAnimator.GetMakiParent(filledSlotCount);
                    makiInstance = SpawnMaki(makiPostRollDestinationParent, filledSlotCount);
                    // Filling must happen before the slots are deactivated and the content
                    // cleared, since FillMaki reads the products and rice still held by the
                    // content.
                    FillMaki(makiInstance, rollingMatContent);
                    foreach (RollingMatProductSlot productSlot in rollingMatContent.ProductSlots)
                    {
                        productSlot.DeactivateProducts();
                    }

                    rollingMatContent.Clear();
                },
                finished: delegate
                {
                    // makiInstance is only set inside the content swap callback, so this callback
                    // depends on that one having run first.
                    IMovable movable = makiInstance.GetComponent<IMovable>();
                    makiInstance.transform.parent = rollingMat.MakiSpawnPoint.transform;
                    rollingMat.MakiSpawnPoint.RegisterMovable(movable);
                    // Leaving decoration completes this interaction, once the maki is registered.
                    rollingMat.ExitDecoration();
                    rollingMat.NotifyContentRolled();
                });
        }

        private Maki SpawnMaki(Transform parent, int filledSlotCount)
        {
            Maki makiPrefab = GetMakiPrefab(filledSlotCount);
            // The instance is first parented with its world pose kept, and its local pose is then
            // reset, so it ends up exactly at the parent's origin and orientation.
            Maki makiInstance = Object.Instantiate(makiPrefab, parent, true);

            Transform makiTransform = makiInstance.transform;
            makiTransform.localRotation = Quaternion.identity;
            makiTransform.localPosition = Vector3.zero;
            // The move rigidbody is put in kinematic mode with true, so physics does not move the
            // spawned maki.
            makiInstance.PhysicsController.MoveRigidbody.IsKinematicExtended(true);

            return makiInstance;
        }

        private void FillMaki(Maki makiInstance, RollingMatContent rollingMatContent)
        {
            // Takes only slots with products assigned, flattens their placements, and maps each
            // spawned ProductPart to its product data, giving one entry per placed product.
            var attachedProducts = rollingMatContent.ProductSlots
                .Where(x => x.HasAnyProductAssigned()).SelectMany(x => x.ProductPlacementCollection)
                .Select(x => SushiProductDataUtils.GetProductData((ProductPart)x.spawn)).ToList();

            makiInstance.SetRiceData(rollingMatContent.RiceHolder.AddedRiceCollection.ToList(),
                rollingMatContent.RiceHolder.RiceSurface.PropertiesChecker.LastCalculatedSurfaceCoverRatio);

            foreach (SushiProductData data in attachedProducts)
            {
                makiInstance.AddAttachedProduct(data);
            }

            // Total quantity is every product's quantity plus every added rice quantity; products
            // of 1 and 0.5 with rice of 2 give 3.5.
            float quantity = attachedProducts.Sum(x => x.Quantity) +
                             rollingMatContent.RiceHolder.AddedRiceCollection.Sum(x => x.Quantity);

            // Stats come from the product group looked up by the maki's UniqueId and are cloned
            // with that group's type and the summed quantity.
            ProductGroup makiCraftedFromItems = ProductsManager.Me.GetProductGroup(makiInstance.UniqueId);
            makiInstance.stats = makiCraftedFromItems.stats.CloneToPartStats(makiInstance.UniqueId,
                makiCraftedFromItems.type, quantity);
            // Runs last, after every attached product has been added.
            makiInstance.SetFillingMaterials();
        }

        private Maki GetMakiPrefab(int filledSlotCount)
        {
            global::Configuration.SushiMakiConfigurationNode.SushiMakiPrefabData prefabData;
            // The prefab is looked up by the number of filled slots, and its asset is loaded to
            // get the Maki component.
            Game.Configurations.Sushi.SushiMaki.TryGetMakiDataByProductCount(filledSlotCount, out prefabData);
            return prefabData.MakiPrefab.LoadAsset<GameObject>().GetComponent<Maki>();
        }
    }
}
