/*
 * Tilts a source Booster over a destination PlantPot and applies the booster to it. ExecuteContext
 * reads the tilt angles, pivot height and timings, then starts particle spawning and the applied
 * sound. Tilt then tweens the source's position and rotation in parallel. When the rotation tween
 * ends, the booster is processed and its particles stop after a short delay. After
 * Context_WaitForEndEffectTime, the context is closed and ApplyBooster runs on the pot.
 * Initialize(false) runs right after the tweens start, not when they finish.
 */
using UnityEngine;
using DG.Tweening;
using Shelter;
using Shelter.Farm;
using LanleTix;

/// <summary>
/// 
/// Tilts container and applies booster effect into plantpot.
/// 
/// </summary>
public class ApplyBoosterToPlantPotViaTiltStrategy : BaseContextStrategy {

    public float Context_AngleY { get; set; }
    public float Context_AngleZ { get; set; }
    public float Context_PivotY { get; set; }
    
    public float Context_AnimationTime { get; set; }
    public float Context_WaitForEndEffectTime { get; set; }

    private Vector3 startPosition;
    private Quaternion startRotation;
    private Quaternion endRotation;

    private bool isDuringTilting = false;

    private Booster srcBooster;
    private PlantPot destPlantPot;



    public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData, ContextStrategies strategy, System.Action callback) {
        base.ExecuteContext(srcData, destData, strategy, callback);

        Context_AngleY = GetFloatPropertyValue(strategy, "Context_AngleY");
        Context_AngleZ = GetFloatPropertyValue(strategy, "Context_AngleZ");
        Context_PivotY = GetFloatPropertyValue(strategy, "Context_PivotY");

        Context_AnimationTime = GetFloatPropertyValue(strategy, "Context_AnimationTime");
        Context_WaitForEndEffectTime = GetFloatPropertyValue(strategy, "Context_WaitForEndEffectTime");

        srcBooster = srcData.gameObject.GetComponent<Booster>();
        destPlantPot = destData.gameObject.GetComponent<PlantPot>();

        startPosition = SrcData.transform.position;
        startRotation = SrcData.transform.localRotation;
        // The start rotation's Euler angles are offset by the configured tilt angles.
        Vector3 startEuler = startRotation.eulerAngles;
        // Only Y and Z are offset and X is kept. For example, start Euler (0, 30, 0) with AngleY
        // 10 and AngleZ 45 gives an end of (0, 40, 45).
        endRotation = Quaternion.Euler(startEuler.x, startEuler.y + Context_AngleY, startEuler.z + Context_AngleZ);

        ProcessParticles(srcBooster, destPlantPot);
        // Both components must be present, because srcBooster and destPlantPot are used directly
        // here and in the tilt callback.
        destPlantPot.PlantPotBoosters.PlayBoosterAppliedSound(srcBooster.TimeToParticleSpawnAfterUse);
        // The position target is the start position raised by PivotY. For example, y 1.0 with
        // PivotY 0.2 moves the container to y 1.2 while it rotates.
        Tilt(startPosition + new Vector3(0, Context_PivotY, 0), endRotation, () =>
        {
            // The context is closed first, and only then is the booster applied to the pot.
            LanleTix.Singleton<ContextStrategyController>.Me.CloseCurrentContext(null);
            destPlantPot.PlantPotBoosters.ApplyBooster(srcBooster.CurrentType);
        });

        Initialize(false);
        return this;
    }

    /// <summary>
    /// Skips spawning when a booster or pot is missing. Otherwise it passes the booster's particle
    /// and its TimeToParticleSpawnAfterUse on to the pot.
    /// </summary>
    private void ProcessParticles(Booster booster, PlantPot plantPot) {
        if (srcBooster == null || plantPot == null)
        {
            return;
        }
        plantPot.PlantPotBoosters.SpawnBoosterParticles(booster.BoosterParticle, booster.TimeToParticleSpawnAfterUse);
    }

    private void Tilt(Vector3 position, Quaternion rotation, TweenCallback callback) {
        isDuringTilting = true;

        // transform.position
        var seq_pos = DOTween.To(() => {
                return SrcData.transform.position;
            }, (Vector3 value) => {
                SrcData.transform.position = value;
            }
            , position
            , Context_AnimationTime);

        // transform.rotation
        var seq_rot = DOTween.To(() => {
            return SrcData.transform.localRotation;
        }, (Quaternion value) => {
            SrcData.transform.localRotation = value;
        }
            , rotation.eulerAngles
            , Context_AnimationTime).SetOptions(true).OnComplete(() => {
                srcBooster.ProcessBoosterApplication();
                // Particles stop after half the spawn delay. For example,
                // TimeToParticleSpawnAfterUse 2 s stops them 1 s after the tilt ends, on a timer
                // independent of the callback's.
                Game.Coroutines.StartWaitForSeconds(() =>
                {
                    srcBooster.StopParticles();
                }, srcBooster.TimeToParticleSpawnAfterUse / 2);

                // The callback runs Context_WaitForEndEffectTime after the rotation ends, so
                // closing the context and applying the booster wait for the effect.
                Game.Coroutines.StartWaitForSeconds(() =>
                {
                    callback?.Invoke();
                }, Context_WaitForEndEffectTime);
            });
    }

}
