using System.Linq;

using Sushi.Minigames;

using UnityEngine;

using LanleTix;

/// <summary>
/// Strategy for rolling sushi products in flour using an input sequence minigame.
/// Integrates animation, physics control, and quality progression with volume control.
/// </summary>
public class SushiRollInFlourStrategy : BaseInputSequenceMinigameStrategy
{
    /// <summary>
    /// Time in seconds for the initial movement animation.
    /// </summary>
    public float Context_InitialMoveTime { get; set; }

    // Dependencies
    private Container container;
    private Sushi.SushiProductTempura productTempura;
    private Sushi.SushiRollInFlourContextAnimator animator;

    /// <summary>
    /// Determines if a strategy can execute with the given sushi product and container.
    /// </summary>
    /// <param name="productTempura">Sushi product component with movable behavior.</param>
    /// <param name="container">Flour container providing volume for the operation.</param>
    /// <returns>True if strategy can execute, false otherwise.</returns>
    public static bool CanExecute(Sushi.SushiProductTempura productTempura, Container container)
        => ContainsRequiredFlourQuantity(container) && CanRollProductInFlour(productTempura);

    /// <summary>
    /// Determines if a container has required flour quantity.
    /// </summary>
    /// <param name="container">The container for flour.</param>
    /// <returns>Returns true if the container is not null, and all of its parts are flour.</returns>
    private static bool ContainsRequiredFlourQuantity(Container container)
    {
        if (container.IsNull())
        {
            return false;
        }
        bool isLoose = container.virtualProductPartStats.Count == 0;
        // All returns true for an empty parts list, so the quantity check below is what rejects an
        // empty container.
        bool isFlour = container.parts.All(x => x.ID == 6201); // 6201 is loose flour
        float flourCount = container.parts.Sum(x => x.stats.quantity);
        // Loose only: any virtual part stats, such as fluid, make the container ineligible.
        return isLoose && isFlour && flourCount >= 10; // Required 10g of flour.
    }

    /// <summary>
    /// Determines if a product can be rolled in flour.
    /// </summary>
    /// <param name="productTempura">The product to be rolled in flour</param>
    /// <returns>Returns true if the product is not null, doesn't have flour or tempura.</returns>
    private static bool CanRollProductInFlour(Sushi.SushiProductTempura productTempura)
    {
        if (productTempura.IsNull())
        {
            return false;
        }
        // A product already floured or already in tempura cannot be rolled again.
        return !productTempura.HasFlour && !productTempura.HasTempura;
    }

    /// <summary>
    /// Provides minigame configuration.
    /// </summary>
    /// <returns>InputSequenceMinigameConfig</returns>
    protected override Sushi.Minigames.InputSequenceMinigameConfig GetMinigameConfig()
        => Game.Configurations.Sushi.Minigames.RollInFlourMinigameConfig;

    /// <summary>
    /// Executes operations before starting minigame, including validation and reference collection.
    /// </summary>
    protected override bool OnBeginExecuteContext()
    {
        Context_InitialMoveTime = GetFloatPropertyValue(Strategy, "Context_InitialMoveTime");
        this.container = DestData.GetComponent<Container>();
        this.productTempura = SrcData.GetComponent<Sushi.SushiProductTempura>();
        return CanExecute(this.productTempura, this.container);
    }

    /// <summary>
    /// Executes on minigame start.
    /// </summary>
    protected override void OnMinigamePrepared()
    {
        this.animator = DestData.GetComponentInChildren<Sushi.SushiRollInFlourContextAnimator>();
        // The minigame starts from the animator callback, so input counts only after the initial
        // move has finished.
        this.animator.Init(this.minigame, SrcData.GetComponent<IMovable>(), Context_InitialMoveTime, () => {minigame.Start();});
    }

    /// <summary>
    /// Executes on minigame success.
    /// </summary>
    protected override void OnMinigameSuccess()
    {
        SetProductHasFlour();
        SubtractRequiredFlourQuantity();
    }

    /// <summary>
    /// Initializes the products has flour boolean to true.
    /// </summary>
    private void SetProductHasFlour()
    {
        this.productTempura.SetHasFlour();
    }

    /// <summary>
    /// Subtracts the required flour quantity(10g) from the container.
    /// </summary>
    private void SubtractRequiredFlourQuantity()
    {
        float flourQuantity = 10; // Required 10g of flour.
        foreach (ProductPart flourComponent in this.container.parts)
        {
            if (flourComponent.ID == 6201) // 6201 is loose flour.
            {
                // If flour quantity is less than required quantity(10), decrement required quantity to use only what is needed, destroy loose component and continue.
                if (flourComponent.stats.quantity < flourQuantity)
                {
                    flourQuantity -= flourComponent.Quantity;
                    // Destroy is deferred, so changing parts while this loop runs over it does not
                    // break the loop.
                    Destroy(flourComponent.gameObject);
                }
                // Else, use flourQuantity from this flourComponent, and break.
                else
                {
                    // Update stats with the new(decremented) quantity.
                    flourComponent.stats.quantity -= flourQuantity;
                    // The exact check against 0 catches only an exact match; float leftovers just
                    // above zero stay as a part.
                    if (flourComponent.Quantity == 0)
                    {
                        Destroy(flourComponent.gameObject);
                    }
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Executes on strategy complete.
    /// </summary>
    protected override void OnStrategyComplete()
    {
        if (this.animator != null)
        {
            this.animator.Deinit();
        }
    }
}
