/*
 * Runs the quick sushi cutting action, where the knife cuts one same-ID product after another on a
 * fish cutting board. The static CanExecute check and the execution both read the product's
 * fast-cut data and the board's grid fit test. ExecuteContext builds a stack of matching board
 * products with the chosen one on top, freezes their physics, and starts a minigame on the top
 * entry. Each finished cut replaces that product with its configured target pieces and pops it. A
 * new minigame is then started on the next entry, or the context closes when the stack is empty or
 * the board has no room. Physics is restored on completion.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LanleTix;

public class SushiFastCutStrategy : BaseContextStrategy
{
    /// <summary>
    /// Cut order: the top is cut first and popped once it has been replaced by its pieces. Only
    /// unpopped entries still exist when physics is restored in OnComplete.
    /// </summary>
    private Stack<Sushi.SushiKnifeCuttableProductPart> cutPossibleProducts = new Stack<Sushi.SushiKnifeCuttableProductPart>();
    private Sushi.FishCuttingBoard fishCuttingBoard;
    private Bounds cutTargetProductBounds;
    /// <summary>
    /// Cached from the chosen product's config. It is reused for every later product, which is
    /// valid because every entry shares that product's ID.
    /// </summary>
    private Configuration.SushiCutProductsConfigurationNode.SushiFastCutProductData fastCutProductData;
    private KnifeBetter knife;
    private Sushi.SushiFastCutMinigame fastCutMinigame;

    public float Context_MoveTime { get; set; }

    public float Context_KnifeOffsetAboveBoard { get; set; }

    private const string BACK_LOC_ID = "tut_back";
    private const string CUT_LOC_ID = "context_13"; // cut action

    /// <summary>
    /// Static so it can be asked before the strategy runs. It passes only for a KnifeBetter tagged
    /// as a sushi knife, a product with fast-cut data, and a product owned by a fish cutting board.
    /// The board's grid must also fit targetProductCount copies of the target bounds.
    /// </summary>
    public static bool CanExecute(IMovable playerMovable, Sushi.SushiKnifeCuttableProductPart product)
    {
        if (!(playerMovable is KnifeBetter) || product == null)
            return false;

        if (!playerMovable.gameObject.TryGetComponent(out ContextObjectData playerMovableContextObjectData) || playerMovableContextObjectData.Type != ContextObjectsTypes.SushiKnife)
            return false;

        if (!Game.Configurations.Sushi.SushiCutProducts.TryFindFastCutData(product.ID, out Configuration.SushiCutProductsConfigurationNode.SushiFastCutProductData fastCutProductData))
            return false;

        if (product.Owner is Sushi.FishCuttingBoard fishCuttingBoard)
        {
            Bounds cutTargetProductBounds = GetProductBounds(fastCutProductData.targetProductId);

            // The product itself is passed, likely so its own cell does not count as taken when
            // the pieces are fitted.
            if (fishCuttingBoard.GridPositionsSpawnPoint.CanFitBounds(cutTargetProductBounds, fastCutProductData.targetProductCount, Vector3.zero, product))
            {
                return true;
            }
        }

        return false;
    }

    public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData, ContextStrategies strategy, System.Action callback = null)
    {
        base.ExecuteContext(srcData, destData, strategy, callback);

        this.FetchStrategyProperties();

        if (!this.InitializeRefs() || !this.ValidateRefs())
        {
            // On failure the strategy is initialized as finished, so no minigame starts and the
            // physics state is untouched.
            Initialize(true);
            return this;
        }

        // Every queued product is frozen up front, not just the current one, so later entries stay
        // in place until their turn.
        this.SetCutPossibleProductsPhysicsDisabled(physicsDisabled: true);

        this.StartCutFirstProduct();

        Initialize(false);

        return this;
    }

    private void FetchStrategyProperties()
    {
        // Scaled by the global context speed multiplier. For example, a configured 0.5 with a
        // multiplier of 2 gives 1.0.
        Context_MoveTime = GetFloatPropertyValue(Strategy, nameof(Context_MoveTime)) * ContextStrategyController.Me.ContextsSpeedMutlipier;
        Context_KnifeOffsetAboveBoard = GetFloatPropertyValue(Strategy, nameof(Context_KnifeOffsetAboveBoard));
    }

    private bool InitializeRefs()
    {
        // Knife from the source object, board and setup holder from the destination. Any missing
        // reference aborts execution.
        if (!this.TryFetchRefVerbose<KnifeBetter>(this.SrcData, out this.knife) || !this.TryFetchRefVerbose(this.DestData, out this.fishCuttingBoard) || !this.TryFetchRefVerbose(this.DestData, out SushiCutContextSetupHolder setupHolder))
            return false;

        Sushi.SushiKnifeCuttableProductPart product = setupHolder.ProductToCut as Sushi.SushiKnifeCuttableProductPart;

        // get target data from product part ID
        if (!Game.Configurations.Sushi.SushiCutProducts.TryFindFastCutData(product.ID, out fastCutProductData))
            return false;

        cutTargetProductBounds = GetProductBounds(fastCutProductData.targetProductId);

        this.CollectCutPossibleProducts(fishCuttingBoard, product);

        return true;
    }

    private void CollectCutPossibleProducts(Container container, Sushi.SushiKnifeCuttableProductPart sourceProduct)
    {
        // Farthest products are pushed first, so nearer ones sit higher in the stack. With others
        // at distances 3 and 1, the pop order is source, then the one at 1, then the one at 3.
        foreach (ProductPart product in container.Parts.OrderByDescending(x => Vector3.Distance(sourceProduct.transform.position, x.transform.position)))
        {
            if (product != sourceProduct && product.ID == sourceProduct.ID)
            {
                this.cutPossibleProducts.Push((Sushi.SushiKnifeCuttableProductPart)product);
            }
        }

        // add source minigame product to the end of the stack
        this.cutPossibleProducts.Push(sourceProduct);
    }

    private bool ValidateRefs()
    {
        if (this.cutPossibleProducts.Count < 1)
        {
            Debug.LogError($"No valid products found for cutting.");
            return false;
        }

        // LINQ Last enumerates a Stack from top to bottom, so this checks the bottom entry. That
        // is the farthest matching product, or the source when it is alone.
        if (!Game.Configurations.Sushi.SushiCutProducts.TryFindFastCutData(this.cutPossibleProducts.Last().ID, out var _))
        {
            Debug.LogError($"Product part is not setup for fast cutting. Early return");
            return false;
        }

        return true;
    }

    private void SetCutPossibleProductsPhysicsDisabled(bool physicsDisabled)
    {
        foreach (var product in cutPossibleProducts)
        {
            // Kinematic with collisions off, so the frozen products neither fall nor push the
            // knife or each other while queued.
            product.PhysicsController.MoveRigidbody.IsKinematicExtended(physicsDisabled);
            product.PhysicsController.MoveRigidbody.detectCollisions = !physicsDisabled;
        }
    }

    private void StartCutFirstProduct()
    {
        this.StartNewMinigame(() =>
        {
            // The Begin callback fires one cut input itself, so the first product gets its first
            // cut without a click. Later products wait for clicks in Update.
            this.fastCutMinigame.ProcessCutInput(this.TryReplaceProduct, this.UpdateStateAfterCutFinished);
        });
    }

    protected override void OnComplete()
    {
        base.OnComplete();
        this.SetCutPossibleProductsPhysicsDisabled(physicsDisabled: false);
        CS.GUI.GUIKitchen.Me.sushi.SlicingIndicator.Hide();
    }

    protected override void Update()
    {
        if (Strategy.IsComplete)
            return;

        // Clicks are ignored while a cut is animating or after the minigame is finished. Finished
        // is handled by UpdateStateAfterCutFinished instead.
        if (!fastCutMinigame.IsBusy && !fastCutMinigame.Finished && Game.Input.LeftClick.GetButtonDown(true, CUT_LOC_ID))
        {
            this.fastCutMinigame.ProcessCutInput(this.TryReplaceProduct, this.UpdateStateAfterCutFinished);
        }

        // Back is blocked only while busy, so it works between cuts and closes the whole context,
        // leaving uncut products in place.
        if (!fastCutMinigame.IsBusy && Game.Input.RightClick.GetButtonDown(true, BACK_LOC_ID))
        {
            ContextStrategyController.Me.CloseCurrentContext(null);
        }
    }

    private bool HasAnyProductToCut()
    {
        return this.cutPossibleProducts.Count > 0;
    }

    private bool CanCutNextProduct()
    {
        // Checked before each new minigame. Peek is reached only after HasAnyProductToCut passed,
        // thanks to short-circuit order at the call site.
        return this.fishCuttingBoard.GridPositionsSpawnPoint.CanFitBounds(this.cutTargetProductBounds, this.fastCutProductData.targetProductCount, Vector3.zero, this.cutPossibleProducts.Peek());
    }

    private void ReplaceCurrentProduct()
    {
        Sushi.SushiKnifeCuttableProductPart product = this.fastCutMinigame.Product;

        Vector3 startPosition = product.transform.position;
        List<(Vector3, Quaternion)> setup = new List<(Vector3, Quaternion)>();

        // The layout is computed from the cut product's current position, with that product passed
        // in as for CanFitBounds. One target product spawns per returned pose.
        this.fishCuttingBoard.GridPositionsSpawnPoint.GetBoundsFitSetup(this.cutTargetProductBounds, this.fastCutProductData.targetProductCount, startPosition, product, setup);
        foreach (var (position, rotation) in setup)
        {
            SpawnSingleProduct(position, rotation, product);
        }

        // Unregistered before destroying, so the spawn point does not keep a reference to a
        // destroyed object.
        product.OwnerSpawnPoint.UnregisterMovable();
        GameObject.Destroy(product.gameObject);
    }

    private void SpawnSingleProduct(Vector3 position, Quaternion rotation, ProductPart sourcePart)
    {
        ProductPartStats sourcePartStats = sourcePart.stats;

        Sushi.SushiProductTempuraData sourceTempuraData = null;
        if (sourcePart.TryGetComponent(out Sushi.SushiProductTempura sourceTempura))
        {
            // Cloned once before the asynchronous create. Every spawned piece then gets the source
            // coating, and the source object may be destroyed before the callback runs.
            sourceTempuraData = sourceTempura.CloneTempuraData();
        }

        ProductsTransformation.ProductTransformator.TryCreateObject(ProductsTransformation.ObjectType.Product, this.fastCutProductData.targetProductId, position, rotation, (Clickable clickable) => {
            ProductPart productPart = (ProductPart)clickable;

            // Pieces inherit the source part's thermal state.
            sourcePartStats.CopyThermalData(productPart.stats);

            if (sourceTempuraData != null && productPart.TryGetComponent(out Sushi.SushiProductTempura currentTempura))
            {
                currentTempura.SetData(sourceTempuraData);
            }
        });
    }

    private void TryReplaceProduct()
    {
        // Called after each cut. Replacement and pop happen only once all of the product's cuts
        // are done, keeping the stack top equal to the minigame's product.
        if (this.fastCutMinigame.ExecutedAllCuts)
        {
            ReplaceCurrentProduct();
            this.cutPossibleProducts.Pop();
        }
    }

    private void UpdateStateAfterCutFinished()
    {
        if (!this.fastCutMinigame.Finished)
            return;

        // The context closes when nothing is left or the board lacks room for the next product's
        // pieces.
        if (!HasAnyProductToCut() || !CanCutNextProduct())
        {
            ContextStrategyController.Me.CloseCurrentContext(null);
            return;
        }

        // A null first-cut callback means this product's first cut waits for a click.
        this.StartNewMinigame(null);
    }

    private static Bounds GetProductBounds(int productId)
    {
        // Loads the target prefab by ID from the parts bundle and refreshes its bounds. This gives
        // a local-space size used for grid fitting.
        ProductPart productPrefab = Game.AssetBundles.LoadAsset<GameObject>(AssetBundleType.PARTS, productId.ToString()).GetComponent<ProductPart>();
        productPrefab.UpdateBounds();
        return productPrefab.LocalSpaceBounds;
    }

    private void StartNewMinigame(System.Action firstCutFinishedCallback)
    {
        this.fastCutMinigame = new Sushi.SushiFastCutMinigame(knife, this.cutPossibleProducts.Peek(), Context_MoveTime, Context_KnifeOffsetAboveBoard);
        CS.GUI.GUIKitchen.Me.sushi.SlicingIndicator.Show(this.fastCutMinigame);
        this.fastCutMinigame.Begin(firstCutFinishedCallback);
    }
}
