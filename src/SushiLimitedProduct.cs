/*
 * Limited product whose stock is kept by the current sushi game's LimitedProductManager. It
 * registers there at Start and loses one unit for each matching purchase. In sandbox mode it
 * reports 999 and takes no stock.
 */
using LanleTix;

public class SushiLimitedProduct : LimitedProduct
{
    public override int Count
    {
        get
        {
            if (Singleton<GameManager>.Me.IsSandboxMode)
                return 999;
            
            Game.CurrentSushiGameService.LimitedProductManager.TryGetProductCount(ID, out int count);

            return count;
        }
    }

    /// <summary>
    /// Taking an item costs nothing.
    /// </summary>
    protected override bool Pay => false;

    protected override void Start()
    {
        // OnBuy is static, so every instance receives every purchase and filters by ID below.
        Product.OnBuy += OnProductPartSpawned;
        Game.CurrentSushiGameService.LimitedProductManager.Register(this);

        UpdateModel();
    }

    protected override void OnProductPartSpawned(Product productPart)
    {
        if ( productPart.ID != ID )
            return;

        if ( !Singleton<GameManager>.Me.IsSandboxMode )
        {
            Game.CurrentSushiGameService.LimitedProductManager.Add(ID, -1);
        }
    }
}
