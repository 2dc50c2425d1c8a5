/*
 * Drives the first-person rifle's visuals: Animator parameters, the model's pose relative to the
 * camera, the barrel offset, the buckshot prop and a small swaying indicator. Start creates two
 * empty track-point transforms and reads the reload clip lengths. RifleEquipped then parents those
 * points to the camera and detaches the model. ProcessRiflePosition, a per-frame step since it
 * scales by Time.deltaTime, blends a zoom helper by the rifle's state and copies the main track
 * point's world pose onto the model. HandleAnimations feeds movement into the Animator, schedules
 * an idle check animation and sphere-casts ahead to hide the rifle near obstacles. Reload, ZoomIn
 * and ZoomOut are coroutines that wait about as long as their animation; Shot and the idle sway
 * share the indicator coroutines, which StopAllCoroutines ends.
 */
using System.Collections;
using System.Linq;
using DarkTonic.MasterAudio;
using UnityEngine;
using LanleTix;

namespace Shelter
{
    public class RifleAnimations : MonoBehaviour
    {
        /// <summary>
        /// Clip names looked up in the Animator controller in Start to learn how long each reload
        /// waits; a name with no matching clip gives a length of 0.
        /// </summary>
        private const string RELOAD_BASIC_ANIM_NAME = "Reload";

        private const string RELOAD_UPGRADED_ANIM_NAME = "weapon_anim_reload01";

        /// <summary>
        /// Seconds that both ZoomIn and ZoomOut wait after changing the Animator.
        /// </summary>
        private const float ZOOMING_OUT_ANIM_LENGTH = 0.33f;

        private static readonly int RELOADING_TRIGGER_HASH = Animator.StringToHash("Reload");
        private static readonly int ZOOMING_IN_BOOL_HASH = Animator.StringToHash("ZoomingIn");
        private static readonly int ZOOMING_OUT_TRIGGER_HASH = Animator.StringToHash("ZoomingOut");
        private static readonly int RESET_TRIGGER_HASH = Animator.StringToHash("Reset");
        private static readonly int SHOT_TRIGGER_HASH = Animator.StringToHash("Shot");
        private static readonly int EQUIP_TRIGGER_HASH = Animator.StringToHash("Equip");
        private static readonly int CHECK_RIFLE_HASH = Animator.StringToHash("CheckRifle");
        private static readonly int IS_MANAGIZE_UPGRADED_BOOL_HASH = Animator.StringToHash("IsMagazineUpgraded");
        private static readonly int IS_MOVING_BOOL_HASH = Animator.StringToHash("IsMoving");
        private static readonly int IS_RIFLE_HIDDEN_BOOL_HASH = Animator.StringToHash("IsRifleHidden");
        private static readonly int RUNNING_ANIMATION_SPEED_HASH = Animator.StringToHash("RunningSpeedMultiplier");
        /// <summary>
        /// Same string as ZOOMING_IN_BOOL_HASH, but ZoomIn passes this one to Animator.Play as a
        /// state hash, while the other sets a bool parameter.
        /// </summary>
        private static readonly int ZOOMING_IN_ANIMATION_HASH = Animator.StringToHash("ZoomingIn");

        /// <summary>
        /// Seconds the rifle must stay free and still before HandleAnimations fires the CheckRifle
        /// trigger.
        /// </summary>
        private static readonly float DELAY_FOR_CHECKING_RIFLE_ANIMATION = 10.0f;

        /// <summary>
        /// Idle sway of the indicator: it swings to base y plus and minus indicatorAmplitude
        /// degrees, each leg taking indicatorFluctuationTime seconds.
        /// </summary>
        [SerializeField] private float indicatorFluctuationTime = 0.1f;
        [SerializeField] private float indicatorAmplitude = 0.7f;

        [SerializeField] private Animator animator;

        [SerializeField] private Transform zoomingAnimationHelper;
        [SerializeField] private Vector3 modelTrackPointLocalPosition;
        [SerializeField] private Vector3 modelTrackPointLocalRotation;

        [SerializeField] private Vector3 modelTrackZoomPointLocalPosition;
        [SerializeField] private Vector3 modelTrackZoomPointLocalRotation;

        [SerializeField] private Transform model;

        [SerializeField] private GameObject slideModel;

        [SerializeField] private GameObject buckshotGameObject;

        [SerializeField] private Transform indicatorParent;

        [SerializeField] private Transform barrelNormalPosition;
        [SerializeField] private Transform barrelZoomedPosition;

        /// <summary>
        /// Used as Lerp factors times Time.deltaTime, so at 10 and 60 fps each frame closes about a
        /// sixth of the remaining gap.
        /// </summary>
        [SerializeField] private float positionLerpSpeed = 10.0f;
        [SerializeField] private float rotationLerpSpeed = 10.0f;

        /// <summary>
        /// Durations of the two legs of the post-shot indicator kick; a value of 0 makes that leg
        /// jump straight to its target.
        /// </summary>
        [SerializeField] private float rotatingToAfterShotDuration;
        [SerializeField] private float rotatingToBaseDuration;

        [SerializeField] private Vector3 afterShotRotation;

        /// <summary>
        /// Length of the sphere cast in HandleAnimations; a hit within it sets IsRifleHidden.
        /// </summary>
        [SerializeField] private float hidingRifleRaycastLength = 0.75f;

        /// <summary>
        /// Indicator rotation captured once in Awake; its y is the centre of the idle sway and the
        /// return target after a shot.
        /// </summary>
        private Vector3 baseRotation;

        private Transform barrelTransform;

        /// <summary>
        /// Empty transforms made in Start and parented to the camera in RifleEquipped; the model
        /// copies modelTrackPoint's world pose and the zoom helper blends toward
        /// modelTrackZoomPoint's local pose.
        /// </summary>
        private Transform modelTrackPoint;
        private Transform modelTrackZoomPoint;

        /// <summary>
        /// Remembered in Start so RifleUnequipped can put the model back where it began.
        /// </summary>
        private Transform oldModelParent;
        private Quaternion startLocalModelRotation;

        /// <summary>
        /// Handle of the pending CheckRifle timer, or null when none is waiting; it is started
        /// through Game.Coroutines rather than this component, so it is stopped by its handle.
        /// </summary>
        private Coroutine idleAnimationCoroutine;

        private float basicReloadAnimLength;
        private float upgradedReloadAnimLength;

        private Rifle ownerRifle;

        private void Awake()
        {
            ownerRifle = GetComponent<Rifle>();
            baseRotation = indicatorParent.rotation.eulerAngles;
        }

        private void Start()
        {
            modelTrackPoint = new GameObject().transform;
            modelTrackZoomPoint = new GameObject().transform;
            // Barrel moved between the normal and zoomed positions, taken from the rifle's
            // OuterBarrel upgrade entry.
            barrelTransform = ownerRifle.WeaponUpgrades.FirstOrDefault(x => x.UpgradeType == Rifle.Upgrade.OuterBarrel)
                .transform;

            oldModelParent = model.parent;
            startLocalModelRotation = model.transform.localRotation;

            basicReloadAnimLength = GetAnimationDuration(RELOAD_BASIC_ANIM_NAME);
            upgradedReloadAnimLength = GetAnimationDuration(RELOAD_UPGRADED_ANIM_NAME);

            // ResetAnimations calls StopAllCoroutines, so the idle indicator loop has to start
            // after it.
            ResetAnimations();

            StartCoroutine(AnimateIndicatorIdle());
        }

        /// <summary>
        /// Blends the zoom helper by the rifle's state, sets the barrel position, then snaps the
        /// model to modelTrackPoint; the track points are only placed under the camera by
        /// RifleEquipped.
        /// </summary>
        public void ProcessRiflePosition()
        {
            switch (ownerRifle.CurrentState)
            {
                case Rifle.State.ZoomingIn:
                    zoomingAnimationHelper.localPosition = Vector3.Lerp(zoomingAnimationHelper.localPosition,
                        modelTrackZoomPoint.localPosition,
                        positionLerpSpeed * Time.deltaTime);
                    zoomingAnimationHelper.localRotation = Quaternion.Lerp(zoomingAnimationHelper.localRotation,
                        modelTrackZoomPoint.localRotation,
                        rotationLerpSpeed * Time.deltaTime);

                    break;
                case Rifle.State.Zooming:
                case Rifle.State.ShootingWithZoom:
                    // With the Scope upgrade nothing moves here, so the helper and barrel keep
                    // whatever pose they had.
                    if (!ownerRifle.HasUpgrade(Rifle.Upgrade.Scope))
                    {
                        Transform modelZoomPoint = modelTrackZoomPoint.transform;
                        zoomingAnimationHelper.localPosition = modelZoomPoint.localPosition;
                        zoomingAnimationHelper.localRotation = modelZoomPoint.localRotation;
                        barrelTransform.localPosition = barrelZoomedPosition.localPosition;
                    }

                    break;
                case Rifle.State.ZoomingOut:
                    zoomingAnimationHelper.localPosition =
                        Vector3.Lerp(zoomingAnimationHelper.localPosition, Vector3.zero,
                            positionLerpSpeed * Time.deltaTime);
                    zoomingAnimationHelper.localRotation = Quaternion.Lerp(zoomingAnimationHelper.localRotation,
                        Quaternion.identity,
                        rotationLerpSpeed * Time.deltaTime);
                    barrelTransform.localPosition = barrelNormalPosition.localPosition;
                    break;
                default:

                    zoomingAnimationHelper.localPosition = Vector3.zero;
                    zoomingAnimationHelper.localRotation = Quaternion.identity;
                    barrelTransform.localPosition = barrelNormalPosition.localPosition;
                    break;
            }

            // The model is unparented in RifleEquipped, so copying the world pose is what makes it
            // follow the camera.
            Transform modelTransform = model.transform;
            Transform modelTrackPointTransform = modelTrackPoint.transform;
            modelTransform.position = modelTrackPointTransform.position;
            modelTransform.rotation = modelTrackPointTransform.rotation;
        }


        /// <summary>
        /// Sets the movement parameters, manages the idle CheckRifle timer and reports through
        /// hasHitObstacle whether something sits right in front of the camera.
        /// </summary>
        public void HandleAnimations(out bool hasHitObstacle)
        {
            float movingSpeedInput = Game.Input.MoveVertical.GetAxisRaw();
            bool moving = movingSpeedInput != 0;

            if (ownerRifle.CurrentState == Rifle.State.Free && !moving)
            {
                if (idleAnimationCoroutine == null)
                {
                    // The callback clears the handle, so if the rifle is still free and still, the
                    // next call starts another timer and CheckRifle repeats every 10 seconds.
                    idleAnimationCoroutine = Game.Coroutines.StartWaitForSeconds(() =>
                    {
                        if (!animator.IsNull())
                        {
                            animator.SetTrigger(CHECK_RIFLE_HASH);
                        }

                        idleAnimationCoroutine = null;
                    }, DELAY_FOR_CHECKING_RIFLE_ANIMATION);
                }
            }
            else
            {
                if (idleAnimationCoroutine != null)
                {
                    Game.Coroutines.StopCoroutine(idleAnimationCoroutine);
                    idleAnimationCoroutine = null;
                }
            }

            // Zero input also gives -1, but IsMoving is false then.
            int dir = movingSpeedInput > 0 ? 1 : -1;
            animator.SetFloat(RUNNING_ANIMATION_SPEED_HASH, dir);
            animator.SetBool(IS_MOVING_BOOL_HASH, moving);

            // Adds layer 12 (bit value 4096) to the ignored layers; the cast below uses the
            // complement, so it hits every other layer.
            int layerMask = ownerRifle.WeaponDataCell.LayersToIgnore | 1 << 12;

            // Cast starts at the camera pushed forward by a quarter of the bullet offset: an
            // offset of 0.4 adds 0.1 times the direction vector.
            Vector3 fireSource = ownerRifle.GetDirectionVector() * (ownerRifle.AdditionalForwardOffsetForBullet / 4f) +
                                 FpsCamera.Me.transform.position;
            // Sphere radius is half the player's controller radius; trigger colliders are ignored.
            hasHitObstacle = Physics.SphereCast(fireSource,
                Player.Me.m_CharacterController.radius / 2f,
                FpsCamera.Me.transform.forward,
                out var _,
                hidingRifleRaycastLength,
                ~layerMask,
                QueryTriggerInteraction.Ignore);
            animator.SetBool(IS_RIFLE_HIDDEN_BOOL_HASH, hasHitObstacle);
        }

        /// <summary>
        /// Returns the length of the first clip whose name matches, or 0 when none does.
        /// </summary>
        private float GetAnimationDuration(string animationName)
        {
            foreach (AnimationClip animationClip in animator.runtimeAnimatorController.animationClips)
                if (animationClip.name == animationName)
                    return animationClip.length;

            return 0f;
        }

        public void EquipRifleAnim()
        {
            animator.SetTrigger(EQUIP_TRIGGER_HASH);
        }

        /// <summary>
        /// Besides firing Reset and zeroing the helper, StopAllCoroutines also ends the indicator
        /// sway and any kick started by Shot.
        /// </summary>
        public void ResetAnimations()
        {
            animator.SetTrigger(RESET_TRIGGER_HASH);
            zoomingAnimationHelper.transform.localPosition = Vector3.zero;
            zoomingAnimationHelper.transform.localRotation = Quaternion.identity;

            if (idleAnimationCoroutine != null)
            {
                Game.Coroutines.StopCoroutine(idleAnimationCoroutine);
                idleAnimationCoroutine = null;
            }

            StopAllCoroutines();
        }

        /// <summary>
        /// false parks the zoom helper at world height 10000; true puts it back at the zoom point's
        /// local position.
        /// </summary>
        public void MoveModel(bool toBasePos)
        {
            if (!toBasePos)
            {
                zoomingAnimationHelper.transform.position = Vector3.up * 10000.0f;
            }
            else
            {
                zoomingAnimationHelper.transform.localPosition = modelTrackZoomPoint.localPosition;
            }
        }

        /// <summary>
        /// Fires Reload and waits the matching clip length, so a caller yielding on it resumes when
        /// the animation should end.
        /// </summary>
        public IEnumerator Reload()
        {
            animator.SetTrigger(RELOADING_TRIGGER_HASH);
            if (!ownerRifle.HasUpgrade(Rifle.Upgrade.Magazine))
            {
                buckshotGameObject.SetActive(false);
                // Without the Magazine upgrade the buckshot prop shows from 20% to 80% of the
                // clip; for a 2 s clip that is 0.4 s to 1.6 s.
                Game.Coroutines.StartWaitForSeconds(() => { buckshotGameObject.SetActive(true); },
                    0.2f * basicReloadAnimLength);

                Game.Coroutines.StartWaitForSeconds(() => { buckshotGameObject.SetActive(false); },
                    0.8f * basicReloadAnimLength);

                yield return new WaitForSeconds(basicReloadAnimLength);
            }
            else
            {
                yield return new WaitForSeconds(upgradedReloadAnimLength);
            }
        }

        public IEnumerator ZoomOut()
        {
            animator.SetBool(ZOOMING_IN_BOOL_HASH, false);
            animator.SetTrigger(ZOOMING_OUT_TRIGGER_HASH);

            yield return new WaitForSeconds(ZOOMING_OUT_ANIM_LENGTH);
        }

        public IEnumerator ZoomIn()
        {
            animator.SetBool(ZOOMING_IN_BOOL_HASH, true);
            // Plays the ZoomingIn state at once instead of waiting for a transition.
            animator.Play(ZOOMING_IN_ANIMATION_HASH);
            yield return new WaitForSeconds(ZOOMING_OUT_ANIM_LENGTH);
        }

        public void Shot()
        {
            animator.SetTrigger(SHOT_TRIGGER_HASH);

            // Stopping all coroutines ends the idle sway so the kick below owns the indicator; the
            // kick restarts the sway when done.
            StopAllCoroutines();
            StartCoroutine(AnimateIndicatorOnShot());
        }

        /// <summary>
        /// Swings one way, then the other, and starts a fresh copy of itself, so the sway runs
        /// until StopAllCoroutines ends it.
        /// </summary>
        private IEnumerator AnimateIndicatorIdle()
        {
            yield return StartCoroutine(MoveIndicatorToDesiredRotation(baseRotation.y + indicatorAmplitude,
                indicatorFluctuationTime));
            yield return StartCoroutine(MoveIndicatorToDesiredRotation(baseRotation.y - indicatorAmplitude,
                indicatorFluctuationTime));

            StartCoroutine(AnimateIndicatorIdle());
        }

        private IEnumerator AnimateIndicatorOnShot()
        {
            yield return StartCoroutine(MoveIndicatorToDesiredRotation(afterShotRotation.y,
                rotatingToAfterShotDuration));
            yield return StartCoroutine(MoveIndicatorToDesiredRotation(baseRotation.y, rotatingToBaseDuration));

            StartCoroutine(AnimateIndicatorIdle());
        }

        /// <summary>
        /// Interpolates only the y angle of the local rotation over transitionTime seconds; x and z
        /// become 0.
        /// </summary>
        private IEnumerator MoveIndicatorToDesiredRotation(float desiredRotaEulerY, float transitionTime)
        {
            float timer = 0f;
            // The start angle comes from eulerAngles, so it is 0..360; the angle lerp takes the
            // shortest way to the target.
            float baseRotaEulerY = indicatorParent.localRotation.eulerAngles.y;
            while (timer < transitionTime)
            {
                indicatorParent.localRotation =
                    Quaternion.Euler(new Vector3(0.0f,
                        Mathf.LerpAngle(baseRotaEulerY, desiredRotaEulerY, timer / transitionTime)));
                timer += Time.deltaTime;
                yield return null;
            }

            // Snaps to the exact target, since the loop stops before t reaches 1; with
            // transitionTime 0 this is the only step.
            indicatorParent.localRotation = Quaternion.Euler(new Vector3(0.0f, desiredRotaEulerY, 0.0f));
        }

        /// <summary>
        /// Switches the Animator to the upgraded-magazine set and hides the slide model.
        /// </summary>
        public void MagazineUnlocked()
        {
            animator.SetBool(IS_MANAGIZE_UPGRADED_BOOL_HASH, true);
            DisableSlide();
        }

        private void DisableSlide()
        {
            slideModel.SetActive(false);
        }

        /// <summary>
        /// Detaches the model, clears a pending Reset trigger, places both track points under the
        /// camera and plays Equip unless the rifle is empty with ammo left to reload.
        /// </summary>
        public void RifleEquipped()
        {
            model.SetParent(null);

            animator.ResetTrigger(RESET_TRIGGER_HASH);

            modelTrackPoint.SetParent(FpsCamera.Me.transform);
            modelTrackPoint.localPosition = modelTrackPointLocalPosition;
            modelTrackPoint.localRotation = Quaternion.Euler(modelTrackPointLocalRotation);

            modelTrackZoomPoint.SetParent(FpsCamera.Me.transform);
            modelTrackZoomPoint.localPosition = modelTrackZoomPointLocalPosition;
            modelTrackZoomPoint.localRotation = Quaternion.Euler(modelTrackZoomPointLocalRotation);

            // Loaded 0 and reloadable 5 skips Equip; loaded 0 and reloadable 0 plays it.
            if (ownerRifle.LoadedAmmo != 0 || ownerRifle.ReloadableAmmo <= 0)
            {
                EquipRifleAnim();
            }
        }

        /// <summary>
        /// Reverses RifleEquipped: the model returns to its original parent at local origin with
        /// its starting rotation, timers and coroutines stop, and the buckshot prop is hidden.
        /// </summary>
        public void RifleUnequipped()
        {
            model.SetParent(oldModelParent);
            Transform modelTransform = model.transform;
            modelTransform.localPosition = Vector3.zero;
            modelTransform.localRotation = startLocalModelRotation;

            if (idleAnimationCoroutine != null)
            {
                Game.Coroutines.StopCoroutine(idleAnimationCoroutine);
                idleAnimationCoroutine = null;
            }

            ResetAnimations();

            buckshotGameObject.SetActive(false);

            Transform zoomingAnimationHelperTransform = zoomingAnimationHelper.transform;
            zoomingAnimationHelperTransform.localPosition = Vector3.zero;
            zoomingAnimationHelperTransform.localRotation = Quaternion.identity;
        }
    }
}
