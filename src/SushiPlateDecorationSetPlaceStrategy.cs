/*
 * Places a held decoration item onto a sushi plate. It relies on a
 * SushiPlateDecorationSetupStrategy on the same object for the target plate, the hologram
 * position, and whether placement is allowed. ExecuteContext only caches references, marks itself
 * initialized and fires the callback. The placement or cancel then happens once, in the first
 * FixedUpdate where the context may run, and the context is closed either way.
 */
using UnityEngine;
using LanleTix;

public class SushiPlateDecorationSetPlaceStrategy : BaseContextStrategy
{
    /// <summary>
    /// Sibling component found with GetComponent. It supplies the placement state read every
    /// physics step.
    /// </summary>
    private SushiPlateDecorationSetupStrategy decorationSetupStartegy;
    private Transform srcTransform;
    private Sushi.SushiPlateContainer destPlateComponent;

    public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData, ContextStrategies strategy, System.Action callback)
    {
        base.ExecuteContext(srcData, destData, strategy, callback);

        this.FetchData(srcData, destData, strategy);

        // Set directly rather than through Initialize, so the strategy stays active until
        // FixedUpdate closes it.
        this.IsInitialized = true;

        callback?.Invoke();

        // Null-conditional calls skip the notification when there is no baking service or no
        // events object.
        Game.Services.GetService<Baking.BakingService>()?.OthersEvents?.NotifyDecorationItemContextEntered();

        return this;
    }

    private void FetchData(ContextObjectData srcData, ContextObjectData destData, ContextStrategies strategy)
    {
        srcTransform = srcData.transform;
        destPlateComponent = destData.gameObject.GetComponent<Sushi.SushiPlateContainer>();

        decorationSetupStartegy = base.GetComponent<SushiPlateDecorationSetupStrategy>();
    }

    protected override void FixedUpdate()
    {
        if (!CanExecuteContext())
            return;

        // When the setup strategy reports no valid spot, the item is not placed and the context
        // closes.
        if (!decorationSetupStartegy.IsPossibleToSetDecoration)
        {
            ContextStrategyController.Me.CloseCurrentContext(null);
            return;
        }

        // The last plate hit by the setup strategy wins, and the destination plate is the fallback
        // when none was hit.
        SetPlace(srcTransform.gameObject, decorationSetupStartegy.LastHitPlate == null ? destPlateComponent : decorationSetupStartegy.LastHitPlate, decorationSetupStartegy.CurrentHologramPosition);

        SetSourceLayer("Clickable");

        // Queues RegisterMovableStrategy for clearing at the next stage before closing.
        ContextStrategyController.Me.StrategiesToClearOnNextStage.Add(typeof(RegisterMovableStrategy));

        ContextStrategyController.Me.CloseCurrentContext(null);
    }

    /// <summary>
    /// Sets the item's layer, moves it to the position, and attaches it to the plate with a sound,
    /// but only when it is a ProductPart.
    /// </summary>
    public void SetPlace(GameObject decorationItem, Sushi.SushiPlateContainer plate, Vector3 position)
    {
        MovableBackup movableBackup = decorationItem.GetComponent<MovableBackup>();
        if (movableBackup != null)
        {
            movableBackup.SetLayer(LayerMask.NameToLayer("Clickable"), new int[0], true);
        }

        decorationItem.gameObject.transform.position = position;

        ProductPart productPart = decorationItem.GetComponent<ProductPart>();
        if (productPart != null)
        {
            this.AddDecorationItemToPlate(productPart, plate);
            DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtTransformAndForget("PutFigurineIntoCake", decorationItem.transform);
        }
    }

    private void AddDecorationItemToPlate(ProductPart productPart, Sushi.SushiPlateContainer plate)
    {
        // Attaching through the plate's contains trigger makes the plate hold the item.
        plate.ContainsTrigger.Attach(productPart.PhysicsController, productPart.GetComponent<MovableBackup>(), null);
    }

    /// <summary>
    /// Uses the item's MovableBackup. Without one, the layer is left unchanged.
    /// </summary>
    private void SetSourceLayer(string LayerName)
    {
        MovableBackup movableBackup = srcTransform.GetComponent<MovableBackup>();
        if (movableBackup != null)
        {
            movableBackup.SetLayer(LayerMask.NameToLayer(LayerName), new int[0], true);
        }
    }
}
