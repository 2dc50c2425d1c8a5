/*
 * Runs the sushi cutting context: it gathers the knife, knife controller and setup holder from the
 * source and destination data, starts a SushiCutMinigame over the holder's cut points and shows
 * the slicing indicator. Each frame a press of the cut button is forwarded to the minigame once
 * the knife rotation is set. When the minigame finishes, the source product is replaced by pieces
 * chosen by the knife rotation mode and the context is closed; OnComplete unhooks events, aborts a
 * still-running minigame and releases the knife controller.
 */
using System.Collections.Generic;
using System.Linq;
using Configuration;
using DG.Tweening;
using Sushi;
using Sushi.GUI;
using UnityEngine;
using LanleTix;

public class SushiCutStrategy : BaseContextStrategy
{
    public const string CUT_ID = "context_13";

    public float Context_MoveTime { get; set; }

    private GUISushiCutting slicingIndicator;
    private KnifeBetter knife;
    private float cutLength;

    private SushiCutContextKnifeController sushiCutKnifeController;
    private SushiCutContextSetupHolder cutContextSetupHolder;
    private SushiCutMinigame minigame;

    public delegate void ProductCutDelegate(int sourceProductId, int destinationProductId, int destinationProductCount);
    public static event ProductCutDelegate ProductCut;

    public static InputButton CutButton => Game.Input.SpecialAction;

    /// <summary>
    /// Rotation mode None is treated as maki cutting; every other mode takes the nigiri product and
    /// sashimi placements in SpawnProducts.
    /// </summary>
    private bool IsCuttingMaki => sushiCutKnifeController.CurrentRotationMode == SushiKnifeRotationMode.None;

    public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData, ContextStrategies strategy, System.Action callback = null)
    {
        base.ExecuteContext(srcData, destData, strategy, callback);
        // The configured move time is scaled by the global context speed multiplier and becomes
        // the knife's travel time between cut points.
        Context_MoveTime = GetFloatPropertyValue(strategy, "Context_MoveTime") *
                           Singleton<ContextStrategyController>.Me.ContextsSpeedMutlipier;

        // ValidateRefs runs only if all references were found, since it reads the setup holder; on
        // failure no minigame is created and Initialize gets true.
        if (!InitializeRefs() || !ValidateRefs())
        {
            Initialize(true);
            return this;
        }

        minigame = new SushiCutMinigame(knife, destData.GetComponent<SushiCutContextKnifeController>(),
            cutContextSetupHolder.CutPoints, new SushiCutMinigameParameters() {switchPositionDuration = Context_MoveTime});
        minigame.Finished += MinigameOnFinished;

        slicingIndicator.Show(minigame, IsCuttingMaki, CutButton.ActionName);
        sushiCutKnifeController.RotationModeChanged += SushiCutKnifeControllerOnRotationModeChanged;

        Initialize(false);
        return this;
    }

    private bool InitializeRefs()
    {
        if (slicingIndicator == null)
        {
            slicingIndicator = CS.GUI.GUIKitchen.Me.sushi.SlicingIndicator;
        }

        // Any one missing reference fails the whole setup.
        if (!TryFetchRefVerbose(SrcData, out knife) ||
            !TryFetchRefVerbose(DestData, out sushiCutKnifeController) ||
            !TryFetchRefVerbose(DestData, out cutContextSetupHolder))
        {
            return false;
        }

        return true;
    }

    private bool ValidateRefs()
    {
        if (cutContextSetupHolder.CutPoints.Count == 0)
        {
            Debug.LogError("Sushi cut points is empty. Early return");
            return false;
        }

        return true;
    }

    protected override void Update()
    {
        // Input is ignored after the strategy completes and until the knife controller reports its
        // rotation as set.
        if (Strategy.IsComplete || !sushiCutKnifeController.IsRotationSet)
        {
            return;
        }

        if (CutButton.GetButtonDown(true, CUT_ID))
        {
            minigame?.ProcessCutInput();
        }
    }

    protected override void OnComplete()
    {
        base.OnComplete();
        if (minigame != null)
        {
            // Unhooked before Abort so this strategy no longer reacts to the minigame once it is
            // completing.
            minigame.Finished -= MinigameOnFinished;
            if (minigame.IsActive)
            {
                minigame.Abort();
            }
        }

        // SpawnProducts clears ProductToCut, so this only runs when the context ends without a
        // finished cut, passing false to IsKinematicExtended on the product.
        if (cutContextSetupHolder.ProductToCut != null)
        {
            cutContextSetupHolder.ProductToCut.PhysicsController.MoveRigidbody.IsKinematicExtended(false);
        }

        sushiCutKnifeController.RotationModeChanged -= SushiCutKnifeControllerOnRotationModeChanged;
        sushiCutKnifeController.Deinit();

        slicingIndicator.Hide();
    }

    private void MinigameOnFinished(SushiCutMinigameResult result)
    {
        SpawnProducts(result.cutCorrectStatus);
    }

    private void SpawnProducts(IReadOnlyList<bool> cutCorrectStatus)
    {
        var sourceProductPart = cutContextSetupHolder.ProductToCut;
        var sourceProductId = sourceProductPart.ID;
        // Cleared before the configuration lookup, so even when the lookup fails OnComplete will
        // not touch this product again.
        cutContextSetupHolder.ProductToCut = null;

        if (!Game.Configurations.Sushi.SushiCutProducts.TryFind(sourceProductId,
                out SushiCutProductsConfigurationNode.SushiCutProductsData sushiCutProductsData))
        {
            Debug.LogError("No matching products with ID " + sourceProductId);
            return;
        }

        //Despawn mesh original mesh
        sourceProductPart.OwnerSpawnPoint.UnregisterMovable();

        var productToSpawnID = IsCuttingMaki
            ? sushiCutProductsData.StandardProductID
            : sushiCutProductsData.NigiriProductID;

        var cutPlacementSetups =
            sushiCutKnifeController.CurrentRotationMode switch
            {
                SushiKnifeRotationMode.None => cutContextSetupHolder.StandardCutPlacementSetups,
                _ => cutContextSetupHolder.SashimiCutPlacementSetups,
            };

        // Cuts split the product into one more piece than there are cuts, capped by the available
        // placements; three cuts with five placements give four pieces.
        var numberOfParts = Mathf.Min(cutCorrectStatus.Count + 1, cutPlacementSetups.Count);
        for (int i = 0; i < numberOfParts; i++)
        {
            // A piece is valid only if the cuts on both of its sides were correct; the first and
            // last pieces clamp to their single neighbour cut. With statuses true, false, true the
            // four pieces come out valid, invalid, invalid, valid.
            var previousCutCorrectStatusIndex = Mathf.Clamp(i - 1, 0, cutCorrectStatus.Count - 1);
            var currentCutCorrectStatusIndex = Mathf.Clamp(i, 0, cutCorrectStatus.Count - 1);

            var cutWasCorrect = cutCorrectStatus[previousCutCorrectStatusIndex] && cutCorrectStatus[currentCutCorrectStatusIndex];

            SpawnProduct(productToSpawnID, cutPlacementSetups[i].position, cutPlacementSetups[i].rotation, cutWasCorrect, sourceProductPart);
        }

        // The source object is destroyed only after all pieces have been requested.
        Object.Destroy(sourceProductPart.gameObject);

        ProductCut?.Invoke(sourceProductId, productToSpawnID, numberOfParts);

        Singleton<ContextStrategyController>.Me.CloseCurrentContext();
    }

    private void SpawnProduct(int productId, Vector3 position, Quaternion rotation, bool cutWasCorrect, ProductPart originalPart)
    {
        // Hooked onto the static Created event and removed on its first call, so it handles only
        // the next created part; it then watches that part's first StatsSet.
        void HandleProductCreated(ProductPart productPart)
        {
            ProductPart.Created -= HandleProductCreated;

            void HandleCuttingHoleStatsSet(ProductPart affectedProductPart, ProductPartStats newlySetStats)
            {
                productPart.StatsSet -= HandleCuttingHoleStatsSet;
                if (newlySetStats.productID == 6706) // hole
                {
                    affectedProductPart.myRenderer.enabled = false; 
                }
            }

            productPart.StatsSet += HandleCuttingHoleStatsSet;
        }

        ProductPart.Created += HandleProductCreated;

        ProductsTransformation.ProductTransformator.TryCreateObject(ProductsTransformation.ObjectType.Product, productId, position, rotation, clickable =>
        {
            clickable.GetComponent<SushiSlicedProductState>()?.SetIsValid(cutWasCorrect);
            var productPart = (ProductPart)clickable;
            // Each piece takes the thermal data of the original part and has its renderer switched
            // on after creation.
            originalPart.stats.CopyThermalData(productPart.stats);
            productPart.TriggerBlendTextures();
            productPart.myRenderer.enabled = true;
            
        });
    }

    private void SushiCutKnifeControllerOnRotationModeChanged(SushiKnifeRotationMode value)
    {
        slicingIndicator.SetCutType(IsCuttingMaki);
    }

    private void OnDrawGizmos()
    {
        if (cutContextSetupHolder == null || cutContextSetupHolder.CutPoints == null)
        {
            return;
        }

        foreach (var point in cutContextSetupHolder.CutPoints)
        {
            Gizmos.DrawWireSphere(point, 0.01f);
        }
    }
}
