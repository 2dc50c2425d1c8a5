/*
 * Dips a product into a tempura container through an input-sequence minigame. The start check
 * needs a tempura liquid id, at least 10 units of fluid and a product without tempura. The
 * animator on the container then moves the product in and starts the minigame. On success the
 * product gets tempura flags derived from the liquid id, and 10 units are removed. An animator
 * that is still set is deinitialized at completion.
 */
using System.Linq;
using Sushi;
using Sushi.Minigames;
using LanleTix;
using static Sushi.SushiConsts;

public class DipStrategy: BaseInputSequenceMinigameStrategy 
{
    public float Context_InitialMoveTime { get; set; }

    private SushiProductTempura productTempura;
    private Container container;
    private SushiDipInTempuraContextAnimator animator;

    /// <summary>
    /// Same three checks as OnBeginExecuteContext, usable without a running strategy.
    /// </summary>
    public static bool CanExecute(SushiProductTempura productTempura, Container container) =>
        ContainsCorrectTempuraId(container) && ContainsRequiredLiquidQuantity(container) && CanDipProductInTempura(productTempura);

    private static bool ContainsCorrectTempuraId(Container container)
    {
        if (container.IsNull())
        {
            return false;
        }

        int containerLiquidId = GetContainerLiquidId(container);
        return TempuraLiquidIds.Contains(containerLiquidId);
    }

    private static int GetContainerLiquidId(Container container)
    {
        return container.GetContainerFluidState();
    }

    private static bool ContainsRequiredLiquidQuantity(Container container)
    {
        if (container.IsNull())
        {
            return false;
        }

        ProductPartStats tempuraStats = container.GetFluid();
        // 10 is the same amount SubtractRequiredTempuraQuantity removes on success.
        return tempuraStats != null && tempuraStats.quantity >= 10f;
    }

    private static bool CanDipProductInTempura(SushiProductTempura productTempura)
    {
        if (productTempura.IsNull())
        {
            return false;
        }

        return !productTempura.HasTempura;
    }

    protected override bool OnBeginExecuteContext()
    {
        Context_InitialMoveTime = GetFloatPropertyValue(Strategy, "Context_InitialMoveTime");

        // The components are stored in fields before the checks so the success handlers can reuse
        // them later.
        container = DestData.gameObject.GetComponent<Container>();
        productTempura = SrcData.gameObject.GetComponent<SushiProductTempura>();

        return ContainsCorrectTempuraId(container)
               && ContainsRequiredLiquidQuantity(container)
               && CanDipProductInTempura(productTempura);
    }

    protected override InputSequenceMinigameConfig GetMinigameConfig()
    {
        return Game.Configurations.Sushi.Minigames.DipInTempuraMinigameConfig;
    }
    protected override void OnMinigamePrepared()
    {
        animator = DestData.GetComponentInChildren<SushiDipInTempuraContextAnimator>();
        // The minigame starts only when the animator calls back, after it has moved the product
        // over Context_InitialMoveTime.
        animator.Init(minigame, 
            SrcData.GetComponent<IMovable>(),
            Context_InitialMoveTime,
            () => minigame.Start());
    }

    protected override void OnMinigameSuccess()
    {
        SetProductHasTempura();
        SubtractRequiredTempuraQuantity();
    }

    private void SetProductHasTempura()
    {
        int containerLiquidId = GetContainerLiquidId(container);
        // Each flag is set by two of the liquid ids. For example, 6111 sets both flags, while 6109
        // sets only coldTempura.
        bool panied = containerLiquidId == 6111 || containerLiquidId == 6112;
        bool coldTempura = containerLiquidId == 6109 || containerLiquidId == 6111;

        productTempura.SetHasTempura(panied, coldTempura);
    }

    private void SubtractRequiredTempuraQuantity()
    {
        container.GetFluid().SubtractQuantity(10f, true);
    }

    protected override void OnStrategyComplete()
    {
        // If the Context is aborted mid-minigame, make sure to deinit properly
        if (animator != null)
        {
            animator.Deinit();
        }
    }
}
