/*
 * Drives a flickering light from nearby fires registered with the FireManager. Each frame, it sets
 * intensity from the share of fires in range that are burning and shakes its position. It fades
 * out whenever there is no overall heat or no burning fire in range.
 */
using UnityEngine;
using System.Linq;
using DG.Tweening;

[RequireComponent(typeof(Light))]
public class FireLight : MonoBehaviour
{
    public float RangeToSenseFire;
    public float MaxIntensity;

    private Light _light;

    private Tweener _shakePositionTweener;
    private Tweener _lightIntensityTweener;

    void Awake()
    {
        _light = GetComponent<Light>();
    }

    // Use this for initialization
    void Start()
    {
        LanleTix.TemporalSingleton<FireManager>.Me.Register(this);
        SetLight(false);
    }

    // Update is called once per frame
    public void Update()
    {
        if (LanleTix.TemporalSingleton<FireManager>.Me.OverallBurnHeat == 0)
        {
            SetLight(false);
            return;
        }

        var firesInRange = LanleTix.TemporalSingleton<FireManager>.Me.GetFiresInRange(transform.position, RangeToSenseFire);
        var numberOfFire = firesInRange.Count(x => x.IsBurning);

        if (numberOfFire == 0)
        {
            SetLight(false);
            return;
        }

        SetLight(true);
        // The range list is non-empty here because at least one entry burns. For example, 2
        // burning of 4 with MaxIntensity 3 gives 1.5.
        _light.intensity = (numberOfFire * MaxIntensity) / firesInRange.Count;

        // A new shake starts only after the previous one completes and clears the field.
        if (_shakePositionTweener == null)
        {
            _shakePositionTweener = transform.DOShakePosition(0.1f, 0.25f, 10, 90, false)
                         .OnComplete(() => { _shakePositionTweener = null; });
        }
    }

    /// <summary>
    /// Turning on enables the light at once without touching intensity. Turning off fades intensity
    /// to zero over SprinklersWorkingTime before disabling, and only one fade runs at a time.
    /// </summary>
    public void SetLight(bool value)
    {
        if (value == true)
        {
            _light.enabled = value;
        }
        else
        {
            if (value == false && _lightIntensityTweener == null)
            {
                var f = LanleTix.TemporalSingleton<FireManager>.Me.Data;

                _lightIntensityTweener = _light.DOIntensity(0f, f.SprinklersWorkingTime)
                             .OnComplete(() =>
                             {
                                 _light.enabled = value;
                                 _lightIntensityTweener = null;
                             });
            }
        }
    }

    void OnDestroy()
    {
        if (LanleTix.TemporalSingleton<FireManager>.Me != null)
        {
            LanleTix.TemporalSingleton<FireManager>.Me.Unregister(this);
        }
    }
}
