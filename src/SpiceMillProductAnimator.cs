/*
 * When triggered, tweens the mill's rotating part by a set angle about a local axis.
 */
using DG.Tweening;
using UnityEngine;

public class SpiceMillProductAnimator : ProductActionExecutableAnimator
{
    [SerializeField]
    private Transform rotableObject;

    [SerializeField]
    private float animationTime;

    [SerializeField]
    private float rotationDegrees;

    [SerializeField]
    private Vector3 localRotationAxis;

    public override void TriggerAnimation()
    {
        // The target is built from the current angles, so each trigger adds rotationDegrees more;
        // axis (0,1,0) and 90 turn it 90 more degrees about Y.
        rotableObject.DOLocalRotate(rotableObject.localEulerAngles + localRotationAxis * rotationDegrees, animationTime);
    }
}
