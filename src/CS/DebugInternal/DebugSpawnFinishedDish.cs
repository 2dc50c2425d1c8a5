/*
 * Debug console helper that raycasts from the main camera to find a spot, spawns a plate there,
 * and fills it with a recipe's components so a finished dish can be inspected. SpawnDish runs
 * SpawnDesiredDish on the injected coroutine service. That coroutine walks every quality
 * requirement of every recipe component. It pours a mixture fluid straight into the plate, or
 * starts a separate spawnComponentOnPlate coroutine for a solid product, and pauses after each
 * requirement. The local functions capture the spawned plate, so every piece is placed relative to
 * the plate's main spawn point.
 */
namespace CS.DebugInternal
{
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using ProductsTransformation;
    using Recipes;
    using Coroutines;
    using LanleTix;

    /*
     * Spawns a plate at the aimed point with the finished dish of the given recipe on it.
     */
    public class DebugSpawnFinishedDish
    {
        #region Private Variables
        /// <summary>
        /// Margin by which the ideal cut piece quantity must exceed the catalogue product quantity
        /// before the piece count is taken from their ratio.
        /// </summary>
        const float MASS_MAX_DELTA = 0.1f;
        const float TIME_BETWEEN_SPAWNS = 0.35f;
        const float PRODUCT_SPAWN_Y_OFFSET = 0.25f;

        /// <summary>
        /// Runs the spawning coroutines, because this class is not a MonoBehaviour and can't start
        /// them itself.
        /// </summary>
        private ICoroutinesService routineRunner;
        /// <summary>
        /// Layer mask for the camera raycast; it is passed on as its integer mask value.
        /// </summary>
        private LayerMask clickableLayer;

        #endregion

        #region Constructors

        public DebugSpawnFinishedDish(LayerMask desiredLayers, ICoroutinesService desiredRoutineRunner)
        {
            clickableLayer = desiredLayers;
            routineRunner = desiredRoutineRunner;
        }

        #endregion

        #region Public Methods Callable from debug console

        /*
         * Spawns a deep plate with the food of the recipe with the given recipeID on it.
         */
        public void SpawnDish(int recipeID)
        {
            routineRunner.StartCoroutine(SpawnDesiredDish(recipeID));
        }

        #endregion

        #region Private Methods
        private IEnumerator SpawnDesiredDish(int recipeID)
        {
            Recipe cachedRecipe = RecipesManager.Me.GetRecipeTemplate(recipeID);

            // A miss ends the coroutine before any plate is created.
            if (!DebugSpawnDishHelpers.DeterminePlateSpawnPoint(out var desiredSpawnPosition, (int)clickableLayer))
            {
                yield break;
            }

            // The cast assumes the created object is a Container; the mixture filling and the
            // piece placement below both use it as one.
            var plate = (Container)ProductTransformator.CreateObject(
                ProductsTransformation.ObjectType.Container,
                Constants.Me.containersInfo.PlateID,
                SpawnPoint.CreateTemporarySpawnPointDestroyedOnRegisterMovable(desiredSpawnPosition));

            // Fill the deep plate with dish contents accordingly
            var componentDataList = cachedRecipe.componentsData;
            int numOfComponents = componentDataList.Count;
            for (var componentIdx = 0; componentIdx < numOfComponents; componentIdx++)
            {
                List<DishComponentQualityRequirements> qualityRequirements = componentDataList[componentIdx].componentData.qualityRequirements;
                foreach (var requirement in qualityRequirements)
                {
                    if (requirement.productID == Constants.Me.fluidInfos.MixtureID)
                    {
                        fillPlateWithLiquidMixture(requirement);
                    }
                    else
                    {
                        // Each solid component spawns in its own coroutine, so this loop waits
                        // only the fixed interval and does not wait for those pieces to be
                        // created.
                        routineRunner.StartCoroutine(spawnComponentOnPlate(requirement));
                    }

                    // Wait for some time so dishes drop onto the plate together, not on each other.
                    yield return new WaitForSeconds(TIME_BETWEEN_SPAWNS);
                }
            }

            void determineSpawnLocation(
                out Vector3 desiredPosition,
                out Quaternion desiredRotation)
            {
                Transform mainSpawnPointTransform = plate.MainSpawnPoint.transform;
                // Pieces appear 0.25 units above the plate's main spawn point with its rotation,
                // and every piece uses that same spot.
                desiredPosition = mainSpawnPointTransform.position + (Vector3.up * PRODUCT_SPAWN_Y_OFFSET);
                desiredRotation = mainSpawnPointTransform.rotation;
            }

            void fillPlateWithLiquidMixture(DishComponentQualityRequirements requirement)
            {
                var fluid = ProductPartStats.CreateFluidTemplate(requirement.targetQuantity);
                foreach (var taste in requirement.tasteRequirements)
                {
                    // Taste totals scale with the target quantity; for example, 0.2 per gram over
                    // a target of 150 gives 30.
                    float tasteQuantity = taste.targetTasteValuePerGram * requirement.targetQuantity;
                    fluid.AddTakenTaste(taste.productID, tasteQuantity);
                }

                fluid.temperature = requirement.goodTemperature;
                plate.AddFluidToContainer(fluid, requirement.targetQuantity, requirement.goodTemperature);
            }

            IEnumerator spawnComponentOnPlate(DishComponentQualityRequirements requirement)
            {
                int desiredAmount;
                float productQuantity = Game.Configurations.Common.Products.GetProductByID(requirement.productID).stats.quantity;
                if (productQuantity < requirement.targetQuantity)
                {
                    // Example: a catalogue product of 50 for a target of 200 gives round(4) = 4
                    // whole products.
                    desiredAmount = (int)Mathf.Round(requirement.targetQuantity / productQuantity);
                }
                else if (requirement.CutPartPerfectQuantity - productQuantity > MASS_MAX_DELTA)
                {
                    // Example: a product of 100 with an ideal cut piece of 250 gives round(0.4) =
                    // 0, so no piece is spawned; Mathf.Round also sends an exact 0.5 to the even
                    // integer, 0.
                    desiredAmount = (int)Mathf.Round(productQuantity / requirement.CutPartPerfectQuantity);
                }
                else
                {
                    desiredAmount = 1;
                }

                for (int productIdx = 0; productIdx < desiredAmount; productIdx++)
                {
                    determineSpawnLocation(
                        out Vector3 spawnPosition,
                        out Quaternion spawnRotation);

                    ProductPart deliveredProduct = null;
                    ProductTransformator.TryCreateObject(
                        ObjectType.Product,
                        requirement.productID,
                        spawnPosition,
                        spawnRotation,
                        clickable => deliveredProduct = clickable as ProductPart);

                    // TryCreateObject hands the object back through the callback, so the loop
                    // waits here until it arrives, and the pieces are therefore created one after
                    // another.
                    yield return new WaitUntil(() => deliveredProduct.IsNotNull());

                    // Quantity is set to this piece's share of the target only when the requirement
                    // defines a cut part quantity.
                    float pieceTargetQuantity = requirement.targetQuantity / desiredAmount;
                    deliveredProduct.stats.quantity = requirement.CutPartPerfectQuantity > 0 ? pieceTargetQuantity : deliveredProduct.stats.quantity;

                    foreach (var taste in requirement.tasteRequirements)
                    {
                        // Tastes use the piece's share even when its quantity was left unchanged
                        // above; with a target of 200 over 4 pieces, each piece gets tastes for
                        // 50.
                        float tasteQuantity = taste.targetTasteValuePerGram * pieceTargetQuantity;
                        deliveredProduct.stats.AddTakenTaste(taste.productID, tasteQuantity);
                    }

                    foreach (var checker in deliveredProduct.thermalAreaCheckers)
                    {
                        // Thermal areas are switched on before the heating and temperature below
                        // are applied.
                        checker.thermalArea.active = true;
                    }

                    foreach (var cooking in requirement.cookingType)
                    {
                        // Each cooking type is applied once, with a first argument of 1 and the
                        // requirement's required value.
                        deliveredProduct.stats.ReceiveHeating(1, cooking.reqValue, cooking.goodnesType, false);
                    }

                    deliveredProduct.PhysicsController.Temperature = requirement.goodTemperature;
                }
            }
        }
        #endregion
    }

    /*
     * Provides functionalities regarding dish order spawning
     */
    public static class DebugSpawnDishHelpers
    {
        /// <summary>
        /// Casts a ray of unlimited length along the main camera's forward direction, filtered by
        /// the given layer mask. On a hit it returns the hit point; otherwise it logs, sets the
        /// position to zero and returns false.
        /// </summary>
        public static bool DeterminePlateSpawnPoint(out Vector3 targetPosition, int layer)
        {
            var debugCameraTransform = Camera.main.transform;
            if (Physics.Raycast(debugCameraTransform.position,
                                debugCameraTransform.forward,
                                out var hit,
                                float.PositiveInfinity,
                                layer))
            {
                targetPosition = hit.point;
                return true;
            }

            Debug.Log("Failed to find plate spawn position. Aim somewhere else :)");
            targetPosition = Vector3.zero;
            return false;
        }
    }
}
