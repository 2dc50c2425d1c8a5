/*
 * Melts a product part over simulation ticks and finally removes it. On a tick, TryToMelt gets the
 * quantity lost, produces melted stats and subtracts tastes. It pours the fluid into the part's
 * trigger container, or forwards it through a yolk splitter's attached container, or paints the
 * surface below. It then shrinks the part in proportion to InitialQuantity. Once quantity is zero
 * or less, TryToDestroyIfCompletelyMelted tweens the part flat and releases it from hand or spawn
 * point. Finally it destroys this component's game object.
 */
using UnityEngine;


using DG.Tweening;
using LanleTix;
using Assets.Scripts.UI.Editor;

public class ProductPartMeltingComponent : MonoBehaviour
{
    [SerializeField]
    private ProductPart targetProductPart;
    
    [SerializeField]
    private float destroyScalingSecondsTime = 1.0f;

    [SerializeField]
    private bool scaleGlobalTopDown;

    [SerializeField]
    private float meltOnSurfaceCheckYOffset = 0.1f;

    [SerializeField]
    private float meltOnSurfaceDistanceCheck = 0.2f;
    
    [SerializeField]
    private Vector3 minimumAllowedScale;

    [SerializeField]
    private BrushData meltingBrush;
    
    [SerializeField]
    private LayerMask meltOnSurfaceRaycastLayerMask;

    /// <summary>
    /// Captured in Start; until then it is Vector3.one.
    /// </summary>
    private Vector3 InitialScale { get; set; } = Vector3.one;

    /// <summary>
    /// Captured in Start; UpdateObjectScale divides by it.
    /// </summary>
    private float InitialQuantity { get; set; }
        
    private bool IsDestroying { get; set; }
    
    protected virtual void Start()
    {
        if (this.targetProductPart != null)
        {
            this.InitialQuantity = this.targetProductPart.stats.quantity;
            this.InitialScale = this.targetProductPart.transform.localScale;
        }
    }
    
    protected virtual void Update()
    {
        this.TryToMelt();
        this.TryToDestroyIfCompletelyMelted();
    }

    private void TryToMelt()
    {
        if (Game.KitchenServices.Stands.SimTick && this.targetProductPart.stats.quantity >= 0.0f)
        {
            float simTickTime = Game.KitchenServices.Stands.SimTickTime;
            float quantityDifference = this.targetProductPart.stats.EvaluateMeltQuantity(simTickTime);

            // A non-positive melt amount skips the tick entirely, with no fluid and no shrink.
            if (quantityDifference <= 0.0f)
            {
                return;
            }
            
            // The container is read before Melt changes the stats.
            Container container = this.targetProductPart.PhysicsController.ContainsTriggerContainer;
            ProductPartStats meltedStats = this.targetProductPart.stats.Melt(simTickTime, AdditionalEditorData.GameLogicMode, 
                this.targetProductPart.stats.meltedProductID);
            this.targetProductPart.SubstractTakenTastes(quantityDifference);
            
            if (container != null)
            {
                // A yolk splitter passes the fluid on to its attached container, or paints the
                // surface when none is attached.
                var yolkSplitter = container as Baking.YolkSplitter;

                if (yolkSplitter != null)
                {
                    if (yolkSplitter.AttachedYolkSplitterContainer != null)
                    {
                        yolkSplitter.AttachedYolkSplitterContainer.AddFluidToContainer(meltedStats, 
                            meltedStats.quantity, this.targetProductPart.stats.temperature);
                    }
                    else
                    {
                        this.MeltOnSurface();
                    }
                }
                else
                {
                    container.AddFluidToContainer(meltedStats, meltedStats.quantity, this.targetProductPart.stats.temperature);
                }
            }
            else
            {
                this.MeltOnSurface();
            }

            this.UpdateObjectScale(quantityDifference);
        }
    }

    private void MeltOnSurface()
    {
        // The ray starts meltOnSurfaceCheckYOffset above the part and reaches
        // meltOnSurfaceDistanceCheck downward.
        Vector3 rayPosition = this.targetProductPart.transform.position + Vector3.up * this.meltOnSurfaceCheckYOffset;
        Vector3 rayDirection = Vector3.down;
        RaycastHit[] raycastHits = Physics.RaycastAll(rayPosition, rayDirection, this.meltOnSurfaceDistanceCheck, 
                this.meltOnSurfaceRaycastLayerMask);

        RaycastHit hit = raycastHits.Length == 0 ? new RaycastHit() : raycastHits[0];
        bool hitFound = false;
            
        foreach (RaycastHit raycastHit in raycastHits)
        {
            // Picks the highest hit that has PaintData and isn't this part. For example, with hits
            // at y 0.3 on this part, 0.1 and 0.05, it picks 0.1; the first qualifying hit is taken
            // whatever its height.
            if ((!hitFound || raycastHit.point.y >= hit.point.y)
                && raycastHit.collider.GetComponentInParent<ProductPart>() != this.targetProductPart
                && raycastHit.collider.GetComponent<PaintData>() != null)
            {
                hit = raycastHit;
                hitFound = true;
            }
        }
        
        if (hitFound)
        {
            PaintInfoData paintInfoData = new PaintInfoData(hit, this.meltingBrush, hit.point, Vector3.down, null);
            PaintManager.Me.Paint(paintInfoData);
        }
    }

    private void UpdateObjectScale(float quantityDifference)
    {
        // Shrinks by the melted fraction of the initial scale. With an initial quantity of 100, a
        // difference of 5 and an initial scale of (1,2,1), each tick subtracts (0.05,0.1,0.05) in
        // uniform mode, clamped below by minimumAllowedScale.
        float percentageDifference = quantityDifference / this.InitialQuantity;
        Vector3 finalScaleValue = Vector3.one;
            
        if (this.scaleGlobalTopDown)
        {
            Vector3 targetScaleValue = this.InitialScale * percentageDifference;
            // Top-down mode weights the shrink by world up expressed in local axes; an unrotated
            // part gives (0,1,0), so only y shrinks.
            finalScaleValue = this.targetProductPart.transform.InverseTransformDirection(Vector3.up);
            finalScaleValue.x = Mathf.Abs(finalScaleValue.x);
            finalScaleValue.y = Mathf.Abs(finalScaleValue.y);
            finalScaleValue.z = Mathf.Abs(finalScaleValue.z);
            finalScaleValue = Vector3.Scale(finalScaleValue.normalized, targetScaleValue);
        }
        else
        {
            finalScaleValue = this.InitialScale * percentageDifference;
        }

        Vector3 newScale = this.targetProductPart.transform.localScale - finalScaleValue;
        newScale.x = Mathf.Max(newScale.x, this.minimumAllowedScale.x);
        newScale.y = Mathf.Max(newScale.y, this.minimumAllowedScale.y);
        newScale.z = Mathf.Max(newScale.z, this.minimumAllowedScale.z);
            
        this.targetProductPart.transform.localScale = newScale;
    }

    private void TryToDestroyIfCompletelyMelted()
    {
        // Runs once; IsDestroying is set before the tween starts.
        if (this.targetProductPart.stats.quantity > 0 || this.IsDestroying)
        {
            return;
        }
        
        // Flattens along the smallest axis. A scale of (2,1,3) clears y to give (2,0,3), which
        // normalizes to (0.555,0,0.832) and scales to about (1.11,0,2.50).
        Vector3 targetScale = this.GetSmallestComponentClearedVector(this.targetProductPart.transform.localScale);
        targetScale = Vector3.Scale(targetScale.normalized, this.targetProductPart.transform.localScale);
        
        this.IsDestroying = true;

        this.targetProductPart.transform.DOScale(targetScale, this.destroyScalingSecondsTime)
            .OnComplete(() =>
            {
                // The part is released from the player's hand by throwing it, or else unregistered
                // from its spawn point, before destruction.
                if (Player.Me.ActivePart == this.targetProductPart)
                {
                    ActionsManager.Me.Throw(Player.Me.ActivePart, false);
                }
                else if (this.targetProductPart.OwnerSpawnPoint != null)
                {
                    this.targetProductPart.OwnerSpawnPoint.UnregisterMovable(this.targetProductPart);
                }

                Destroy(this.gameObject);
            });
    }

    private Vector3 GetSmallestComponentClearedVector(Vector3 original)
    {
        Vector3 result = original;

        // On ties, x is cleared before y, and y before z.
        if (result.x <= result.y && result.x <= result.z)
        {
            result = Vector3.Scale(result, Vector3.up + Vector3.forward);
        }
        else if (result.y <= result.x && result.y <= result.z)
        {
            result = Vector3.Scale(result, Vector3.right + Vector3.forward);
        }
        else
        {
            result = Vector3.Scale(result, Vector3.right + Vector3.up);
        }

        return result;
    }
}
