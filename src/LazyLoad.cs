/*
 * Keeps GO hidden until TimeDelay seconds after this component is enabled, so each enable restarts
 * the delay.
 */
using UnityEngine;

public class LazyLoad : MonoBehaviour
{
    public float TimeDelay = 0.3f;
    public GameObject GO;

    private void Awake()
    {
        GO.SetActive(false);
    }

    private void LazyEnable()
    {
        GO.SetActive(true);
    }

    private void OnEnable()
    {
        Invoke(nameof(LazyEnable), TimeDelay);
    }

    private void OnDisable()
    {
        // Cancels a reveal still pending so GO cannot appear after this component is gone.
        CancelInvoke(nameof(LazyEnable));
        GO.SetActive(false);
    }
}
