/*
 * Scales the hovered movable while a button is held: left hold grows it, right hold shrinks it,
 * each hold call multiplying its local scale by one plus or minus changeScaleSpeed. Size is the
 * diagonal of the combined renderer bounds of the movable and its child movables, kept between the
 * two thresholds with a one-time correction once a limit is crossed. The first scale seen per
 * GlobalId is stored for TryResetObjectScale. CurrentScaleMode drives the cursor and VFX, and
 * click, hold and release start, loop and stop the sounds.
 */
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using UnityEngine;

namespace CS.ChaosTool
{
    /// <summary>
    /// Awake and the cursor getter depend on this component being on the same GameObject.
    /// </summary>
    [RequireComponent(typeof(ScaleResetChaosToolMode))]
    public class ScaleChaosToolMode : ChaosToolMode
    {
        #region Properties

        public override string Id => id;
        public override bool CombatModeEnabled => true;
        public override bool LeftClickEnabled => true;
        public override bool LeftHoldEnabled => true;
        public override bool RightClickEnabled => true;
        public override bool RightHoldEnabled => true;

        /// <summary>
        /// Set by the hold handlers and reset to None by either release; it picks the cursor and
        /// VFX.
        /// </summary>
        public ScaleMode CurrentScaleMode { get; private set; }

        #endregion

        [Header("Scale Chaos Tool Mode")]
        [SerializeField] 
        private string id;
        [SerializeField] 
        private float minVolumeThreshold;
        [SerializeField] 
        private float maxVolumeThreshold;
        /// <summary>
        /// A value of 0.02 gives a factor of 1.02 per scale-up call and 0.98 per scale-down call.
        /// </summary>
        [SerializeField] 
        [Range(0, 1)] 
        private float changeScaleSpeed;
        [SerializeField] private CustomCursor modeScaleUpCursor;
        [SerializeField] private CustomCursor modeScaleDownCursor;
        [SerializeField] private GameObject scaleDownVFX;
        [SerializeField] private GameObject scaleUpVFX;
        [SerializeField] private string scaleSoundStart;
        [SerializeField] private string scaleSoundLoopStart;

        private ScaleResetChaosToolMode resetScaleBulletToolMode;

        /// <summary>
        /// Keyed by GlobalId; holds the lossy scale seen the first time each movable is scaled, and
        /// no entry is ever removed.
        /// </summary>
        private Dictionary<int, Vector3> objectsDataCollection;
        private IMovable currentHoveredMovable;
        /// <summary>
        /// Set after a limit correction, which blocks further corrections until a different movable
        /// is held on.
        /// </summary>
        private IMovable prevHoveredMovable;
        
        /// <summary>
        /// Active scaling wins, then the reset mode's cursor when it does not allow left clicks,
        /// then the serialized default.
        /// </summary>
        public override CustomCursor Cursor
        {
            get
            {
                if (CurrentScaleMode == ScaleMode.ScaleDown)
                {
                    return modeScaleDownCursor;
                }
                if (CurrentScaleMode == ScaleMode.ScaleUp)
                {
                    return modeScaleUpCursor;
                }
                if (!resetScaleBulletToolMode.IsAllowToHandleLeftClick)
                {
                    return resetScaleBulletToolMode.Cursor;
                }

                return base.Cursor;
            }
        }

        #region MonoBehaviour methods

        private void Awake()
        {
            resetScaleBulletToolMode = GetComponent<ScaleResetChaosToolMode>();
            objectsDataCollection = new Dictionary<int, Vector3>();
        }
        
        private void Update()
        {
            switch (CurrentScaleMode)
            {
                case ScaleMode.ScaleUp:
                    scaleDownVFX.SetActive(false);
                    scaleUpVFX.SetActive(true);
                    break;
                case ScaleMode.ScaleDown:
                    scaleDownVFX.SetActive(true);
                    scaleUpVFX.SetActive(false);
                    break;
                default:
                    scaleDownVFX.SetActive(false);
                    scaleUpVFX.SetActive(false);
                    break;
            }
        }

        #endregion

        /// <summary>
        /// Writes the recorded scale back as local scale; movables never scaled here are left
        /// unchanged.
        /// </summary>
        public void TryResetObjectScale(IMovable movable)
        {
            if (objectsDataCollection.ContainsKey(movable.GlobalId))
            {
                movable.PhysicsController.transform.localScale = objectsDataCollection[movable.GlobalId];
            }
        }

        #region Left click handlers

        public override void HandleLeftClick()
        {
            PlaySound(scaleSoundStart);
        }

        public override void HandleLeftHold()
        {
            CurrentScaleMode = ScaleMode.ScaleUp;
            PlaySound(scaleSoundLoopStart, scaleSoundStart);
        }

        public override void HandleLeftHold(Clickable clickable, Vector3 hitPoint)
        {
            var movable = clickable as IMovable;
            
            CurrentScaleMode = ScaleMode.ScaleUp;
            PlaySound(scaleSoundLoopStart, scaleSoundStart);
            // Hover tracking comes first, and the original scale is recorded before the first step
            // changes it.
            SetDataAboutHoveredObject(movable);
            TryCollectData(movable);
            TryScaleObject(movable, ScaleMode.ScaleUp);

        }

        #endregion

        #region Right click handlers

        public override void HandleRightClick()
        {
            PlaySound(scaleSoundStart);
        }

        public override void HandleRightHold()
        {
            CurrentScaleMode = ScaleMode.ScaleDown;
            PlaySound(scaleSoundLoopStart, scaleSoundStart);
        }

        public override void HandleRightHold(Clickable clickable, Vector3 hitPoint)
        {
            var movable = clickable as IMovable;
            
            CurrentScaleMode = ScaleMode.ScaleDown;
            PlaySound(scaleSoundLoopStart, scaleSoundStart);
            SetDataAboutHoveredObject(movable);
            TryCollectData(movable);
            TryScaleObject(movable,ScaleMode.ScaleDown);
        }

        #endregion

        #region Release click handlers

        public override void HandleLeftRelease()
        {
            CurrentScaleMode = ScaleMode.None;
            StopSound(scaleSoundLoopStart);
            StopSound(scaleSoundStart);
        }

        public override void HandleRightRelease()
        {
            CurrentScaleMode = ScaleMode.None;
            StopSound(scaleSoundLoopStart);
            StopSound(scaleSoundStart);
        }
 
        #endregion

        #region Sound methods

        private void PlaySound(string soundGroup)
        {
            if (!string.IsNullOrEmpty(soundGroup))
            {
                MasterAudio.PlaySound3DAtTransformAndForget(soundGroup, Player.Me.HandSpawnPoint.transform);
            }
        }

        private void PlaySound(string soundGroup, string initialSoundGroup)
        {
            // While the start sound group is still playing, the loop sound is not triggered.
            if (MasterAudio.IsSoundGroupPlaying(initialSoundGroup))
            {
                return;
            }

            if (!string.IsNullOrEmpty(soundGroup))
            {
                MasterAudio.PlaySound3DAtTransformAndForget(soundGroup, Player.Me.HandSpawnPoint.transform);
            }
        }

        private void StopSound(string id)
        {
            if (!string.IsNullOrEmpty(id))
            {
                MasterAudio.StopAllOfSound(id);
            }
        }
        
        #endregion
        
        private void SetDataAboutHoveredObject(IMovable movable)
        {
            // A new target clears prevHoveredMovable, re-arming the limit correction; staying on a
            // corrected target leaves both fields unchanged.
            if (prevHoveredMovable == null || prevHoveredMovable != movable)
            {
                currentHoveredMovable = movable;
                prevHoveredMovable = null;
            }
        }
        
        private void TryCollectData(IMovable movable)
        {
            if (movable == null)
            {
                return;
            }

            int id = movable.GlobalId;
            // Null when the movable has no PhysicsController, in which case nothing is recorded
            // and TryScaleObject does nothing for it.
            Vector3? scale = movable.PhysicsController?.transform.lossyScale;
            // Only the first value per id is kept, so later calls cannot overwrite the original
            // with an already scaled scale.
            if (!objectsDataCollection.ContainsKey(id) && scale != null)
            {
                objectsDataCollection.Add(id, scale.Value);
            }
        }

        private void TryScaleObject(IMovable movable, ScaleMode scaleMode)
        {
            if (movable == null)
            {
                return;
            }

            if (objectsDataCollection.ContainsKey(movable.GlobalId)
                && movable.PhysicsController != null)
            {
                IMovable[] movables = movable.gameObject.GetComponentsInChildren<IMovable>();
                Transform movableTransform = movable.PhysicsController.transform;
                Vector3 sizeData = objectsDataCollection[movable.GlobalId];

                // The stored scale is normalized to length 1, so newSize.magnitude is
                // |changeScaleSpeed + mode|: a speed of 0.05 gives 1.05 for ScaleUp (+1) and 0.95
                // for ScaleDown (-1).
                Vector3 newSize = sizeData.normalized * Mathf.Abs(changeScaleSpeed + (int)scaleMode);
                float movablesBoundsSize = GetMovablesBoundsSize(movables, 0);
                // Steps only while inside the limits: shrinking above the minimum, growing below
                // the maximum.
                if (movablesBoundsSize > minVolumeThreshold && scaleMode == ScaleMode.ScaleDown ||
                    movablesBoundsSize < maxVolumeThreshold && scaleMode == ScaleMode.ScaleUp)
                {
                    movableTransform.localScale *= newSize.magnitude;
                }

                bool needToEqualScale 
                        = movablesBoundsSize <= minVolumeThreshold && scaleMode == ScaleMode.ScaleDown
                          || movablesBoundsSize >= maxVolumeThreshold && scaleMode == ScaleMode.ScaleUp;
                // Past a limit, the scale is corrected once per hovered target until the size is
                // within 0.05 of the threshold.
                if (prevHoveredMovable == null && needToEqualScale)
                {
                    var treshold = scaleMode == ScaleMode.ScaleDown ? minVolumeThreshold : maxVolumeThreshold;
                    float a = 1;
                    // ScaleDown gives sign -1 and a rising a of 1.01, 1.02 and so on; ScaleUp
                    // gives sign +1 and a falling a of 0.99, 0.98. Factors compound: at a maximum
                    // of 5 and a size of 5.2, the size becomes about 5.15, then about 5.04, and
                    // the loop stops.
                    float sign = Mathf.Sign((int)scaleMode);
                    // With the threshold as fallback, a movable with no measurable renderer
                    // returns the threshold itself, the difference is 0 and the loop ends.
                    while(sign * (GetMovablesBoundsSize(movables, treshold) - treshold) > 0.05f)
                    {
                        a -= 0.01f * (int)scaleMode;
                        a = a < 0f ? 0.01f : a;
                        movableTransform.localScale *= a;
                    }
                    prevHoveredMovable = currentHoveredMovable;
                }
            }
        }

        /// <summary>
        /// Returns the diagonal of the union of renderer bounds of every movable with a
        /// PhysicsController and CurrentRenderer, or threshold when the array is empty or the size
        /// is about zero, which also covers no renderer found.
        /// </summary>
        private float GetMovablesBoundsSize(IMovable[] movables, float threshold)
        {
            if (movables.Length < 1)
            {
                return threshold;
            }

            // The first usable renderer seeds the bounds; encapsulating into default bounds would
            // pull in the world origin.
            Bounds bounds = default;
            bool isFirstNotNull = false;
            for (int i = 0; i < movables.Length; ++i)
            {
                if (movables[i].PhysicsController != null
                    && movables[i].PhysicsController.CurrentRenderer != null)
                {
                    if (!isFirstNotNull)
                    {
                        bounds = movables[i].PhysicsController.CurrentRenderer.bounds;
                        isFirstNotNull = true;
                    }
                    else{
                        bounds.Encapsulate(movables[i].PhysicsController.CurrentRenderer.bounds);
                    }
                }
            }
            float size = bounds.size.magnitude;

            if (!Mathf.Approximately(size, 0))
            {
                return size;
            }
            return threshold;
        }

        #region OnValidate method

        /// <summary>
        /// Raises a negative minimum to 0, then lowers the minimum to the maximum if it is larger,
        /// so Inspector edits never leave the minimum above the maximum.
        /// </summary>
        private void OnValidate()
        {
            if (minVolumeThreshold < 0)
            {
                minVolumeThreshold = 0;
            }

            if (minVolumeThreshold > maxVolumeThreshold)
            {
                minVolumeThreshold = maxVolumeThreshold;
            }

            if (maxVolumeThreshold < minVolumeThreshold)
            {
                maxVolumeThreshold = minVolumeThreshold;
            }
        }

        #endregion

        /// <summary>
        /// The values -1, 0 and 1 are used as numbers in TryScaleObject for the step factor, the
        /// loop sign and the step of a.
        /// </summary>
        public enum ScaleMode
        {
            ScaleDown = -1,
            None = 0,
            ScaleUp = 1
        }
    }
}
