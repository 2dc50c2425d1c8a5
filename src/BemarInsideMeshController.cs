/*
 * Scales one mesh between two configured sizes by a fill value.
 */
using Pizza;
using UnityEngine;

public class BemarInsideMeshController : MonoBehaviour, IBemarInside
{
    [SerializeField] 
    private Vector3 minScale;
    [SerializeField] 
    private Vector3 maxScale;
    [SerializeField] 
    private Transform meshToScale;

    public void SetActiveVisual(float value)
    {
        // Lerp clamps value to 0..1, so 0.5 gives the midpoint scale.
        meshToScale.localScale = Vector3.Lerp(minScale, maxScale, value);
    }
}
