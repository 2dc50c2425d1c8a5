/*
 * Marker subclass adding serialized progress and fault UI references; its Update only defers to
 * the base marker.
 */
using UnityEngine;
using UnityEngine.UI;

public class EGUIBrokenMarker : EGUIMarker
{
    [SerializeField]
    private Image progressCircle;

    [SerializeField]
    private Text faultText;

    [SerializeField]
    protected override void Update()
    {
        base.Update();
    }
}
