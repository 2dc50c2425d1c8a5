/*
 * Marker placed 0.4 units above a container and moved with it every frame, whether or not
 * followParent is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class EGUIWorkerMarker : EGUIMarker
{
    [SerializeField]
    private Image progressCircle;

    public void ShowOver(Container c)
    {
        ShowOver(c.transform, new Vector3(0f, 0.4f, 0f));
    }

    protected override void Update()
    {
        base.Update();
        if ((bool)parent)
        {
            base.transform.position = parent.position + offset;
        }
    }
}
