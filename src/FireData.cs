/*
 * Holds the shared tuning values for fires, sprinklers, lights and explosions as a
 * ScriptableObject asset.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "FireData", menuName = "CS/FireData", order = 102)]
public class FireData : ScriptableObject
{
    [Header("Particles")]
    [Tooltip("Particles for non-floor objects")]
    public ParticleSystem MovableFireParticles;

    [Tooltip("Particles for only floor objects")]
    public ParticleSystem FloorFireParticles;

    /// <summary>
    /// Fire.Update takes one growth step per IncreaseHeatTriggersTime seconds of Time.time. Each
    /// step adds IncreaseHeatTriggersSpeed to the sphere radius and clamps it to
    /// MaxHeatTriggerRadius. Heat is then set to IncreaseHeatPower times the radius.
    /// </summary>
    [Header("Fire settings")]
    [Tooltip("Time period between increasing trigger radius")]
    public float IncreaseHeatTriggersTime;

    [Tooltip("Value determing increasing trigger radius")]
    public float IncreaseHeatTriggersSpeed;

    [Tooltip("Max trigger radius")]
    public float MaxHeatTriggerRadius;

    [Tooltip("Multiplier fore heat power")]
    public float IncreaseHeatPower;

    [Header("Sprinklers settings")]
    [Tooltip("Overall heat treshold after which spriklners are activate")]
    [Range(0, 1)]
    public float MaxHeatTresholdForSprinklers;

    /// <summary>
    /// Also sets the fade length for fire emission in Fire.Stop and for light intensity in
    /// FireLight.SetLight.
    /// </summary>
    [Tooltip("Sprinklers working time after activation")]
    public float SprinklersWorkingTime;

    [Header("Lights settings")]
    [Tooltip("Based on max heat treshold for sprinkers")]
    public float TresholdToTurnOffAllLights;

    /// <summary>
    /// Explosive.Explode uses this mask for its OverlapSphere.
    /// </summary>
    [Header("Explosions settings")]
    [Tooltip("Layers to detect objects during explosion")]
    public LayerMask ExlposionLayers;

    [Header("Particles settings")]
    [Tooltip("Rate over time for fire particles. By defalut is 40")]
    public float RateOverTimeRef=40;

    /// <summary>
    /// Emission equals RateOverTimeRef when a fire's collider area equals TriggerAreaRef, and
    /// scales linearly with area.
    /// </summary>
    [Tooltip("Trigger area to calculated target rate over time. By default is 0.1575")]
    public float TriggerAreaRef = 0.1575f;

    [Tooltip("Rate over time for soot particles. By default is 10")]
    public float SootRateOverTimeRef =10;

}
