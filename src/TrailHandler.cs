/*
 * Gives a movable object a fresh trail each time it is thrown. On Awake, if the object has an
 * IMovable, it subscribes to the pick and throw events and destroys the trail renderer that came
 * with the prefab. Each throw instantiates the configured trail as a child. Picking the object up
 * or destroying it unparents the current trail instead of destroying it, leaving the trail in the
 * scene.
 */
using UnityEngine;

public class TrailHandler : MonoBehaviour
{
    private IMovable movable;
    public TrailRenderer trailRenderer { get; set; }

    private void Awake()
    {
        movable = GetComponent<IMovable>();

        if (movable != null)
        {
            InitEvents();
            
            // remove trail from original prefab
            Destroy(GetComponentInChildren<TrailRenderer>());
        }
    }

    private void InitEvents()
    {
        movable.OnPicked += DetachTrailRenderer;
        movable.OnThrew += CreateTrail;
    }

    private void CreateTrail()
    {
        // A trail still attached from an earlier throw is detached first, so only the newest trail
        // follows the object.
        if (trailRenderer != null)
        {
            DetachTrailRenderer();
        }

        trailRenderer = Instantiate(Game.Configurations.Common.VisualEffects.TrailRenderer,
            movable.gameObject.transform.position, Quaternion.identity, movable.gameObject.transform)
            .GetComponent<TrailRenderer>();
    }

    private void OnDestroy()
    {
        DetachTrailRenderer();
    }

    public void DestroyTrail()
    {
        if (trailRenderer != null)
        {
            // Removes only the TrailRenderer component, whereas DetachTrailRenderer keeps it and
            // just releases it from the object.
            Destroy(trailRenderer);
            trailRenderer = null;
        }
    }    
    
    public void DetachTrailRenderer()
    {
        if (trailRenderer != null)
        {
            trailRenderer.transform.parent = null;
            trailRenderer = null;
        }
    }
}
