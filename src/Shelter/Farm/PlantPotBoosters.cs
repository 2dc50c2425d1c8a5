/*
 * Manages up to two growth boosters per plant pot. Each booster either changes the owning
 * PlantPot's crop multiplier and monster spawn chance, or runs a timed C60 cook. ApplyBooster
 * checks CanApplyBooster, records the type and dispatches to a per-type effect. ResumeBooster
 * reapplies saved boosters and can restart C60 part-way through from a stored fraction. The C60
 * path runs a coroutine of two CookingLoop stages that move the seedling to Grown and then to
 * Monster, publishes progress through CookingProgress and raises StartedCookingViaBooster and
 * StoppedCookingViaBooster around the cook. SetOwner must run before any booster is checked or
 * applied, because every effect reads or writes the owner.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Shelter.Farm
{
    [RequireComponent (typeof(PlantPot))]
    public class PlantPotBoosters : MonoBehaviour, IPlantPotComponent
    {
        [SerializeField] private string applyBoosterSound;
        [SerializeField] private string C60BoosterSound;
        [SerializeField] private float C60BoosterSoundDelay;
        [SerializeField] private Transform BoosterParticleSpawn;

        /// <summary>
        /// Booster types in the order they were applied. ActiveBoosters exposes this list read-only
        /// and ResetBoosters clears it; StopCooking leaves it untouched.
        /// </summary>
        private readonly List<Booster.Types> addedBoosters =
            new List<Booster.Types> ();

        private const int maxBoostersCount = 2;

        public event Action StartedCookingViaBooster;
        public event Action StoppedCookingViaBooster;

        private PlantPot owner;

        /// <summary>
        /// Non-null only while a C60 cook runs. CookingViaBooster and StopCooking both key off it.
        /// </summary>
        private Coroutine activeC60CookingRoutine;

        /// <summary>
        /// Fraction of the current CookingLoop stage that has elapsed, written every frame. It
        /// restarts from the stage's start value when the second stage begins, and it can slightly
        /// exceed 1 on a stage's last frame.
        /// </summary>
        private float cookingProgress;
        private QualityVFXController vFxController;
        private ParticleSystem boosterActiveParticles;

        public PlantPot Owner => owner;

        public float CookingProgress => cookingProgress;

        public bool CookingViaBooster => activeC60CookingRoutine != null;

        public void PlayBoosterAppliedSound (float applyBoosterSoundDelay)
        {
            MasterAudio.PlaySound3DAtVector3AndForget (applyBoosterSound,
                                                       transform.position,
                                                       delaySoundTime:
                                                       applyBoosterSoundDelay);
        }

        public IReadOnlyList<Booster.Types> ActiveBoosters => addedBoosters;

        /// <summary>
        /// The type is recorded before its effect runs, so a second call with the same type is
        /// refused by CanApplyBooster. Order matters between boosters: B17 then Y3 leaves the spawn
        /// chance at 0, while Y3 then B17 leaves it at AddedChanceToSpawnMonsterB17.
        /// </summary>
        public void ApplyBooster (Booster.Types type)
        {
            if (!CanApplyBooster (type))
            {
                return;
            }

            addedBoosters.Add (type);
            switch (type)
            {
                case Booster.Types.X25:
                    ApplyX25 ();
                    break;
                case Booster.Types.C60:
                    ApplyC60 ();
                    break;
                case Booster.Types.Y3:
                    ApplyY3 ();
                    break;
                case Booster.Types.B17:
                    ApplyB17 ();
                    break;
            }
        }

        /// <summary>
        /// Restores a booster from saved data. Non-C60 types go through ApplyBooster and its
        /// checks. C60 with a progress of 0 or more is added directly, skipping CanApplyBooster,
        /// and resumes at that fraction. A negative progress, which is the default, starts a fresh
        /// cook through ApplyBooster. Any other type throws.
        /// </summary>
        public void ResumeBooster (Booster.Types type,
                                   Seedling.SeedlingState desiredState =
                                       Seedling.SeedlingState.Default,
                                   float progress = -1)
        {
            switch (type)
            {
                case Booster.Types.X25:
                case Booster.Types.Y3:
                case Booster.Types.B17:
                    ApplyBooster (type);
                    break;
                case Booster.Types.C60:
                    if (progress >= 0)
                    {
                        addedBoosters.Add (type);
                        ResumeC60 (desiredState, progress);
                    }
                    else
                    {
                        ApplyBooster (type);
                    }
                    break;
                default:
                    throw new ArgumentOutOfRangeException (nameof(type), type,
                                                           null);
            }
        }

        public void SetOwner (PlantPot owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// True only while all of these hold: the pot is Planted, its seedling is still in Default,
        /// fewer than two boosters are recorded, this type is not already present and no C60 has
        /// been applied. For example, X25 plus B17 fills both slots, and C60 applied first blocks
        /// everything else.
        /// </summary>
        public bool CanApplyBooster (Booster.Types boosterType)
        {
            return owner.CurrentState == PlantPot.PlantPotStates.Planted
                   && owner.Seedling.CurrentState == Seedling.SeedlingState.Default
                   && addedBoosters.Count < maxBoostersCount
                   && !addedBoosters.Contains (boosterType)
                   && !addedBoosters.Contains (Booster.Types.C60);
        }

        private void ApplyX25 ()
        {
            // This assigns rather than multiplies, so the configured value replaces the owner's
            // multiplier. SeedlingGrown.ProductsCount later scales its base count by it.
            owner.CropCountMultiplier =
                Game.Configurations.Shelter.Farm.CountMultiplierAfterUseX25;

            owner.CurrentChanceToSpawnMonster +=
                Game.Configurations.Shelter.Farm
                    .AddedChanceToSpawnMonsterX25;
        }

        private void ApplyC60 ()
        {
            activeC60CookingRoutine = StartCoroutine (StartCookingCoroutine ());
        }

        private void ResumeC60 (Seedling.SeedlingState desiredState,
                                float progressPercent)
        {
            activeC60CookingRoutine = StartCoroutine (ResumeCookingCoroutine (
                                                          desiredState,
                                                          progressPercent));
        }

        private void ApplyY3 ()
        {
            // Zeroes whatever spawn chance earlier boosters added.
            owner.CurrentChanceToSpawnMonster = 0;
        }

        private void ApplyB17 ()
        {
            owner.CurrentChanceToSpawnMonster +=
                Game.Configurations.Shelter.Farm
                    .AddedChanceToSpawnMonsterB17;
        }

        private IEnumerator StartCookingCoroutine ()
        {
            if (owner.Seedling == null)
            {
                StopCoroutine (StartCookingCoroutine ());
            }

            MasterAudio.PlaySound3DAtVector3AndForget (C60BoosterSound,
                                                       transform.position,
                                                       delaySoundTime:
                                                       C60BoosterSoundDelay);

            StartedCookingViaBooster?.Invoke ();

            //seedling cooks
            yield return CookingLoop (
                Game.Configurations.Shelter.Farm.CookingTimeC60,
                Seedling.SeedlingState.Grown);

            //cooked seedling ready to pick (after player took out cooked plant)
            yield return CookingLoop (
                Game.Configurations.Shelter.Farm.TimeToTakeOutC60,
                Seedling.SeedlingState.Monster);

            // Reached after the second stage has set the seedling to Monster. It clears the
            // routine handle and raises StoppedCookingViaBooster.
            StopCooking ();
        }

        /// <summary>
        /// progressPercent is the fraction of a stage already elapsed. If desiredState is Default,
        /// the first stage resumes at that fraction and the second starts from zero. Otherwise the
        /// first stage is skipped and the fraction applies to the second. For example, 0.5 with a
        /// CookingTimeC60 of 60 starts the first loop's timer at 30.
        /// </summary>
        private IEnumerator ResumeCookingCoroutine (
            Seedling.SeedlingState desiredState, float progressPercent)
        {
            StartedCookingViaBooster?.Invoke ();

            var loopTimeLeft = progressPercent;
            if (desiredState == Seedling.SeedlingState.Default)
            {
                yield return CookingLoop (
                    Game.Configurations.Shelter.Farm.CookingTimeC60,
                    Seedling.SeedlingState.Grown,
                    loopTimeLeft
                    * Game.Configurations.Shelter.Farm.CookingTimeC60);
                // The saved fraction belonged to the first stage, so the second stage starts from
                // its beginning.
                loopTimeLeft = 0f;
            }

            //cooked seedling ready to pick (after player took out cooked plant)
            yield return CookingLoop (
                Game.Configurations.Shelter.Farm.TimeToTakeOutC60,
                Seedling.SeedlingState.Monster,
                loopTimeLeft
                * Game.Configurations.Shelter.Farm.TimeToTakeOutC60);

            StopCooking ();
        }

        /// <summary>
        /// Advances a timer from progress to loopTime using frame time scaled by simTickTimeMod, so
        /// the kitchen simulation speed changes the cook rate. When the timer reaches loopTime it
        /// sets the seedling to setOnEndLoop. A progress already at or above loopTime sets the
        /// state without looping. If the seedling disappears mid-loop, the whole C60 routine is
        /// stopped and the state change is skipped.
        /// </summary>
        private IEnumerator CookingLoop (float loopTime,
                                         Seedling.SeedlingState setOnEndLoop,
                                         float progress = 0f)
        {
            var timer = progress;
            while (timer < loopTime)
            {
                timer += Time.deltaTime
                         * Game.KitchenServices.Stands.simTickTimeMod;

                cookingProgress = timer / loopTime;
                if (owner.Seedling == null)
                {
                    StopCooking ();
                    yield break;
                }

                yield return null;
            }

            owner.SetSeedlingState (setOnEndLoop);
        }

        /// <summary>
        /// Returns early when no cook is running, so the stop sound, the coroutine stop and
        /// StoppedCookingViaBooster happen once per cook.
        /// </summary>
        public void StopCooking ()
        {
            if (activeC60CookingRoutine == null)
            {
                return;
            }

            MasterAudio.StopAllOfSound (C60BoosterSound);

            StopCoroutine (activeC60CookingRoutine);
            activeC60CookingRoutine = null;

            StoppedCookingViaBooster?.Invoke ();
        }

        public void ResetBoosters ()
        {
            addedBoosters.Clear ();
        }

        /// <summary>
        /// Enables the booster particle after the given delay, using the shared Game.Coroutines
        /// runner rather than this component.
        /// </summary>
        public void SpawnBoosterParticles (
            VFXType boosterBoosterParticle, float boosterTimeToParticleSpawnAfterUse)
        {
            Game.Coroutines.StartWaitForSeconds (
                () => { EnableParticles (boosterBoosterParticle); },
                boosterTimeToParticleSpawnAfterUse);
        }

        private void EnableParticles (VFXType boosterBoosterParticle)
        {
            // The VFX and its particle system are created on the first call only. Later calls
            // replay that same particle system whatever VFXType they pass. It spawns at
            // BoosterParticleSpawn, or at this object when that is unset.
            if (vFxController == null)
            {
                vFxController = LanleTix.Singleton<QualityManager>.Me
                    .GetVFX (boosterBoosterParticle);
                boosterActiveParticles = LanleTix.Singleton<QualityManager>.Me
                    .CreateParticle (vFxController,
                                     BoosterParticleSpawn != null
                                         ? BoosterParticleSpawn
                                         : transform);
            }

            boosterActiveParticles.Play ();
        }
    }
}
