/*
 * Drives a lure item the player carries outdoors. While the player holds it in the Outdoor scene
 * and it has never been activated, one input arms it and another cancels it. Arming presses the
 * button, plays the turn-on sound and blinks the lights until the player lets go of it outside the
 * shack bounds. Then any lure in the static ActiveLure slot is shut down, this one takes the slot,
 * its work sound and particles start, and MutantLureUsed fires with the configured mutant type. It
 * switches itself off duration seconds after TimeOfUse and raises LureFinished. A saved lure
 * rebuilds TimeOfUse from its remaining time and resumes the same countdown.
 */
using System;
using System.Collections;
using CS.GUI;
using DG.Tweening;
using DarkTonic.MasterAudio;
using Shelter.EnvironmentScene;
using Shelter.Sounds;
using UnityEngine;
using LanleTix;

namespace Shelter.Mutants
{
    public class MutantsLure : DummyMovable
    {
        /// <summary>
        /// Raised with mutantToLure whenever a lure goes active, both on a fresh placement and when
        /// a saved lure resumes.
        /// </summary>
        public static Action<MutantType> MutantLureUsed;
        /// <summary>
        /// Raised after an active lure's duration has run out and it has been switched off.
        /// </summary>
        public static Action LureFinished;

        public MutantType MutantToLure => mutantToLure;
        /// <summary>
        /// Zero until activation. Update only starts the lure while this is still zero, and no
        /// shown path sets it back to zero, so a lure that has been placed or restored cannot be
        /// armed again.
        /// </summary>
        public float TimeOfUse { get; private set; } = default;

        [SerializeField] private MutantType mutantToLure = MutantType.None;
        /// <summary>
        /// Seconds the lure stays active, counted from TimeOfUse by both AwaitDisablingLure and
        /// GetTimeLeft.
        /// </summary>
        [SerializeField] private float duration = default;

        [SerializeField] private float timeBetweenBlinks = 0.33f;
        [SerializeField] private float buttonClickAnimDuration = 0.25f;
        [SerializeField] private Renderer lightsRend;
        [SerializeField] private Renderer buttonRend;
        [SerializeField] private Vector3 buttonRotationAfterUse;

        [Header("Sounds")] 
        [SerializeField] private string turnOnSound = default;
        [SerializeField] private float turnOnSoundDelay = default;
        [SerializeField] private string turnOffSound = default;
        [SerializeField] private float turnOffSoundDelay = default;
        [SerializeField] private string workSound = default;
        [SerializeField] private float workSoundDelay = default;
        /// <summary>
        /// Seconds after the work sound starts before it is cut. Values of zero or below, such as
        /// the default -1, leave it playing until DisableLure stops it.
        /// </summary>
        [SerializeField] private float disableSoundAfterTime = -1;
        
        [Header("Particles")] 
        [SerializeField] private VFXType lureActiveParticlesType = VFXType.Bait;
        [SerializeField] private VFXType lureDisabledParticlesType = VFXType.BrokenBait;
        [SerializeField] private Transform activeParticlesSpawnPoint;
        [SerializeField] private Transform disabledParticlesSpawnPoint;

        private Vector3 buttonBaseRotation = default;
        private Transform buttonTransform = default;
        /// <summary>
        /// Holds the live step of the self-restarting blink loop. A non-null value means the lure
        /// is armed but not yet placed, and Update uses it to choose between the enable and disable
        /// inputs.
        /// </summary>
        private Coroutine blinkingCoroutine;
        private Coroutine enviroChangedCoroutine;
        private QualityVFXController vFxController;
        private ParticleSystem lureActiveParticles = default;
        private ParticleSystem lureDisabledActiveParticles = default;

        /// <summary>
        /// The lure can only be armed in the Outdoor scene, and it stays armed only while the
        /// player remains there.
        /// </summary>
        private bool IsUpstairs => Game.CurrentShelterGameService.EnvironmentSceneService.CurrentEnvironmentSceneData.SceneType == EnvironmentSceneType.Outdoor;

        private static EnvironmentSceneType currentEnvironment;

        /// <summary>
        /// One static slot, so at most one lure is tracked as active. A new placement first shuts
        /// down the previous lure through DisableActiveLure.
        /// </summary>
        public static MutantsLure ActiveLure { get; private set; } = default;
        
        public override void OnMoveEnd(SpawnPoint to, Vector3 offset)
        {
            base.OnMoveEnd(to, offset);
            // A hand slot snaps the lure to the given offset with no local rotation, between the
            // MovableBackup calls. Any other slot only reparents it, which in Unity keeps its
            // world position.
            if (to.InHand)
            {
                MovableBackup.NullMovableParents(this);
                transform.parent = to.transform;
                transform.localPosition = offset;
                transform.localRotation = Quaternion.identity;
                MovableBackup.CollapseMovable(this);
            }
            else
            {
                transform.parent = to.transform;
            }
        }

        public override void Awake()
        {
            // Both lights start dark. The button's starting local rotation is cached so ResetLure
            // can turn it back.
            buttonRend.material.DisableKeyword("_EMISSION");
            lightsRend.material.DisableKeyword("_EMISSION");
            buttonTransform = buttonRend.GetComponent<Transform>();
            buttonBaseRotation = buttonRend.transform.localRotation.eulerAngles;
            base.Awake();
        }
        
        private void EnableLureActiveParticles(bool active)
        {
            // The particle is created on the first call, even a call with false. Later calls only
            // switch emission on the same particle system.
            if (vFxController == null)
            {
                vFxController = Singleton<QualityManager>.Me.GetVFX(lureActiveParticlesType);
                lureActiveParticles = Singleton<QualityManager>.Me.CreateAndPlayParticle(
                    vFxController,
                    activeParticlesSpawnPoint != null ? activeParticlesSpawnPoint : transform);
            }
            
            lureActiveParticles.EnableEmission(active);
        }

        public override void Update()
        {
            base.Update();
            if (GameManager.Paused)
                return;

            IMovable activeMovable = Player.Me.ActiveMovable;
            // Input is read only while the player carries this lure in the Outdoor scene and
            // before it has ever been activated.
            if (activeMovable != null && activeMovable.Equals(this) && IsUpstairs && TimeOfUse == 0)
            {
                if (blinkingCoroutine == null && Game.Input.SpecialAction.GetButtonDown(true, "DLC_Shelter_enable_lure"))
                {
                    StartCoroutine(LureUsed());
                }
                else if (blinkingCoroutine != null && Game.Input.SpecialAction.GetButtonDown(true, "DLC_Shelter_disable_lure"))
                {
                    ResetLure();
                }
            }
        }

        protected override void OnDestroy()
        {
            // Ends the blink, countdown and delayed-sound coroutines, and drops the
            // sound-environment subscription added at placement.
            StopAllCoroutines();
            blinkingCoroutine = null;

            if (TemporalSingleton<ShelterSoundsManager>.Me != null)
            {
                TemporalSingleton<ShelterSoundsManager>.Me.SoundEnviroChanged -= HandleSoundEnviroChanged;
            }

            base.OnDestroy();
        }

        private IEnumerator StopSoundCoroutine()
        {
            // Started only when disableSoundAfterTime is positive.
            yield return new WaitForSeconds(disableSoundAfterTime);
            MasterAudio.StopSoundGroupOfTransform(transform, workSound);
        }

        IEnumerator LureUsed()
        {
            buttonRend.material.EnableKeyword("_EMISSION");
            buttonTransform.DOLocalRotate(buttonRotationAfterUse, buttonClickAnimDuration);
            MasterAudio.StopAllOfSound(turnOffSound);
            MasterAudio.PlaySound3DAtTransformAndForget(turnOnSound, transform, 1, null, turnOnSoundDelay);
        
            // The blink loop and the scene watcher run during the wait below. Leaving the Outdoor
            // scene makes CheckIfChangedEnviro call ResetLure, and its StopAllCoroutines also ends
            // this coroutine.
            blinkingCoroutine = StartCoroutine(HandleLureLights());
            enviroChangedCoroutine = StartCoroutine(CheckIfChangedEnviro());
            // Placement counts only once the player no longer holds this lure and it lies outside
            // the shack bounds. Dropping it inside the shack keeps it armed and blinking.
            yield return new WaitUntil(() => (Player.Me.ActiveMovable == null || !Player.Me.ActiveMovable.Equals(this)) && IsOutsideShack());
            
            DisableActiveLure();
            if (TemporalSingleton<ShelterSoundsManager>.Me != null)
            {
                // While the lure is active, the work sound group is muted whenever the sound
                // manager reports a non-outdoor environment.
                TemporalSingleton<ShelterSoundsManager>.Me.SoundEnviroChanged += HandleSoundEnviroChanged;
            }
            MasterAudio.PlaySound3DAtTransform(workSound, transform, 1, null, workSoundDelay);
            if (disableSoundAfterTime > 0.0f)
            {
                StartCoroutine(StopSoundCoroutine());
            }
            
            EnableLureActiveParticles(true);

            // The watcher and the blink loop are no longer needed once the lure is placed. The
            // lights are then set steadily on below.
            StopCoroutine(enviroChangedCoroutine);
            StopCoroutine(blinkingCoroutine);
            blinkingCoroutine = null;
            ActiveLure = this;
            
            buttonRend.material.DisableKeyword("_EMISSION");
            lightsRend.material.EnableKeyword("_EMISSION");
        
            MutantLureUsed?.Invoke(mutantToLure);
            // Set only now, so the duration counts from placement rather than from the button
            // press.
            TimeOfUse = Time.time;
            StartCoroutine(AwaitDisablingLure());
        }

        void HandleSoundEnviroChanged()
        {
            // Sets the volume of the whole work sound group, not only this lure's instance: 1
            // outdoors, 0 otherwise.
            MasterAudio.SetGroupVolume(workSound, TemporalSingleton<ShelterSoundsManager>.Me.IsOutdoor ? 1 : 0);
        }

        private void DisableActiveLure()
        {
            // Acts on the previous lure. ResetLure stops all of its coroutines, including its
            // countdown, so LureFinished is not raised for it. Its sound subscription and work
            // sound are then removed, and its disabled particles are spawned.
            if (ActiveLure != null)
            {
                ActiveLure.ResetLure();
                ActiveLure.UnSubscribeSoundsManager();
                ActiveLure.DisableLure();
            }
        }

        void UnSubscribeSoundsManager()
        {
            if (TemporalSingleton<ShelterSoundsManager>.Me != null)
            {
                TemporalSingleton<ShelterSoundsManager>.Me.SoundEnviroChanged -= HandleSoundEnviroChanged;
            }
        }

        IEnumerator CheckIfChangedEnviro()
        {
            yield return new WaitUntil(() => !IsUpstairs);
            ResetLure();
        }

        private void ResetLure()
        {
            // Stops every coroutine on this lure: the blink loop, the scene watcher, a pending
            // placement and the countdown. It then returns lights, sounds, particles and button to
            // idle, leaving TimeOfUse unchanged.
            StopAllCoroutines();
            buttonRend.material.DisableKeyword("_EMISSION");
            lightsRend.material.DisableKeyword("_EMISSION");
            MasterAudio.StopAllOfSound(turnOnSound);
            MasterAudio.PlaySound3DAtTransformAndForget(turnOffSound, transform, 1, null, turnOffSoundDelay);
            EnableLureActiveParticles(false);
            buttonTransform.DOLocalRotate(buttonBaseRotation, buttonClickAnimDuration);
            blinkingCoroutine = null;
        }

        IEnumerator HandleLureLights()
        {
            // Each step flips the light emission and, after timeBetweenBlinks, starts and stores a
            // fresh step. blinkingCoroutine therefore always points at the live step, and stopping
            // that step ends the loop.
            if (lightsRend.material.IsKeywordEnabled("_EMISSION"))
            {
                lightsRend.material.DisableKeyword("_EMISSION");
            }
            else
            {
                lightsRend.material.EnableKeyword("_EMISSION");
            }
        
            yield return new WaitForSeconds(timeBetweenBlinks);
            
            blinkingCoroutine = StartCoroutine(HandleLureLights());
        }

        private bool IsOutsideShack()
        {
            var shackBoundsZ = Game.Configurations.Shelter.Outdoors.ShackBounds.boundsZ;
            var shackBoundsX = Game.Configurations.Shelter.Outdoors.ShackBounds.boundsX;
            var position = transform.position;
            // The product is negative only when x lies outside the range. With min 0 and max 10, x
            // = 12 gives 12 * -2 = -24 (outside), x = 5 gives 25 (inside), and a point on an edge
            // gives 0 (inside).
            if ((position.x - shackBoundsX.minBounds) * (shackBoundsX.maxBounds - position.x) < 0f)
            {
                return true;
            }

            if ((position.z - shackBoundsZ.minBounds) * (shackBoundsZ.maxBounds - position.z) < 0f)
            {
                return true;
            }
            
            return false;
        }

        IEnumerator AwaitDisablingLure()
        {
            // Checked every frame. With TimeOfUse 100 and duration 60, it ends on the first frame
            // after 160.
            yield return new WaitUntil(() => TimeOfUse + duration < Time.time);
            DisableLure();
            LureFinished?.Invoke();
        }

        private void DisableLure()
        {
            // Clears the static slot even when this runs on a previous lure from
            // DisableActiveLure; LureUsed then fills the slot with the new lure.
            ActiveLure = null;
            MasterAudio.StopSoundGroupOfTransform(transform, workSound);
            EnableLureActiveParticles(false);
            CreateDisabledParticles();
        }

        private void CreateDisabledParticles()
        {
            var vfxController = Singleton<QualityManager>.Me.GetVFX(lureDisabledParticlesType);
            lureDisabledActiveParticles = Singleton<QualityManager>.Me.CreateAndPlayParticle(
                vfxController,
                disabledParticlesSpawnPoint != null ? disabledParticlesSpawnPoint : transform);
            
            lureDisabledActiveParticles.EnableEmission(true);
        }

        public void ApplySave(float durationLeft, MutantsLure activeLure)
        {
            // A remaining time of zero means the saved lure was not running, so nothing is
            // restored.
            if (durationLeft != 0f)
            {
                // Back-dates TimeOfUse so that GetTimeLeft returns durationLeft. With duration 60
                // and 20 left, TimeOfUse = now - 40, and 60 + (now - 40) - now = 20.
                TimeOfUse = Time.time - (duration - durationLeft);
                StartCoroutine(ResumeSavedLure(activeLure));
            }
        }
        
        IEnumerator ResumeSavedLure(MutantsLure activeLure)
        {
            // This one-second wait uses up part of the remaining time, because TimeOfUse is
            // already set. ActiveLure comes from the argument rather than being set to this.
            yield return new WaitForSeconds(1);
            ActiveLure = activeLure;
            MutantLureUsed?.Invoke(mutantToLure);
            
            buttonRend.material.DisableKeyword("_EMISSION");
            lightsRend.material.EnableKeyword("_EMISSION");
            
            StartCoroutine(AwaitDisablingLure());
        }

        public override ISavePack SaveYourself()
        {
            return new MutantsLureSave().Set(this);
        }

        public float GetTimeLeft()
        {
            // Goes below zero once the lure has expired.
            return duration + TimeOfUse - Time.time;
        }
        
        public override void OnHover(bool over, bool beforeClick, bool LookForRange = true)
        {
            base.OnHover(over, beforeClick);
            if (over)
            {
                // Each hover-in starts a new DisplayOnHover coroutine with argument 0. Hover-out
                // only clears the flag.
                shouldDisplayOnHover = true;
                StartCoroutine(DisplayOnHover(0));
            }
            else
            {
                shouldDisplayOnHover = false;
            }
        }

        protected override void sendInfoToHoverWindow()
        {
            base.sendInfoToHoverWindow();
            GUIKitchen.Me.hoverWindow.Show(this);
        }
    }
}
