/*
 * Drives a show or hide indicator that carries a serialized numeric id. Trigger(true) starts
 * Animator playback and activates the object. Trigger(false) stops playback and deactivates it,
 * and Awake calls that, so the indicator starts hidden.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class GUIShelterAnimatedIndicator : MonoBehaviour
{
    [SerializeField]
    private int uniqueID;

    private Animator indicatorAnimator;

    public int UniqueID => uniqueID;

    /// <summary>
    /// Fetches the Animator lazily, so Trigger still works if it is called before Awake has cached
    /// it.
    /// </summary>
    public Animator IndicatorAnimator
    {
        get
        {
            if (indicatorAnimator == null)
            {
                indicatorAnimator = GetComponent<Animator>();
                return indicatorAnimator;
            }
            else
            {
                return indicatorAnimator;
            }
        }
    }

    private void Awake()
    {
        indicatorAnimator = GetComponent<Animator>();

        Trigger(false);
    }

    public void Trigger(bool state = true)
    {
        if (state)
        {
            IndicatorAnimator.StartPlayback();
        }
        else
        {
            IndicatorAnimator.StopPlayback();
        }

        gameObject.SetActive(state);
    }
}
