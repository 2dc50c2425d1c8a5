/*
 * Keeps a camera looking at Target every frame. Setting Target also makes it the depth-of-field
 * focus.
 */
using UnityEngine;

public class DartsShieldCamera : MonoBehaviour
{

    public GameObject target;
    public GameObject Target
    {
        get { return target; }
        set
        {
            target = value;
            if (target!=null)
            {
                GetComponent<UnityStandardAssets.CinematicEffects.DepthOfField>().focusTransform = target.transform;
            }
        }
    }

    void Update()
    {
        if (Target != null)
        {
            transform.LookAt(Target.transform);
        }
    }

}
