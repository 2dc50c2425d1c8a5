/*
 * A movable decoration that can sit on a cake. While attached it stores the cake's global ID, with
 * int.MinValue meaning detached, and owns collider copies placed for collision prediction.
 * Clicking it with empty hands detaches it: it destroys those copies, turns physics back on, and
 * removes it from the cake's decorations. Raycasts skip it while it is attached and the player is
 * holding something.
 */
using System.Collections.Generic;
using Baking;
using DarkTonic.MasterAudio;
using UnityEngine;

public class DecorationItem : DummyMovable, IPhysicsObject, IFigurineDecorationItem, IDecorationItem, IDecorationTool, IIgnoreRaycast
{
    [SerializeField]
    private bool usePivotAsAttachPoint;
    [SerializeField]
    private Rigidbody mainRigidbody;
    [SerializeField]
    private float attachPointUpwardOffset;
    /// <summary>
    /// int.MinValue is the detached value; DecorationItemsHelper also treats 0 as no cake.
    /// </summary>
    private int attachedCakeGlobalID = int.MinValue;
    private List<Collider> colliderCopies = new List<Collider>();

    /// <summary>
    /// Recreates the list lazily if it has been left null.
    /// </summary>
    public List<Collider> ColliderCopies
    {
      get
      {
        if (this.colliderCopies == null)
          this.colliderCopies = new List<Collider>();
        return this.colliderCopies;
      }
    }

    public int AttachedMovableGlobalID
    {
      get => this.attachedCakeGlobalID;
      set => this.attachedCakeGlobalID = value;
    }

    public bool IsAttachedToMovable => this.AttachedMovableGlobalID != int.MinValue;

    public DecorationPhase AssignDecorationPhase => DecorationPhase.AdditionalObjects;

    public override bool RaycastDisabled
    {
      get
      {
        // An attached item ignores raycasts only while the player holds a movable, so it does not
        // block what is being carried.
        return this.AttachedMovableGlobalID != int.MinValue && (UnityEngine.Object) Player.Me.ActiveMovable != null;
      }
    }

    public int ID => this.id;

    protected override bool ShowUIHover => true;

    public bool UsePivotAsAttachPoint => this.usePivotAsAttachPoint;

    public float AttachPointUpwardOffset => this.attachPointUpwardOffset;

    public CollisionPredictionController collisionPredictionController
    {
      get => this.GetComponent<MovablePhysics>().CPController;
    }

    public override void OnLeftClick()
    {
      base.OnLeftClick();
      // Detaching only happens with empty hands; otherwise only the base click runs.
      if ((UnityEngine.Object) Player.Me.ActiveMovable != null)
        return;
      // Collider copies go first, then physics is re-enabled, and only then is the item taken off
      // the cake.
      this.ClearCollidersFromCake();
      this.SetUseGravity(true);
      this.SetIsKinematic(false);
      this.RemoveDecorationItemFromCake();
    }

    protected override void sendInfoToHoverWindow()
    {
      if (this.IsAttachedToMovableInHand)
        return;
      CS.GUI.GUIKitchen.Me.hoverWindow.Show(this);
    }

    private void ClearCollidersFromCake()
    {
      if (this.ColliderCopies.Count <= 0)
        return;
      foreach (Collider colliderCopy in this.ColliderCopies)
      {
        Collider collider = colliderCopy;
        // Each copy is detached from its parent before its object is destroyed.
        collider.GetComponent<MovableBackup>()?.Detach();
        UnityEngine.Object.Destroy(collider.gameObject);
      }
      this.ColliderCopies.Clear();
    }

    public void SetUseGravity(bool useGravity) => this.mainRigidbody.useGravity = useGravity;

    public void SetIsKinematic(bool isKinematic) => this.mainRigidbody.isKinematic = isKinematic;

    public void SetDetectCollisions(bool detectCollisions)
    {
      this.mainRigidbody.detectCollisions = detectCollisions;
    }

    private void RemoveDecorationItemFromCake()
    {
      // FindAttachedCake returns null for 0 or int.MinValue. For a detached item the removal steps
      // are then skipped and only the ID is reset.
      Cake cake = DecorationItemsHelper.FindAttachedCake(this.AttachedMovableGlobalID);
      cake?.DecorationComponent.Decorations.RemoveItem(this);
      // The prediction collider is removed through the bottom cake of the stack, not the cake the
      // item sits on.
      cake?.StackingComponent.StackBottomCake.DecorationComponent.Decorations.DetachPridictCollisionCollider(this);
      this.AttachedMovableGlobalID = int.MinValue;
      if ((object) cake == null)
        return;
      // Only a found cake has its physics reintegrated.
      cake.PhysicsComponent.ReintegrateCakePhysics();
    }

    public bool CanMakeExceptionForIgnoreRaycast()
    {
      // Returns exactly the opposite of RaycastDisabled: true when detached, or when attached with
      // empty hands.
      if (this.IsAttachedToMovable && (UnityEngine.Object) Player.Me.ActiveMovable == null)
        return true;
      return !this.IsAttachedToMovable;
    }

    public void PlaySound(string soundName)
    {
      if (string.IsNullOrEmpty(soundName))
        return;
      MasterAudio.PlaySound3DAtTransformAndForget(soundName, this.transform);
    }

    public override MovableSave SaveMovable() => new DecorationItemSave().Set(this);

    public Dictionary<string, float> GetHashtags(bool incluldeBinary)
    {
      DecorationItemData decorationItemData = Game.Configurations.Baking.DecorationItems.FindDecorationItemData(this.ID);
      // Unknown IDs give an empty dictionary rather than null.
      return decorationItemData != null ? decorationItemData.GetHashtags() : new Dictionary<string, float>();
    }
}
