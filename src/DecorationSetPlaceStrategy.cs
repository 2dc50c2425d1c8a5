/*
 * Places a decoration item on a cake on the first FixedUpdate after ExecuteContext. It uses the
 * hologram position and last hit cake from the DecorationSetupStrategy on the same object, falling
 * back to the destination's cake. If that strategy reports placement as impossible, the context
 * simply closes. SetPlace moves and registers the item, parents it under the cake's holder, copies
 * colliders, adds a prediction collider and reintegrates cake physics.
 */
using Baking;
using DarkTonic.MasterAudio;
using UnityEngine;

public class DecorationSetPlaceStrategy : BaseContextStrategy
{
    private DecorationSetupStrategy decorationSetupStartegy;
    private Transform srcTransform;
    private Transform destTransform;
    private ContextStrategies currentStrategy;
    private Cake destCakeComponent;
    private IDecorationItem srcDecorationItem;

    public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData,
        ContextStrategies strategy, System.Action callback)
    {
        base.ExecuteContext(srcData, destData, strategy, callback);

        FetchData(srcData, destData, strategy);

        IsInitialized = true;
        callback?.Invoke();

        // The event is raised only when both the baking service and its events object exist.
        Game.Services.GetService<BakingService>()?.OthersEvents?.NotifyDecorationItemContextEntered();
        return this;
    }

    private void FetchData(ContextObjectData srcData, ContextObjectData destData, ContextStrategies strategy)
    {
        currentStrategy = strategy;
        srcTransform = srcData.transform;
        destTransform = destData.transform;
        destCakeComponent = destData.gameObject.GetComponent<Cake>();
        srcDecorationItem = SrcData.gameObject.GetComponent<IDecorationItem>();
        // The setup strategy must sit on the same GameObject, because FixedUpdate reads it every
        // step.
        decorationSetupStartegy = GetComponent<DecorationSetupStrategy>();
    }

    protected override void FixedUpdate()
    {
        if (!CanExecuteContext())
        {
            return;
        }

        if (!decorationSetupStartegy.IsPossibleToSetDecoration)
        {
            ContextStrategyController.Me.CloseCurrentContext();
            return;
        }

        SetPlace(srcTransform.gameObject,
            decorationSetupStartegy.LastHittedCake == null
                ? destCakeComponent
                : decorationSetupStartegy.LastHittedCake,
            decorationSetupStartegy.CurrentHologramPosition);

        // After placing, the source returns to the Clickable layer and RegisterMovableStrategy is
        // queued for clearing at the next stage.
        SetSourceLayer("Clickable");
        ContextStrategyController.Me.StrategiesToClearOnNextStage.Add(typeof(RegisterMovableStrategy));
        ContextStrategyController.Me.CloseCurrentContext();
    }

    /// <summary>
    /// Static so it works only from the passed item, cake and world position, without instance
    /// state.
    /// </summary>
    public static void SetPlace(GameObject decorationItem, Cake cake, Vector3 position)
    {
        MovableBackup movableBackup = decorationItem.GetComponent<MovableBackup>();
        if (movableBackup != null)
        {
            movableBackup.SetLayer(LayerMask.NameToLayer("Clickable"));
        }

        decorationItem.gameObject.transform.position = position;

        IDecorationItem item = decorationItem.GetComponent<IDecorationItem>();
        if (item != null)
        {
            AddDecorationItemToCake(item, cake);
            // The item records the cake's GlobalId as the movable it is attached to.
            item.AttachedMovableGlobalID = cake.GlobalId;
            decorationItem.transform.SetParent(cake.DecorationComponent.DecorationItemsHolder);
            DecorationItemsHelper.CopyAllDecorationCollidersToIMovable(item, cake,
                cake.DecorationComponent.DecorationItemsHolder);
            // The item's local position under the holder supplies the horizontal position of its
            // prediction collider.
            GetDecorationPredictCollider(item, cake, decorationItem.transform.localPosition);

            MasterAudio.PlaySound3DAtTransformAndForget("PutFigurineIntoCake",
                decorationItem.transform);
        }


        // Cake physics is reintegrated whether or not the object has an IDecorationItem.
        cake.PhysicsComponent.ReintegrateCakePhysics();
    }
    private static void AddDecorationItemToCake(IDecorationItem item, Cake cake)
    {
        cake.DecorationComponent.Decorations.AddItem(item);
    }

    /// <summary>
    /// The height is the bottom cake's mesh height plus, for each added prediction collider, that
    /// cake's mesh height times the collider's local Y scale. Example: a bottom mesh 0.3 high and
    /// one added cake 0.2 high at scale 1.5 give 0.6. The item's MeshCollider is copied at that
    /// height under the bottom cake's prediction controller and registered with the bottom cake's
    /// decorations.
    /// </summary>
    public static void GetDecorationPredictCollider(IDecorationItem decorationItem, Cake cake, Vector3 horizontalPosition)
    {
        var zero = cake.StackingComponent.StackBottomCake.PhysicsController.CurrentMesh.bounds.size.y;
        foreach (var addedPredictCollider in cake.StackingComponent.StackBottomCake.StackingComponent
                     .addedPredictColliders)
        {
            zero += addedPredictCollider.Key.PhysicsController.CurrentMesh.bounds.size.y *
                    addedPredictCollider.Value.gameObject.transform.localScale.y;
        }

        var gameObject = decorationItem.collisionPredictionController.GetComponent<MeshCollider>();
        var predictCollider = CollisionCheckHelpers.CopyPredictColliderToTarget(null,
            cake.StackingComponent.StackBottomCake.PhysicsController.CPController.transform, gameObject,
            new Vector3(horizontalPosition.x, zero, horizontalPosition.z), Vector3.zero);

        cake.StackingComponent.StackBottomCake.DecorationComponent.Decorations.AddDecorationPredictCollisionCollider(
            decorationItem, predictCollider);
    }

    /// <summary>
    /// The layer changes only through a MovableBackup, so nothing happens if the source has none.
    /// </summary>
    private void SetSourceLayer(string LayerName)
    {
        MovableBackup movableBackup = srcTransform.GetComponent<MovableBackup>();

        if (movableBackup != null)
        {
            movableBackup.SetLayer(LayerMask.NameToLayer(LayerName));
        }
    }
}
