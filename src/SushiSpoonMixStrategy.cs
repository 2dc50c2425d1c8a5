using System.Collections.Generic;

using System.Linq;

using DG.Tweening;

using Sushi.Minigames;

using UnityEngine;

using LanleTix;

/// <summary>
/// Spoon mixing with a mini-game
/// </summary>
public class SushiSpoonMixStrategy : BaseContextStrategy
{
    /// <summary>
    /// Spoon initial move time
    /// </summary>
    public float Context_SpoonInitialMoveTime { get; set; }

    /// <summary>
    /// Spoon dipping depth
    /// </summary>
    public float Context_SpoonDipDepth { get; set; }

    private Sushi.SushiMixingSpoon sushiMixingSpoon;
    private Container container;
    private Sushi.BasicMixMinigameSetup basicMixMinigameSetup;

    private Sushi.BasicMixMinigame minigame;
    private int minigameCompletedCounter;
    private Sushi.Configuration.SushiMixSequenceConfigData currentMixSequenceConfigData;
    private int currentMixOperationRecordIndex;
    private List<IMovable> movables;
    private bool spoonPrepared;

    private static Configuration.SushiMixingConfiguration MixingConfig => Game.Configurations.Sushi.Mixing;

    /// <summary>
    /// Validates whether strategy can execute with given movable player and container.
    /// </summary>
    /// <param name="playerMovable">The movable spoon.</param>
    /// <param name="container">The container holding only one ingredient.</param>
    /// <returns>True if strategy can execute, false otherwise.</returns>
    public static bool CanExecute(IMovable playerMovable, Container container)
    {
        if (playerMovable.IsNull() || container.IsNull())
        {
            return false;
        }

        if (container.GetComponent<Sushi.BasicMixMinigameSetup>() == null)
        {
            return false;
        }

        if (!(playerMovable is Sushi.SushiMixingSpoon))
        {
            return false;
        }

        // The spoon is accepted only if the contents match some mix sequence, or a fallback
        // applies.
        return GetPossibleMixSequence(container) != null;
    }

    /// <summary>
    /// Retrieves the possible mixing sequence from the container's ingredients without changing its state.
    /// </summary>
    /// <param name="container">The container to check for ingredients for chemical combinations.</param>
    /// <returns>The first found mixing composition keys that can be formed from the container's ingredients, or null.</returns>
    private static Sushi.Configuration.SushiMixSequenceConfigData GetPossibleMixSequence(Container container)
    {
        Dictionary<int, float> ingredientsQuantityDictionary = ContainerHelpers.TransformContentsToIngredientsQuantitiesCollection(container);

        // No valid combinations found.
        if (ingredientsQuantityDictionary.Count == 0)
        {
            return null;
        }

        Sushi.Configuration.SushiMixSequenceConfigData possibleMixSequenceConfigData
            = MixingConfig.MixSequenceCollection.FirstOrDefault(x => x.MixingSequence.First().TargetCompositionDefinition.EvaluateWithIngredients(ingredientsQuantityDictionary, out _));

        if (possibleMixSequenceConfigData == null && TryGetFallbackMixture(container, out Sushi.Configuration.SushiMixSequenceConfigData fallbackMixture))
        {
            return fallbackMixture;
        }

        return possibleMixSequenceConfigData;
    }

    /// <summary>
    /// When no defined compositions are found, provide a fallback mixture of sequential mixing for the different ingredients.
    /// </summary>
    /// <param name="container">Container with the ingredients</param>
    /// <param name="fallbackMixture">The fallback mixing sequence, or null if none applies</param>
    /// <returns>True if a fallback mixing sequence applies</returns>
    private static bool TryGetFallbackMixture(Container container, out Sushi.Configuration.SushiMixSequenceConfigData fallbackMixture)
    {
        fallbackMixture = null;  

        ProductPartStats fluid = container.GetFluid();
        if (fluid == null)
        {
            return false;
        }

        // Fluid is mixture now, count all ingredients and loose components
        if (fluid.productID == Constants.Me.fluidInfos.MixtureID)
        {
            // Counts distinct product IDs among physical parts and among virtual stats separately,
            // so one ID present in both counts twice.
            int distinctIngredientsCount = container.parts.DistinctBy(x => x.stats.productID).Count() + container.virtualProductPartStats.DistinctBy(x => x.productID).Count();
            // A mixture fluid with one ingredient type has nothing to mix, so no fallback is
            // given.
            if (distinctIngredientsCount > 1)
            {
                fallbackMixture = MixingConfig.FallbackMixingSequence;
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Executes the strategy by setting up minigame and spoon control.
    /// </summary>
    /// <param name="srcData">Mixing spoon context object data.</param>
    /// <param name="destData">Container with composition context object data.</param>
    /// <param name="strategy">Context strategy configuration.</param>
    /// <param name="callback">Completion callback function.</param>
    /// <returns>This strategy instance for chaining.</returns>
    public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData, ContextStrategies strategy, System.Action callback = null)
    {
        base.ExecuteContext(srcData, destData, strategy, callback);

        Context_SpoonInitialMoveTime = GetFloatPropertyValue(strategy, "Context_SpoonInitialMoveTime");
        Context_SpoonDipDepth = GetFloatPropertyValue(strategy, "Context_SpoonDipDepth");

        if (!TryCollectReferences())
        {
            Initialize(true);
            return this;
        }

        this.currentMixSequenceConfigData = GetPossibleMixSequence(this.container);
        this.currentMixOperationRecordIndex = 0;
        // Movables are captured at start, so only objects present when mixing began are destroyed
        // in TransformContent.
        this.movables = new List<IMovable>(this.container.MovablesRecursive);

        PrepareStrategy();
        Initialize(false);
        return this;
    }

    /// <summary>
    /// Collects and validates required references for strategy execution.
    /// </summary>
    /// <returns>True if all references are found, false otherwise.</returns>
    private bool TryCollectReferences()
    {
        this.sushiMixingSpoon = SrcData.GetComponent<Sushi.SushiMixingSpoon>();
        this.container = DestData.GetComponent<Container>();
        this.basicMixMinigameSetup = DestData.GetComponent<Sushi.BasicMixMinigameSetup>();
        return this.container != null && this.basicMixMinigameSetup != null;
    }

    private void PrepareStrategy()
    {
        // The circle is repositioned before the minigame is created, because the minigame is given
        // the circle transform.
        RepositionCircleCenterPosition();
        StartMinigame(true);

        // Unlike the rice mix, this reparenting uses the default worldPositionStays, and the local
        // tweens then move the spoon onto the parent's origin.
        this.sushiMixingSpoon.transform.SetParent(this.basicMixMinigameSetup.SpoonParent);
        this.sushiMixingSpoon.transform
            .DOLocalRotate(Vector3.zero, Context_SpoonInitialMoveTime);
        this.sushiMixingSpoon.transform
            .DOLocalMove(Vector3.zero, Context_SpoonInitialMoveTime).OnComplete(() => spoonPrepared = true);
    }

    /// <summary>
    /// Repositions the mixing circle center to ensure proper dipping depth into container.
    /// </summary>
    private void RepositionCircleCenterPosition()
    {
        Vector3 circleCenterPosition = this.basicMixMinigameSetup.CircleCenterTransform.position;

        // The moving parent is set to the circle center first, so the spoon's bounds under
        // SpoonParent are measured at the mixing position.
        this.basicMixMinigameSetup.SpoonMovingParent.position = circleCenterPosition;
        float containerSurfaceY = ContainerHelpers.GetContainerSurfacesWorldPositionY(this.container);
        Bounds spoonBounds = GetSpoonBoundsParentedUnderParent();
        float spoonMinY = spoonBounds.min.y;

        // Lowers the circle so the spoon tip sits Context_SpoonDipDepth below the surface.
        // Example: surface 1.0, tip 1.3, depth 0.05 gives a delta of -0.35.
        float yDeltaToDip = containerSurfaceY - spoonMinY - Context_SpoonDipDepth;
        Vector3 targetCirclePosition = circleCenterPosition + Vector3.up * yDeltaToDip;
        // Only the height is clamped to the setup's limits, so the dip may fall short when the
        // surface is outside that range.
        targetCirclePosition.y = Mathf.Clamp(targetCirclePosition.y, this.basicMixMinigameSetup.CircleMinimumPosition.y, this.basicMixMinigameSetup.CircleMaximumPosition.y);

        this.basicMixMinigameSetup.CircleCenterTransform.position = targetCirclePosition;
    }

    private Bounds GetSpoonBoundsParentedUnderParent()
    {
        return Utils.GetTransformedBounds(this.sushiMixingSpoon.LocalSpaceBounds, this.basicMixMinigameSetup.SpoonParent.localToWorldMatrix);
    }

    private void StartMinigame(bool first)
    {
        // Every round builds a fresh minigame; first is true only for the opening round, which is
        // set up from PrepareStrategy.
        this.minigame = new Sushi.BasicMixMinigame(FpsCamera.Me.normalCamera.transform, this.basicMixMinigameSetup.SpoonMovingParent, this.basicMixMinigameSetup.CircleCenterTransform, this.basicMixMinigameSetup.Radius, Game.Configurations.Sushi.Minigames.MixTempuraMinigameConfig, first);
    }

    protected override void Update()
    {
        base.Update();

        if (!CanExecuteContext() || !IsInitialized || !spoonPrepared || this.minigame == null)
        {
            return;
        }

        ProcessMinigameInput();

        if (this.minigame.IsCompleted())
        {
            HandleMixMinigameCompleted();
        }
    }

    private void ProcessMinigameInput()
    {
        float horizontalAxis = Game.Input.StrategyHorizontal.GetAxis();
        float verticalAxis = Game.Input.StrategyVertical.GetAxis();

        this.minigame.Update(new Vector2(horizontalAxis, verticalAxis) * 0.005f);
    }

    /// <summary>
    /// Handles the completion of the mix minigame.
    /// </summary>
    private void HandleMixMinigameCompleted()
    {
        this.minigameCompletedCounter++;
        // One step needs RequiredMixSuccessCount rounds; the content is transformed only when the
        // step's last round is done.
        if (this.minigameCompletedCounter >= this.currentMixSequenceConfigData.MixingSequence[this.currentMixOperationRecordIndex].RequiredMixSuccessCount)
        {
            TransformContent();
            this.minigameCompletedCounter = 0;
            this.currentMixOperationRecordIndex++;
        }

        // More steps remaining start a new round, and the context closes after the final step.
        if (this.currentMixOperationRecordIndex < this.currentMixSequenceConfigData.MixingSequence.Count)
        {
            StartMinigame(false);
        }
        else
        {
            ContextStrategyController.Me.CloseCurrentContext();
        }
    }

    /// <summary>
    /// Stirring results in a result from two processes:
    /// * The ingredients mix and transform to a chemical composition.
    /// * The composition recipe is determined from a pre-configured mixing sequence, in steps.
    /// </summary>
    private void TransformContent()
    {
        Dictionary<int, float> ingredientsQuantityDict = new Dictionary<int, float>();
        this.container.FetchIngredientsQuantity(ingredientsQuantityDict);
        float fluidQuantity = this.container.FluidsQuantity;
        // Solid parts become liquid one to one: 30 g fluid and 50 g of parts give 80 g of the
        // step's result.
        float ingredientQuantity = this.container.parts.Sum(x => x.Quantity);

        // Define new ingredient ID and create it
        int resultingIdFromCurrentStep = this.currentMixSequenceConfigData.GetDefinitionForStep(this.currentMixOperationRecordIndex).ID;

        // Quantities are read before this clear, which removes them from the container.
        ContainerHelpers.ClearAllContains(this.container, null);
        ContainerHelpers.AddLiquidToContainer(this.container, resultingIdFromCurrentStep, fluidQuantity + ingredientQuantity);

        // Remove all movable instances except provided mixing tool
        foreach (IMovable inputMovable in this.movables)
        {
            if (!inputMovable.IsNull())
            {
                // IsNull guards against movables already destroyed elsewhere during mixing.
                Destroy(inputMovable.gameObject);
            }
        }
        this.movables.Clear();
    }

    protected override void OnComplete()
    {
        base.OnComplete();

        // Detaches the spoon so it does not stay tied to the bowl's minigame transforms after the
        // context ends.
        this.sushiMixingSpoon.transform.SetParent(null);
    }

    private void OnDrawGizmos()
    {
        this.minigame?.DrawGizmos();
    }
}
