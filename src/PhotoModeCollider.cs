/*
 * Supplies the collision normal for one photo-mode bound box. The normal is one of the transform's
 * local axes, chosen in the Inspector, with an optional sign flip.
 */
using UnityEngine;

public class PhotoModeCollider : MonoBehaviour
{
    [SerializeField]
    private PhotoModeCollider.PhotoModeAxis rotationAxis = PhotoModeCollider.PhotoModeAxis.YGreen;

    [SerializeField]
    private bool minus;

    public Vector3 GetCustomNormalAxis()
    {
        switch (this.rotationAxis)
        {
            case PhotoModeCollider.PhotoModeAxis.YGreen:
                if (!this.minus)
                {
                    return base.transform.up;
                }
                return -base.transform.up;
            case PhotoModeCollider.PhotoModeAxis.ZBlue:
                if (!this.minus)
                {
                    return base.transform.forward;
                }
                return -base.transform.forward;
            case PhotoModeCollider.PhotoModeAxis.XRed:
            // XRed and any value outside the enum both return right.
            default:
                if (!this.minus)
                {
                    return base.transform.right;
                }
                return -base.transform.right;
        }
    }

    private enum PhotoModeAxis
    {
        XRed,
        YGreen,
        ZBlue
    }
}
