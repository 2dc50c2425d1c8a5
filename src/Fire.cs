/*
 * Models one burning spot that registers with the FireManager singleton and reads its tuning from
 * the manager's FireData. It ignites when a heat trigger able to set fire touches it. At a fixed
 * interval it then grows its child HeatTrigger's sphere and heat while its thermal area checkers
 * report heat, and shuts down when a checker goes inactive. Play creates the particles once and
 * sizes their emission to the collider's area; Stop fades them out and removes the Rigidbody that
 * Play added.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using System.Linq;

[RequireComponent(typeof(BoxCollider))]
public class Fire : MonoBehaviour
{
    [SerializeField] private ParticleSystem _customParticles;

    public ParticleSystem Particle { get; set; }

    public FireType FireType;

    public BurnableObjectType BurnableObjectType;

    public List<ThermalAreaChecker> ThermalAreaCheckers;
    public bool IsBurning { get; set; }

    public int ID;

    public float fireParticleMultiplier = 1.0f;

    private HeatTrigger _fireHeatTrigger;
    private BoxCollider _collider;

    private float _colliderArea;
    private float _lastTime;

    void Awake()
    {
        _collider = GetComponent<BoxCollider>();
        _fireHeatTrigger = GetComponentInChildren<HeatTrigger>();
    }

    // Use this for initialization
    void Start()
    {
        LanleTix.TemporalSingleton<FireManager>.Me.Register(this);
        // Computed once, so later scale changes do not affect emission rates.
        _colliderArea = CalculateColliderArea();
    }


    void OnTriggerEnter(Collider other)
    {
        if (other.isTrigger)
        {
            var heatTrigger = other.gameObject.GetComponent<HeatTrigger>();

            if(heatTrigger != null && heatTrigger.CanSetFire == true && heatTrigger.Heat > 0)
            {
                // A floor fire stays unlit while the FireManager reports the floor as not
                // burnable; other types ignite.
                if (BurnableObjectType == BurnableObjectType.Floor && LanleTix.TemporalSingleton<FireManager>.Me.FloorIsBurnable == false)
                {
                    IsBurning = false;
                }
                else
                {
                    IsBurning = true;
                }
            }

        }
    }

    public void Update()
    {
        var data = LanleTix.TemporalSingleton<FireManager>.Me.Data;

        // Allows one step per IncreaseHeatTriggersTime seconds. _lastTime is updated before the
        // burning check, so the interval keeps running while the fire is out.
        if (Time.time - _lastTime > data.IncreaseHeatTriggersTime)
        {
            _lastTime = Time.time;

            if (!IsBurning || _fireHeatTrigger == null)
                return;

            SphereCollider collider = _fireHeatTrigger.SphereTrigger;
            if (collider == null)
                return;
            

            //if fire is burning and have any checker to make sure for correct play the fire effect
            if(ThermalAreaCheckers != null && ThermalAreaCheckers.Count > 0) 
            {
                var checkers = ThermalAreaCheckers.Where(x => x != null);

                foreach (var areaChecker in checkers)
                {
                    if (areaChecker.Active == true && areaChecker.currentHeatTrigger.Heat > 0)
                    {
                        collider.enabled = true;

                        // With speed 0.1, max 1 and power 5, one step gives radius 0.1 and
                        // constHeat 0.5. Ten steps reach radius 1 and constHeat 5, where the clamp
                        // stops growth.
                        collider.radius += data.IncreaseHeatTriggersSpeed;

                        collider.radius = Mathf.Clamp(collider.radius, 0, data.MaxHeatTriggerRadius);

                        _fireHeatTrigger.constHeat = data.IncreaseHeatPower * Mathf.Clamp(collider.radius, 0, float.MaxValue);

                        Play();
                    }

                    //sprinklers is active
                    if (areaChecker.Active == false && collider != null)
                    {
                        collider.radius = 0;

                        _fireHeatTrigger.ForceDetachAll();

                        collider.enabled = false;
                    }

                    if (areaChecker.Active == false)
                    {

                        IsBurning = false;

                        _fireHeatTrigger.constHeat = 0;

                        Stop();

                    }
                }
            }
        }
    }

    public void Play()
    {
        // Particles are created only when none exist, so repeated calls on later growth steps do
        // nothing.
        if (Particle == null)
        {
            CreateParticles();

            //set shape scale and multplier for emission
            if (_customParticles == null)
            {
                var fData = LanleTix.TemporalSingleton<FireManager>.Me.Data;
                var triggerAreaRef = fData.TriggerAreaRef;
                var rateOverTimeRef = fData.RateOverTimeRef;
                foreach (var particle in Particle.GetComponentsInChildren<ParticleSystem>())
                {
                    var pShape = particle.shape;
                    var pEmission = particle.emission;

                    if (particle.GetComponent<Brush>() != null)
                    {
                        // Particle systems carrying a Brush component are treated as soot and use
                        // the soot reference rate.
                        rateOverTimeRef = fData.SootRateOverTimeRef;
                    }

                    pShape.scale = _collider.transform.localScale;
                    // Emission scales with area relative to the reference. With defaults 40 and
                    // 0.1575, a collider scaled 0.45 by 0.35 with multiplier 1 has area 0.1575 and
                    // gets 40; double that area gets 80.
                    pEmission.rateOverTimeMultiplier = (_colliderArea * rateOverTimeRef) / triggerAreaRef;

                    particle.Play();
                }
            }

            var collider = _fireHeatTrigger.SphereTrigger;
            if (collider != null)
            {
                // Unity sends trigger messages only when one of the two colliders has a Rigidbody,
                // so the heat sphere gets one, frozen so physics never moves it.
                var rBody = collider.gameObject.AddComponent<Rigidbody>();
                rBody.constraints = RigidbodyConstraints.FreezeAll;
            }
        }
    }

    void CreateParticles()
    {

        // A serialized custom particle system takes precedence over the manager's default for this
        // FireType.
        var particleReference = _customParticles == null ? LanleTix.TemporalSingleton<FireManager>.Me.GetParticleByType(FireType) : _customParticles;
        Particle = LanleTix.TemporalSingleton<FireManager>.Me.CreateParticle(particleReference, transform);
    }


    public void Stop()
    {
        if (Particle != null)
        {
            FireData fData = LanleTix.TemporalSingleton<FireManager>.Me.Data;
            foreach (var particle in Particle.GetComponentsInChildren<ParticleSystem>())
            {
                var pEmission = particle.emission;

                // Emission fades to zero over SprinklersWorkingTime, then each particle object is
                // destroyed after a further delay of the same length.
                DOTween.To(() => pEmission.rateOverTimeMultiplier, x => pEmission.rateOverTimeMultiplier = x, 0, fData.SprinklersWorkingTime).OnComplete(() => Destroy(particle.gameObject, fData.SprinklersWorkingTime));
            }
        }

        var collider = _fireHeatTrigger.SphereTrigger;
        if (collider != null)
        {
            var rBody = collider.gameObject.GetComponent<Rigidbody>();
            if (rBody != null)
                Destroy(rBody);
        }
    }

    private float CalculateColliderArea()
    {
        var colliderScaleArea = _collider.transform.localScale;
        return (colliderScaleArea.x * colliderScaleArea.y) * fireParticleMultiplier;
    }

    void OnDestroy()
    {
        // Skips unregistering when no FireManager instance is available.
        if (LanleTix.TemporalSingleton<FireManager>.Me != null)
        {
            LanleTix.TemporalSingleton<FireManager>.Me.Unregister(this);
        }

    }

    /// <summary>
    /// Editor helper that replaces the list with the checker on this object, and leaves the list
    /// untouched if there is none.
    /// </summary>
    [ContextMenu("Get thermal area checker")]
    public void GetThermalAreaChecker()
    {
        var thermalAreaChecker = GetComponent<ThermalAreaChecker>();
        if (thermalAreaChecker != null)
        {
            ThermalAreaCheckers.Clear();
            ThermalAreaCheckers.Add(thermalAreaChecker);
        }
    }
}
