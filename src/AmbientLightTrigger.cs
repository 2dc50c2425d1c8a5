/*
 * Blends the scene's sky, equator and ground ambient colours toward this trigger's serialized
 * colours when the local player enters its collider. The blend starts from whatever the colours
 * are at that moment and runs over changeSeconds, shaped by a curve. A static event links all
 * instances, so starting one blend stops any other instance's blend that is still running.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Rendering;
using LanleTix;

public class AmbientLightTrigger : MonoBehaviour
{
    [SerializeField]
    [ColorUsage(false, true)]
    private Color skyColor;

    [SerializeField]
    [ColorUsage(false, true)]
    private Color equatorColor;

    [SerializeField]
    [ColorUsage(false, true)]
    private Color groundColor;

    [SerializeField]
    private float changeSeconds;

    [SerializeField]
    private AnimationCurve changeCurveOverNormalizedTime;

    private int PlayerTriggeredCount { get; set; }

    private Color BeginSkyColor { get; set; }

    private Color BeginGroundColor { get; set; }

    private Color BeginEquatorColor { get; set; }

    private Coroutine ExecutionCoroutine { get; set; }

    /// <summary>
    /// Static, so every instance hears activations from all the others; unsubscribing in OnDestroy
    /// keeps destroyed triggers out of the invocation list.
    /// </summary>
    private static event Action<AmbientLightTrigger> TriggerActivated;
    
    protected virtual void Awake()
    {
        TriggerActivated += HandleOnTriggerActivated;
    }

    protected virtual void OnDestroy()
    {
        TriggerActivated -= HandleOnTriggerActivated;
    }

    protected virtual void OnTriggerEnter(Collider collider)
    {
        if (ExecutionCoroutine == null && Player.Me != null && collider.transform.HasParent(Player.Me.transform))
        {
            // StartCoroutine runs the routine up to its first yield, so the begin colours are
            // captured before the event below stops another trigger's blend.
            ExecutionCoroutine = StartCoroutine(ExecutionRoutine());
            TriggerActivated?.Invoke(this);
        }
    }

    private IEnumerator ExecutionRoutine()
    {
        var currentTimer = 0f;
        BeginSkyColor = RenderSettings.ambientSkyColor;
        BeginGroundColor = RenderSettings.ambientGroundColor;
        BeginEquatorColor = RenderSettings.ambientEquatorColor;

        // With changeSeconds at zero or less, the loop is skipped and the colours jump to the
        // targets. Example: changeSeconds 2 with 0.5 s elapsed gives a ratio of 0.25, which the
        // curve then reshapes.
        while (currentTimer < changeSeconds)
        {
            UpdateAmbientLightColor(currentTimer / changeSeconds);
			
            yield return null;
			
            currentTimer += Time.deltaTime;
        }
		
        UpdateAmbientLightColor(1);

        ExecutionCoroutine = null;
    }

    private void UpdateAmbientLightColor(float timeRatio)
    {
        // Color.Lerp clamps its factor to 0..1, so curve values outside that range hold at the
        // start or the target colours.
        var timeRatioOverCurve = changeCurveOverNormalizedTime.Evaluate(timeRatio);
        
        RenderSettings.ambientSkyColor = Color.Lerp(BeginSkyColor, skyColor, timeRatioOverCurve);
        RenderSettings.ambientEquatorColor = Color.Lerp(BeginEquatorColor, equatorColor, timeRatioOverCurve);
        RenderSettings.ambientGroundColor = Color.Lerp(BeginGroundColor, groundColor, timeRatioOverCurve);
    }

    private void HandleOnTriggerActivated(AmbientLightTrigger ambientLightTrigger)
    {
        if (ambientLightTrigger != this && ExecutionCoroutine != null)
        {
            StopCoroutine(ExecutionCoroutine);

            ExecutionCoroutine = null;
        }
    }
}
