/*
 * Abstract component whose subclasses implement TriggerAnimation.
 */
using UnityEngine;

public abstract class ProductActionExecutableAnimator : MonoBehaviour
{
    #region public
    
    public abstract void TriggerAnimation();
    #endregion
}
