using System.Linq;

using DG.Tweening;

using UnityEngine;

using LanleTix;

/// <summary>
/// Loose rice product rinsing strategy
/// </summary>
public class SushiRiceRinseStrategy : BaseContextStrategy
{
    /// <summary>
    /// Rice washing grid size
    /// </summary>
    public float Context_GridSize { get; set; }

    /// <summary>
    /// Rice washing source container movement time to the sink
    /// </summary>
    public float Context_SrcMoveSeconds { get; set; }

    /// <summary>
    /// Rice washing complete progress (from 0 to 1)
    /// </summary>
    public float Context_ProcessedCellsCompletePercentage { get; set; }

    /// <summary>
    /// Rice washing complete timer
    /// </summary>
    public float Context_AutoCompleteSeconds { get; set; }

    /// <summary>
    /// Rice washing completed delay before closing context
    /// </summary>
    public float Context_DelayAfterComplete { get; set; }

    private Container srcContainer;
    private MovablePhysics srcMovablePhysics;
    private SinkTap dstSink;

    // Gameplay variables
    private Coroutine completeCoroutine;
    private RiceRinseMinigame minigame;
    private float autoCompleteTimer;
    private bool turnedOnWater;
    private bool isValid;

    /// <summary>
    /// Validates whether strategy can execute between source and destination data.
    /// </summary>
    /// <param name="srcData">Source context object data (Container).</param>
    /// <param name="dstData">Destination context object data (SinkTap).</param>
    /// <returns>True if source and destination are valid for execution.</returns>
    public static bool CanExecute(ContextObjectData srcData, ContextObjectData dstData)
    {
        Container srcContainer = srcData.GetComponent<Container>();
        MovablePhysics srcMovablePhysics = srcContainer != null ? srcContainer.PhysicsController : null;
        SinkTap dstSink = dstData.GetComponentInChildren<SinkTap>();
        return srcContainer != null && srcMovablePhysics != null && dstSink != null;
    }

    /// <summary>
    /// Scans all needed variables
    /// </summary>
    /// <param name="srcData">Container with the items that will be washed</param>
    /// <param name="destData">Sink used for washing</param>
    /// <param name="strategy">Rice washing configuration</param>
    /// <param name="callback">Callback invoked when the context closes</param>
    /// <returns>This strategy instance</returns>
    public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData, ContextStrategies strategy, System.Action callback)
    {
        base.ExecuteContext(srcData, destData, strategy, callback);

        Context_GridSize = GetFloatPropertyValue(strategy, "Context_GridSize");
        Context_SrcMoveSeconds = GetFloatPropertyValue(strategy, "Context_SrcMoveSeconds");
        Context_ProcessedCellsCompletePercentage = GetFloatPropertyValue(strategy, "Context_ProcessedCellsCompletePercentage");
        Context_AutoCompleteSeconds = GetFloatPropertyValue(strategy, "Context_AutoCompleteSeconds");
        Context_DelayAfterComplete = GetFloatPropertyValue(strategy, "Context_DelayAfterComplete");
        isValid = false;

        if (!TryCollectReferences())
        {
            Initialize(true);
            return this;
        }

        PrepareStrategy();
        Initialize(false);
        isValid = true;
        return this;
    }

    /// <summary>
    /// Collects and validates required references for strategy execution.
    /// </summary>
    /// <returns>True if all references are found, false otherwise.</returns>
    private bool TryCollectReferences()
    {
        this.srcContainer = SrcData.GetComponent<Container>();
        this.srcMovablePhysics = this.srcContainer != null ? this.srcContainer.PhysicsController : null;
        this.dstSink = DestData.GetComponentInChildren<SinkTap>();
        return this.srcContainer != null && this.srcMovablePhysics != null && this.dstSink != null;
    }

    /// <summary>
    /// Create rice washing minigame and prepare water sources
    /// </summary>
    private void PrepareStrategy()
    {
        // The grid size is stored as a float but cast to int here, so fractional values are
        // truncated.
        this.minigame = new RiceRinseMinigame(FpsCamera.Me.normalCamera, dstSink.fluid.transform, this.srcContainer, (int)Context_GridSize, Context_ProcessedCellsCompletePercentage);
        // Stores an absolute deadline; the rinse completes when this passes even if the minigame
        // is unfinished.
        this.autoCompleteTimer = Time.time + Context_AutoCompleteSeconds;

        dstSink.SwitchModeToVisualOnly();
        // Water is switched on only if it was off, and the flag makes OnComplete switch off only
        // water this strategy turned on.
        if (dstSink.WaterShouldRun == false)
        {
            dstSink.sw1.ForceSetMode();
            this.turnedOnWater = true;
        }

        Transform t = this.srcContainer.gameObject.transform;
        // Moves the container over the sink water horizontally while keeping its current height;
        // the 0.5 s duration does not use Context_SrcMoveSeconds.
        t.DOMove(dstSink.fluid.transform.position.With(y: t.position.y), 0.5f);
    }

    /// <summary>
    /// Track context minigame, timers and finish strategy if ready
    /// </summary>
    protected override void Update()
    {
        // Failed setup closes the context from the first Update, since ExecuteContext cannot close
        // it while it is still running.
        if (!isValid)
        {
            ContextStrategyController.Me.CloseCurrentContext();
            return;
        }

        if (!CanExecuteContext())
        {
            return;
        }

        // The null check on completeCoroutine makes completion fire once; without it TransformRice
        // and the delayed close would repeat every frame during the delay.
        if (this.completeCoroutine == null && (CanCompleteByTimer() || CanCompleteByMinigame()))
        {
            // The rice is changed straight away, and closing waits Context_DelayAfterComplete
            // seconds.
            TransformRice();

            this.completeCoroutine = Game.Coroutines.StartWaitForSeconds(() =>
            {
                this.completeCoroutine = null;
                Strategy.Complete();
                ContextStrategyController.Me.CloseCurrentContext(Callback);
            }
            , Context_DelayAfterComplete);
            return;
        }
    }

    /// <summary>
    /// Can target items be washed by time
    /// </summary>
    /// <returns>True if yes</returns>
    private bool CanCompleteByTimer()
    {
        return Time.time >= this.autoCompleteTimer;
    }

    /// <summary>
    /// Can target items be washed by minigame
    /// </summary>
    /// <returns>True if yes</returns>
    private bool CanCompleteByMinigame()
    {
        return this.minigame.IsCompleted();
    }

    private void TransformRice()
    {
        int riceId = Game.Configurations.Sushi.Rice.BaseRiceId;
        int washedRiceId = Game.Configurations.Sushi.Rice.RinsedRiceId;
       
        // Only base-rice parts with a loose component are converted; other parts and already
        // rinsed rice are left as they are.
        foreach (ProductPart riceProductPart in this.srcContainer.parts.Where((x) => x.ID == riceId))
        {
            ProductPartLooseComponent looseComponent = riceProductPart.GetComponent<ProductPartLooseComponent>();
            if (looseComponent != null)
            {
                float quantity = riceProductPart.stats.quantity;
                ProductGroup rinsedRiceProductGroup = LanleTix.TemporalSingleton<ProductsManager>.Me.GetProductGroup(washedRiceId);
                // Rinsed rice takes its stats from its product group but keeps the part's original
                // quantity.
                looseComponent.ChangeProductPartStats(rinsedRiceProductGroup.stats.CloneToPartStats(washedRiceId, rinsedRiceProductGroup.type, quantity));
            }
        }
    }

    /// <summary>
    /// Update detector when player moving with containers to the strategy sink
    /// </summary>
    protected override void FixedUpdate()
    {
        if (!CanExecuteContext() || this.srcMovablePhysics == null || !IsInitialized || !this.isValid)
        {
            return;
        }

        ProcessMinigameInput();
    }

    private void ProcessMinigameInput()
    {
        float horizontalAxis = Game.Input.StrategyHorizontal.GetAxis();
        float verticalAxis = Game.Input.StrategyVertical.GetAxis();

        // Stick axes are scaled by 0.005 into small per-physics-step offsets for the minigame.
        this.minigame.Update(new Vector2(horizontalAxis, verticalAxis) * 0.005f);
    }

    protected override void OnComplete()
    {
        base.OnComplete();

        if (dstSink != null)
        {
            if (this.turnedOnWater)
            {
                dstSink.sw1.SwitchOff();
            }

            dstSink.SwitchModeToDefault();
        }
    }

    private void OnDrawGizmos()
    {
        this.minigame?.DrawGizmos();
    }
}
