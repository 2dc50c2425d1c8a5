using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using LanleTix;

/// <summary>
/// Strategy for mixing cooked rice with a mixing spoon to recreate rice blob with appropriate changes.
/// Handles spoon animation, rice positioning for mixing, mix animation, and fluid clearing.
/// </summary>
public class SushiRiceMixStrategy : BaseContextStrategy
{
    /// <summary>
    /// Time in seconds for the mixing tool to move to its initial position.
    /// </summary>
    public float Context_MixingToolInitialMoveTime { get; set; }

    // Strategy execution state
    private Vector3 mixingToolBeginPosition;
    private Quaternion mixingToolBeginRotation;
    private IMovable mixingToolMovable;
    private Sushi.SushiOke sushiOke;
    private Sushi.BlobProductPart mixedRiceBlobProductPart;
    private Sushi.SushiRiceBlob mixedRiceBlob;
    private int resultRiceId;

    /// <summary>
    /// Validates whether strategy can execute with the given mixing spoon and container.
    /// </summary>
    /// <param name="sushiMixingSpoon">The mixing spoon performing the action.</param>
    /// <param name="container">The container holding rice to mix.</param>
    /// <returns>True if strategy can execute, false otherwise.</returns>
    public static bool CanExecute(Sushi.SushiMixingSpoon sushiMixingSpoon, Container container)
        => sushiMixingSpoon != null && ContainerContainsCorrectParts(container) && container.virtualProductPartStats.Count > 0;

    /// <summary>
    /// Validates whether a container contains valid rice parts for mixing.
    /// </summary>
    /// <param name="container">Container to validate.</param>
    /// <returns>True if container has exactly one valid rice part, false otherwise.</returns>
    private static bool ContainerContainsCorrectParts(Container container)
    {
        // Mixing acts on a single blob, so a second part of any kind, or an empty container, rules
        // mixing out.
        if (container.parts.Count != 1)
        {
            return false;
        }

        ProductPart part = container.parts[0];
        return IsRiceIdValidForMixing(part.ID) && part is Sushi.BlobProductPart && IsProductThermalValidForMixing(part);
    }

    /// <summary>
    /// Validates whether rice product's thermal level is appropriate for mixing.
    /// </summary>
    /// <param name="productPart">Product part to check.</param>
    /// <returns>True if thermal level is acceptable, false if too hot.</returns>
    private static bool IsProductThermalValidForMixing(ProductPart productPart)
    {
        // A part fails if its average thermal goodness for any goodness type is above this limit,
        // so rice still too hot cannot be mixed.
        float riceMaxAllowedThermalGoodness = Game.Configurations.Sushi.Rice.RiceMixingMaximumThermalGoodness;
        foreach (GoodnesType gt in GoodnessTypes.Array)
        {
            if (productPart.stats.thermalGoodness.GetAverageValue(gt) > riceMaxAllowedThermalGoodness)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Validates whether a rice ID is a cooked rice variant.
    /// </summary>
    /// <param name="riceId">Rice ID to validate.</param>
    /// <returns>True if rice ID is cooked or cooked rinsed variant.</returns>
    private static bool IsRiceIdValidForMixing(int riceId)
    {
        SushiRiceConfiguration riceConfig = Game.Configurations.Sushi.Rice;
        return riceId == riceConfig.CookedRiceId || riceId == riceConfig.CookedRinsedRiceId;
    }

    /// <summary>
    /// Executes the mixing strategy by animating spoon, rice, and recreating rice blob.
    /// </summary>
    /// <param name="srcData">Mixing spoon context object data.</param>
    /// <param name="destData">Container context object data.</param>
    /// <param name="strategy">Context strategy configuration.</param>
    /// <param name="callback">Completion callback function.</param>
    /// <returns>This strategy instance for chaining.</returns>
    public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData, ContextStrategies strategy, System.Action callback = null)
    {
        base.ExecuteContext(srcData, destData, strategy, callback);

        // Fails closed here: Initialize(true) ends the strategy without running any animation or
        // changing the rice.
        if (!TryCollectReferences() || !HasValidIngredients())
        {
            Initialize(true);
            return this;
        }

        Initialize(false);
        // Read before ExecuteAnimations, because the spoon move times in the coroutine use this
        // value.
        Context_MixingToolInitialMoveTime = GetFloatPropertyValue(Strategy, "Context_MixingToolInitialMoveTime");
        ExecuteAnimations();

        // Computed right after the coroutine starts but before any yield in it can resume, so
        // resultRiceId is set by the time UpdateRiceBlob reads it after the mix animation.
        this.resultRiceId = DetermineResultingRiceId();

        return this;
    }

    /// <summary>
    /// Collects and validates required references for strategy execution.
    /// </summary>
    /// <returns>True if all references are found, false otherwise.</returns>
    private bool TryCollectReferences()
    {
        // TryCollectRiceReferences reads oke.parts[0], so the oke must be resolved first.
        if (!DestData.TryGetComponent(out this.sushiOke))
        {
            return false;
        }

        if (!SrcData.TryGetComponent(out this.mixingToolMovable))
        {
            return false;
        }

        if (!TryCollectRiceReferences(this.sushiOke))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Collects rice-related references from sushi oke container.
    /// </summary>
    /// <param name="oke">Sushi oke container.</param>
    /// <returns>True if rice references found, false otherwise.</returns>
    private bool TryCollectRiceReferences(Sushi.SushiOke oke)
    {
        // Indexes parts[0] before HasValidIngredients checks the count, so an empty parts list
        // would throw here rather than return false.
        this.mixedRiceBlobProductPart = oke.parts[0] as Sushi.BlobProductPart;
        if (this.mixedRiceBlobProductPart == null)
        {
            return false;
        }

        if (!this.mixedRiceBlobProductPart.TryGetComponent(out this.mixedRiceBlob))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Validates that required ingredients are present in the container.
    /// </summary>
    /// <returns>True if container has valid ingredients, false otherwise.</returns>
    private bool HasValidIngredients()
    {
        // CanExecute is checked again at execution time, because the contents may have changed
        // since the interaction was offered.
        return ContainerContainsCorrectParts(this.sushiOke) && this.sushiOke.virtualProductPartStats.Count > 0;
    }

    /// <summary>
    /// Executes all animations in the correct sequence.
    /// </summary>
    private void ExecuteAnimations()
    {
        // Physics is turned off before the coroutine starts, so gravity and collisions cannot move
        // the blob or spoon while they are tweened.
        SetupObjectsBeforeAnimation();
        StartCoroutine(AnimationRoutine());
    }

    /// <summary>
    /// Main animation routine coordinating spoon position, mix animation, and completion.
    /// </summary>
    /// <returns>Yield instructions for timeline progression.</returns>
    private IEnumerator AnimationRoutine()
    {
        // 1. Ensure rice is in correct position
        yield return this.sushiOke.RiceMixingAnimator.EnsureRiceInPosition(this.mixedRiceBlob);

        // 2. Animate mixing tool movement before mixing
        yield return AnimateMixingToolBeforeAnimation();

        // 3. Play mix animation (includes spoon and rice animation)
        yield return this.sushiOke.RiceMixingAnimator.PlayMixAnimation(this.mixedRiceBlob);

        // 4. Update rice blob with new quantity and composition
        UpdateRiceBlob();


        // 5. Animate mixing tool movement after mixing
        yield return AnimateMixingToolAfterAnimation();

        // 6. Cleanup and complete
        SetupObjectsAfterAnimation();
        // Strategy.Complete comes last, only after the spoon is back at its start pose and its
        // physics is on again.
        Strategy.Complete();
    }

    /// <summary>
    /// Animates mixing tool movement to initial mixing position.
    /// </summary>
    /// <returns>Yield instructions for move transformation.</returns>
    private IEnumerator AnimateMixingToolBeforeAnimation()
    {
        // The start pose is saved in world space so AnimateMixingToolAfterAnimation can return the
        // spoon to where it was picked from.
        Transform transform = this.mixingToolMovable.gameObject.transform;
        this.mixingToolBeginPosition = transform.position;
        this.mixingToolBeginRotation = transform.rotation;
        Transform mixingToolTransform = this.sushiOke.RiceMixingAnimator.GetMixingToolParent(this.mixedRiceBlob);
        // worldPositionStays keeps the spoon where it is on screen when reparented, and the
        // following move then tweens it onto the mixing parent's pose.
        transform.SetParent(mixingToolTransform, true);
        yield return Utils.MoveTransform(transform, mixingToolTransform.position, mixingToolTransform.rotation, this.Context_MixingToolInitialMoveTime);
    }

    /// <summary>
    /// Animates mixing tool movement from initial mixing position after animation.
    /// </summary>
    /// <returns>Yield instructions for move transformation.</returns>
    private IEnumerator AnimateMixingToolAfterAnimation()
    {
        Transform transform = this.mixingToolMovable.gameObject.transform;
        // Unparented before the return move, so the spoon does not keep following the animator's
        // transform.
        transform.SetParent(null, true);
        yield return Utils.MoveTransform(transform, this.mixingToolBeginPosition, this.mixingToolBeginRotation, this.Context_MixingToolInitialMoveTime);
    }

    /// <summary>
    /// Configures objects before animation execution.
    /// </summary>
    private void SetupObjectsBeforeAnimation()
    {
        this.SetObjectPhysicsEnabled(this.mixingToolMovable.PhysicsController, false);
        this.SetObjectPhysicsEnabled(this.mixedRiceBlobProductPart.PhysicsController, false);
        // Only the rice blob also loses gravity; the blob is destroyed later, so this is never
        // turned back on.
        this.mixedRiceBlobProductPart.PhysicsController.MoveRigidbody.useGravity = false;
    }

    /// <summary>
    /// Configures objects after animation execution.
    /// </summary>
    private void SetupObjectsAfterAnimation()
    {
        this.SetObjectPhysicsEnabled(this.mixingToolMovable.PhysicsController, true);
    }

    /// <summary>
    /// Enables or disables physics for an object.
    /// </summary>
    /// <param name="physicsController">Movable physics controller.</param>
    /// <param name="value">True to enable physics, false to disable.</param>
    private void SetObjectPhysicsEnabled(MovablePhysics physicsController, bool value)
    {
        // Order differs by direction: collisions go on before the body becomes dynamic, and off
        // after it turns kinematic, so a dynamic body never runs with collisions off.
        if (value)
        {
            physicsController.MoveRigidbody.detectCollisions = true;
            physicsController.MoveRigidbody.IsKinematicExtended(false);
        }
        else
        {
            physicsController.MoveRigidbody.IsKinematicExtended(true);
            physicsController.MoveRigidbody.detectCollisions = false;
        }
    }

    /// <summary>
    /// Updates the rice blob with new quantity and composition after mixing.
    /// </summary>
    private void UpdateRiceBlob()
    {
        // The fluid in the oke is added to the blob's weight. Example: 200 g blob and 30 g fluid
        // give 230 g before portion flooring.
        float oldSrcQuantity = sushiOke.FluidsQuantity;
        float oldDstQuantity = this.mixedRiceBlobProductPart.stats.quantity;
        float newQuantity = oldDstQuantity + oldSrcQuantity;

        Transform blobTransform = this.mixedRiceBlob.transform;
        // The new blob is created at the old blob's pose before the old one is destroyed, so the
        // rice never vanishes for a frame.
        RecreateRiceBlob(this.resultRiceId, newQuantity, blobTransform.position, blobTransform.rotation);
        DestroyInputBlob();
        // The fluid is cleared only after its quantity has gone into the new blob; clearing it
        // first would lose that amount.
        this.sushiOke.ClearContaierFromFluid();
    }

    /// <summary>
    /// Destroys the original input blob after mixing.
    /// </summary>
    private void DestroyInputBlob()
    {
        if (this.mixedRiceBlobProductPart.OwnerSpawnPoint != null)
        {
            // Unregistered first so the spawn point keeps no reference to an object about to be
            // destroyed.
            this.mixedRiceBlobProductPart.OwnerSpawnPoint.UnregisterMovable(this.mixedRiceBlobProductPart, false);
        }

        this.mixedRiceBlobProductPart.PhysicsController.Detach();
        // Physics is switched off again after Detach, so the blob cannot collide or fall in the
        // frame before Destroy takes effect.
        SetupObjectsBeforeAnimation();
        Object.Destroy(this.mixedRiceBlobProductPart.gameObject);
    }

    /// <summary>
    /// Determines the resulting rice ID based on mixed ingredients.
    /// </summary>
    /// <returns>Resulting rice ID from composition analysis.</returns>
    private int DetermineResultingRiceId()
    {
        Dictionary<int, float> ingredientsQuantitiesDictionary = new Dictionary<int, float>();
        // The composition is judged on the oke's contents at execution time, before mixing changes
        // them.
        this.sushiOke.FetchIngredientsQuantity(ingredientsQuantitiesDictionary);
        Sushi.IngredientCompositionDefinition mixRecipe = Sushi.IngredientCompositionHelpers
            .IdentifyComposition(Game.Configurations.Sushi.Rice.RiceMixingCompositions, ingredientsQuantitiesDictionary);
        // When no configured composition matches, the fallback recipe's ID is used, so a result ID
        // always exists.
        return mixRecipe != null ? mixRecipe.ID : Game.Configurations.Sushi.Rice.RiceMixingCompositionFallback.ID;
    }

    /// <summary>
    /// Recreates rice blob with new ingredient and quantity.
    /// </summary>
    /// <param name="newIngredientId">New ingredient ID for rice blob.</param>
    /// <param name="newQuantity">New quantity for rice blob.</param>
    /// <param name="position">Position to place new blob.</param>
    /// <param name="rotation">Rotation to place new blob.</param>
    private void RecreateRiceBlob(int newIngredientId, float newQuantity, Vector3 position, Quaternion rotation)
    {
        Sushi.BlobProductSettings blobProductSettings = Sushi.BlobProductHelpers.GetBlobProductSettings(newIngredientId);
        // Quantity is floored to a whole number of portions, so any remainder below one portion is
        // lost.
        float multipleValue = Sushi.BlobProductHelpers.FloorQuantityToPortionMultiplicity(newQuantity, blobProductSettings);
        Sushi.BlobProductHelpers.TryCreateBlob(newIngredientId, multipleValue, position, rotation);
    }
}
