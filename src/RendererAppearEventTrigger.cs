/*
 * Raises inspector-assigned events when this object's renderer becomes visible or invisible to any
 * camera.
 */
using UnityEngine;
using UnityEngine.Events;

public class RendererAppearEventTrigger : MonoBehaviour
{
    public UnityEvent OnVisible;
    public UnityEvent OnInvisible;
    void OnBecameVisible()
    {
        OnVisible.Invoke();
    }

    void OnBecameInvisible()
    {
        OnInvisible.Invoke();
    }
}
