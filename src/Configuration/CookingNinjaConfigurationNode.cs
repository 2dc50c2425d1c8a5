/*
 * Holds the tuning data for the Cooking Ninja minigame in a ScriptableObject asset that is created
 * from the Assets menu and edited in the Inspector. All settings live in one serializable nested
 * class, so they are stored inline in the node asset and reached through the MinigameSettings
 * getter. Each setting is a private serialized field with a read-only expression-bodied property,
 * so code can read values but not reassign them. Lists, curves and the cursor object are still
 * handed out as the same instances the asset holds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Configuration
{

    /// <summary>
    /// The menu path adds an entry under Assets &gt; Create; fileName is only the default name
    /// offered for a newly created asset.
    /// </summary>
    [CreateAssetMenu(menuName = "Configuration/Cooking Ninja Configuration Node", fileName = "CookingNinjaConfigurationNode")]
    public class CookingNinjaConfigurationNode : ScriptableObjectConfigurationNode
    {
        /// <summary>
        /// Serialized by value inside the node asset, so the settings have no separate asset file
        /// of their own.
        /// </summary>
        [SerializeField]
        private CookingNinjaMinigameSettings minigameSettings;

        public CookingNinjaMinigameSettings MinigameSettings => minigameSettings;

        /// <summary>
        /// [Serializable] lets Unity store this plain class inside the owning asset and draw its
        /// fields as a foldout in the Inspector; the Header attributes below split those fields
        /// into groups.
        /// </summary>
        [Serializable]
        public class CookingNinjaMinigameSettings
        {
            /// <summary>
            /// The five difficulty curves are reference-type AnimationCurve instances; evaluating
            /// one outside its first and last keys follows that curve's pre- and post-wrap modes.
            /// </summary>
            [Header("Difficulty Curves")]
            [Tooltip("In seconds")]
            [SerializeField]
            private AnimationCurve delayBetweenSpawnsOverScore = null;

            [Tooltip(">1 = faster, =1 = no change, <1 = slower")]
            [SerializeField]
            private AnimationCurve sliceablesSpeedMultiplierOverScore = null;

            [Tooltip("Keep this in 0-1 range inclusive. (any outside will be treated as if 0 or 1)")]
            [SerializeField]
            private AnimationCurve probabilityOfBunchSpawnOverScore = null;

            [Tooltip("how many to spawn at once when bunch spawning. Will be rounded to nearest int.")]
            [SerializeField]
            private AnimationCurve bunchSizeOverScore = null;

            [Tooltip("when spawning bunch, what is the delay between individual spawns")]
            [SerializeField]
            private AnimationCurve delayBetweenSpawnsInBunchOverScore = null;

            /// <summary>
            /// Object reference assigned in the Inspector; it stays null until set there.
            /// </summary>
            [Header("References")]
            [SerializeField]
            private GameObject virtualCursor = null;

            [Tooltip("DO include bombs. Right now they have uniform distribution of probability")]
            [SerializeField]
            List<NinjaSliceable> prefabsForSpawning = null;

            /// <summary>
            /// A new asset starts at the default gravity magnitude (9.81); once saved, the stored
            /// value stays even if project gravity later changes.
            /// </summary>
            [Header("General Settings")]
            [SerializeField]
            private float gravityMagnitude = 9.81f;

            [Tooltip("width of the line centered at the bottom edge of game plane. Objects can only spawn from this line.")]
            [SerializeField]
            private float spawnLineWidth;

            [Tooltip("Angle of a cone which represents the possible range of directions the objects can be thrown in")]
            [SerializeField]
            private float throwAngle;

            /// <summary>
            /// The 30 here, like the other initializers in this class, is only the starting value
            /// for a newly created asset; a saved asset keeps whatever was entered.
            /// </summary>
            [Tooltip("how much is the throw direction rotated towards to center if at the very edge of the spawn line. 0 in the middle. This is to make sure the objects are only thrown into the center of the screen, not outside.")]
            [SerializeField]
            private float anglePadding = 30f;

            [Tooltip("How far forward from the camera is the game plane (plane in which the fruit and cursor exist)")]
            [SerializeField]
            private float cameraForwardOffset;

            [Tooltip("How far down from the camera is the game plane beginning (bottom edge)")]
            [SerializeField]
            private float cameraDownwardOffset;

            /// <summary>
            /// Minimum and maximum throw force are separate values; this class does not compare or
            /// clamp them.
            /// </summary>
            [SerializeField]
            private float objectThrowForceMin = 0;

            [SerializeField]
            private float objectThrowForceMax;

            /// <summary>
            /// With the default of -0.2 and the tooltip's sign rule, the cursor sits 0.2 units off
            /// the plane on the camera side.
            /// </summary>
            [Tooltip("How many units on the x axis should the cursor be offset from the game plane. negative is towards camera")]
            [SerializeField]
            private float cursorXOffset = -.2f;

            [SerializeField]
            private float spawnedObjectLifetimeSeconds = 5f;

            /// <summary>
            /// LayerMask stores one bit per layer, as ticked in the Inspector.
            /// </summary>
            [SerializeField]
            private LayerMask cuttableObjectsLayerMask;

            [SerializeField]
            private float controllerSensitivityMultiplier = 2500;

            /// <summary>
            /// An integer, so each cut adds a whole number of points; the default is 1.
            /// </summary>
            [SerializeField]
            private int pointsToAddPerCut = 1;

            [SerializeField]
            private float impactForceMagnitude;
            /// <summary>
            /// Boolean switch read through OverwriteVelocityOnImpact; it is false for new assets.
            /// </summary>
            [SerializeField]
            private bool overwriteVelocityOnImpact = false;

            /// <summary>
            /// The sound values are plain floats with no range checks; whooshSoundDelayWRTSlice has
            /// no initializer, so it starts at 0.
            /// </summary>
            [Header("Sound Settings")]
            [SerializeField]
            private float fuseSoundFadeTime = 0.5f;
            [SerializeField]
            private float fuseSoundStartAfterSpawnDelay = 1.5f;
            [SerializeField]
            private float sliceSoundMultiplier = 1f;
            [SerializeField]
            private float whooshSoundMultiplier = 1f;
            [SerializeField]
            private float whooshSoundDelayWRTSlice;

            [Header("Misc settings")]
            [SerializeField]
            private float blurRadius = 16f;

            /// <summary>
            /// The getters return the stored references, so changing a returned list or curve
            /// changes the data that every other reader of this asset sees.
            /// </summary>
            public List<NinjaSliceable> PrefabsForSpawning => prefabsForSpawning;
            public float ObjectThrowForceMin => objectThrowForceMin;
            public float ObjectThrowForceMax => objectThrowForceMax;
            public float CameraForwardOffset => cameraForwardOffset;
            public float CameraDownwardOffset => cameraDownwardOffset;
            public AnimationCurve DelayBetweenSpawnsOverScore => delayBetweenSpawnsOverScore;
            public AnimationCurve SliceablesSpeedMultiplierOverScore => sliceablesSpeedMultiplierOverScore;
            public AnimationCurve ProbabilityOfBunchSpawnOverScore => probabilityOfBunchSpawnOverScore;
            public AnimationCurve BunchSizeOverScore => bunchSizeOverScore;
            public AnimationCurve DelayBetweenSpawnsInBunchOverScore => delayBetweenSpawnsInBunchOverScore;
            public float SpawnLineWidth => spawnLineWidth;
            public float ThrowAngle => throwAngle;
            public float AnglePadding => anglePadding;
            public float SpawnedObjectLifetimeSeconds => spawnedObjectLifetimeSeconds;
            public GameObject VirtualCursor => virtualCursor;
            public LayerMask CuttableObjectsLayerMask => cuttableObjectsLayerMask;
            public float GravityMagnitude => gravityMagnitude;
            public float ControllerSensitivityMultiplier => controllerSensitivityMultiplier;
            public int PointsToAddPerCut => pointsToAddPerCut;
            public float ImpactForceMagnitude => impactForceMagnitude;
            public bool OverwriteVelocityOnImpact => overwriteVelocityOnImpact;
            public float BlurRadius => blurRadius;
            public float FuseSoundFadeTime => fuseSoundFadeTime;
            public float FuseSoundStartAfterSpawnDelay => fuseSoundStartAfterSpawnDelay;
            public float CursorXOffset => cursorXOffset;
            public float SliceSoundMultiplier => sliceSoundMultiplier;
            public float WhooshSoundMultiplier => whooshSoundMultiplier;
            public float WhooshSoundDelayWrtSlice => whooshSoundDelayWRTSlice;
        }
    }

}
