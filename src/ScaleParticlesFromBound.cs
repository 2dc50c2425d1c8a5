/*
 * On start, finds the nearest ancestor with a Collider and sets this object's local scale to that
 * collider's world-space bounds size.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class ScaleParticlesFromBound : MonoBehaviour
{
    private Collider targetCollider;

    /// <summary>
    /// Recurses up the parent chain and stops at the root, leaving targetCollider null if no
    /// ancestor has a Collider.
    /// </summary>
    private void GetMeshFilterParent(Transform t)
    {
        if (t.parent == null)
            return;

        var parentCollider = t.parent.GetComponent<Collider>();

        if (parentCollider == null) {
            GetMeshFilterParent(t.parent);
        } else {
            targetCollider = parentCollider;
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        GetMeshFilterParent(transform);

        if (targetCollider == null)
            return;
        
        var parentBound = targetCollider.bounds.size;
        transform.localScale = parentBound;        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
