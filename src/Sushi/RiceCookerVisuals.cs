/*
 * Drives the rice cooker's presentation from the events of its RiceCooker owner: indicators for
 * empty and full, a spawned model of cooked rice scaled to the fill level, steam, sounds and a
 * countdown label. Init subscribes to the owner, and Deinit must later undo the same
 * subscriptions. The lid methods are called separately and run one animation at a time, reporting
 * completion through a callback once the animator reaches the target state.
 */
using System;
using System.Collections;
using Pizza;
using DarkTonic.MasterAudio;
using DG.Tweening;
using Shelter;
using TMPro;
using UnityEngine;
using LanleTix;
using Debug = UnityEngine.Debug;

namespace Sushi
{
    public class RiceCookerVisuals : MonoBehaviour
    {
        /// <summary>
        /// Its emission colour is tweened rather than an object being toggled, so state changes
        /// fade over indicatorTransmissionTime seconds.
        /// </summary>
        [SerializeField]
        private Material machineIsEmptyIndicator;
        [SerializeField]
        private GameObject machineIsFullIndicator;
        [SerializeField]
        private TextMeshProUGUI processingRemainingTimeLabel;
        [SerializeField]
        private Transform cookedRiceVisualizationParent;

        [Header("[ Sound Handling ]")]

        [SerializeField]
        protected string cookRiceSound;
        [SerializeField]
        private string openLidSound;
        [SerializeField]
        private string closeLidSound;

        [Header("[ Particles ]")]

        [SerializeField]
        private ParticleSystem steamParticleSystem;

        [Header("[ Animations ]")]

        [SerializeField]
        private Animator machineAnimator;
        /// <summary>
        /// Animator layer whose current state is polled to decide that a lid animation has
        /// finished.
        /// </summary>
        [SerializeField]
        private int lidAnimationLayerIndex;
        /// <summary>
        /// Key is the state name passed to Play; Value is the state name that marks the animation
        /// as finished.
        /// </summary>
        [SerializeField]
        private AnimationInfo openLidAnimationInfo;
        [SerializeField]
        private AnimationInfo closeLidAnimationInfo;
        [SerializeField]
        private Color indicatorOnColor = Color.white;
        [SerializeField]
        private Color indicatorOffColor = Color.black;
        [SerializeField]
        private float indicatorTransmissionTime = 0.2f;
        /// <summary>
        /// Receives whole minutes then seconds; minutes are not wrapped into hours, so 3725 seconds
        /// shows as 62:05.
        /// </summary>
        [SerializeField]
        private string processingRemainingTimeLabelFormat = "{0:00}:{1:00}";

        private RiceCooker owner;

        /// <summary>
        /// The spawned rice model and its IBemarInside component, both set when rice finishes
        /// cooking and dropped when the cooker is emptied.
        /// </summary>
        private GameObject fillingGameObject;
        private IBemarInside fillingBemarInside;

        public bool IsAnimatingLid { get; private set; } = false;

        /// <summary>
        /// Must be called before any other use; the immediate UpdateVisuals makes the indicators
        /// match an owner that already holds ingredients.
        /// </summary>
        public void Init(RiceCooker owner)
        {
            this.owner = owner;
            this.owner.IngredientsChanged += UpdateVisuals;
            this.owner.RiceCooked += OwnerOnRiceCooked;
            this.owner.Emptied += OwnerOnEmptied;
            this.owner.CookedRiceSubtracted += OwnerOnCookedRiceSubtracted;
            this.owner.CookRiceBegan += OwnerOnCookRiceBegan;

            UpdateVisuals();
        }

        /// <summary>
        /// Unsubscribes the handlers added in Init and releases the owner; calling it without a
        /// prior Init throws, as owner is null.
        /// </summary>
        public void Deinit()
        {
            owner.IngredientsChanged -= UpdateVisuals;
            owner.RiceCooked -= OwnerOnRiceCooked;
            owner.Emptied -= OwnerOnEmptied;
            owner.CookedRiceSubtracted -= OwnerOnCookedRiceSubtracted;
            owner.CookRiceBegan -= OwnerOnCookRiceBegan;
            owner = null;
        }

        /// <summary>
        /// Throws if a lid animation is in progress. IsAnimatingLid stays true until the animator's
        /// current state on the lid layer matches the open state name, then the callback runs. The
        /// open sound plays at the start, whereas the close sound plays only once closing has
        /// finished.
        /// </summary>
        public void TriggerOpenLid(Action finishedCallback)
        {
            if (IsAnimatingLid)
                throw new InvalidOperationException("Can't trigger open lid animation when animating lid.");

            MasterAudio.PlaySound3DAtTransformAndForget(openLidSound, transform);

            IsAnimatingLid = true;
            machineAnimator.Play(openLidAnimationInfo.Key);
            Game.Coroutines.StartWaitForPredicate(IsInLidOpenedStateInfo, () =>
            {
                IsAnimatingLid = false;
                finishedCallback?.Invoke();
            });
        }

        public void TriggerCloseLid(Action finishedCallback)
        {
            if (IsAnimatingLid)
                throw new InvalidOperationException("Can't trigger close lid animation when animating lid.");

            IsAnimatingLid = true;
            machineAnimator.Play(closeLidAnimationInfo.Key);

            Game.Coroutines.StartWaitForPredicate(IsInLidClosedStateInfo, () =>
            {
                IsAnimatingLid = false;
                MasterAudio.PlaySound3DAtTransformAndForget(closeLidSound, transform);
                finishedCallback?.Invoke();
            });
        }

        private bool IsInLidOpenedStateInfo()
        {
            return machineAnimator.GetCurrentAnimatorStateInfo(lidAnimationLayerIndex).IsName(openLidAnimationInfo.Value);
        }

        private bool IsInLidClosedStateInfo()
        {
            return machineAnimator.GetCurrentAnimatorStateInfo(lidAnimationLayerIndex).IsName(closeLidAnimationInfo.Value);
        }

        private void UpdateVisuals()
        {
            // Recomputes both indicators from the owner each time ingredients change instead of
            // tracking deltas.
            SetActiveMachineIsEmptyIndicator(owner.IsEmpty);
            SetActiveMachineIsFullIndicator(owner.IsFull);
        }

        private void SetActiveMachineIsEmptyIndicator(bool isActive)
        {
            if (machineIsEmptyIndicator != null)
                machineIsEmptyIndicator.DOColor(isActive ? indicatorOffColor : indicatorOnColor, "_EmissionColor", indicatorTransmissionTime);
        }

        private void SetActiveMachineIsFullIndicator(bool isActive)
        {
            if (machineIsFullIndicator != null)
                machineIsFullIndicator.SetActive(isActive);
        }

        private void OwnerOnRiceCooked(int cookedRiceId, float cookedRiceQuantity)
        {
            SpawnFillingVisualization(cookedRiceId);

            StopCookRiceSound();
            StopSteamParticles();
        }

        private void SpawnFillingVisualization(int riceId)
        {
            SushiBemarFillResourcesData fillResource = Game.Configurations.Sushi.BemarFillResources
                .GetSushiBemarFillDataByRecipeId(riceId, BemarFillType.RiceCooker);
            // When no fill resource is configured for this recipe, nothing is spawned and later
            // subtractions leave no visual to refresh.
            if (fillResource != null)
            {
                var fillingPrefab = Game.AssetBundles.LoadAsset<GameObject>(fillResource.AssetBundlePath,
                    fillResource.AssetBundleBemarInsideName);
                fillingGameObject = Instantiate(fillingPrefab, cookedRiceVisualizationParent.position,
                    cookedRiceVisualizationParent.rotation, cookedRiceVisualizationParent);
                // Fill level handed to the visual: cooked quantity relative to capacity, the same
                // ratio recomputed whenever rice is subtracted.
                float cookedRiceAmount = owner.CurrentCookedRiceQuantity / owner.Capacity;
                
                fillingBemarInside = fillingGameObject.GetComponent<IBemarInside>();
                fillingBemarInside.SetActiveVisual(cookedRiceAmount);
            }
            else
            {
                Debug.LogError($"Failed to find bemar fill resource for rice id {riceId}");
            }
        }

        private void StopCookRiceSound()
        {
            if (!string.IsNullOrEmpty(cookRiceSound))
                MasterAudio.StopSoundGroupOfTransform(transform, cookRiceSound);
        }

        private void StopSteamParticles()
        {
            if (steamParticleSystem == null)
                return;

            var emission = steamParticleSystem.emission;
            emission.enabled = false;
        }

        private void OwnerOnEmptied()
        {
            // Only the model reference is checked; the component reference is cleared with it so
            // RefreshFillingVisualizationSetup skips until rice is cooked again.
            if (fillingGameObject != null)
            {
                Destroy(fillingGameObject);
                fillingBemarInside = null;
            }
        }

        private void OwnerOnCookedRiceSubtracted()
        {
            RefreshFillingVisualizationSetup();
        }

        private void RefreshFillingVisualizationSetup()
        {
            if (fillingBemarInside.IsNotNull())
            {
                fillingBemarInside.SetActiveVisual(owner.CurrentCookedRiceQuantity / owner.Capacity);
            }
        }

        private void OwnerOnCookRiceBegan()
        {
            PlaySteamParticles();
            PlayCookRiceSound();

            // A new countdown coroutine starts on each cook start; it stops by itself once the
            // owner's remaining time reaches zero.
            StartCoroutine(TimerUpdateRoutine());
        }

        private void PlaySteamParticles()
        {
            if (steamParticleSystem == null)
                return;

            var emission = steamParticleSystem.emission;
            emission.enabled = true;
            steamParticleSystem.Play();
        }

        private void PlayCookRiceSound()
        {
            if (!string.IsNullOrEmpty(cookRiceSound))
                MasterAudio.PlaySound3DAtTransform(cookRiceSound, transform);
        }

        private IEnumerator TimerUpdateRoutine()
        {
            // The label is written only while time remains, so its last shown value is the final
            // positive reading, updated once per frame.
            while (owner.CookRemainingTime > 0f)
            {
                SetProcessingRemainingTime(owner.CookRemainingTime);
                yield return null;
            }
        }

        private void SetProcessingRemainingTime(float remainingSeconds)
        {
            if (processingRemainingTimeLabel == null)
                return;

            // Example: 125 seconds gives TotalMinutes about 2.08, cast to 2, and Seconds 5, so the
            // default format shows 02:05.
            TimeSpan timeSpan = TimeSpan.FromSeconds(remainingSeconds);
            processingRemainingTimeLabel.text = string.Format(processingRemainingTimeLabelFormat, (int)timeSpan.TotalMinutes, timeSpan.Seconds);
        }
        
        [Serializable]
        private class AnimationInfo : SerializablePair<string, string>
        {
            
        }
    }
}
