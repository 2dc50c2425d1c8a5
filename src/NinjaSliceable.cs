/*
 * Defines sliceable objects for the Cooking Ninja minigame. A regular object, when sliced, is
 * turned so its cut plane faces the slash, hides its whole model and releases prepared piece
 * rigidbodies that are pushed apart and spun. A bomb plays an explosion and deactivates. Both
 * cases fire the static ObjectSliced event once. Init must be called with the manager after spawn;
 * for bombs it starts a fuse sound that is faded out after a delay scaled by the current score.
 * Once sliced, FixedUpdate applies the strategy's FakeGravity to every piece on each physics step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using UnityEngine;

/// <summary>
/// Lets a relay component accept slices and forward them to a NinjaSliceable.
/// </summary>
public interface INinjaSliceable
{
    void Slice(Vector3 sliceDirection, float impactForceMagnitude, bool resetVelocityBeforeImpact);
}

public class NinjaSliceable : MonoBehaviour, INinjaSliceable
{
    private const string EXPLOSION_SOUND = "CookingNinja_Explosion";
    private const string SLICE_SOUND = "CookingNinja_ObjectSlice";
    private const string WHOOSH_SOUND = "CookingNinja_Whoosh";
    private const string FUSE_SOUND = "Firecracker";

    /// <summary>
    /// Pieces stay inactive until a slice. Their push direction alternates by index.
    /// </summary>
    [SerializeField] private List<Rigidbody> slices;
    [SerializeField] private GameObject wholeObject;
    [SerializeField] private float splitForceMagnitude;
    [SerializeField] private float piecesTorqueMagnitude;
    [SerializeField] private SliceableType type;
    [SerializeField] private List<ParticleSystem> sliceVFX;
    [SerializeField] private Vector3 slicePlaneNormal = Vector3.up;

    /// <summary>
    /// Guards Slice so each object reacts only once.
    /// </summary>
    private bool sliced;

    public Rigidbody Rigidbody { get; private set; }

    public Vector3 SlicePlaneNormal
    {
        get { return slicePlaneNormal; }
    }

    private Camera fpsCamera;

    private PlaySoundResult fuseSoundResult;
    private CookingNinjaMinigameManager minigameManager;
    private Configuration.CookingNinjaConfigurationNode.CookingNinjaMinigameSettings minigameSettings;

    public enum SliceableType
    {
        Regular = 0,
        Bomb = 1
    }

    public delegate void ObjectSlicedHandler(SliceableType slicedObjectType);

    /// <summary>
    /// Static, so one subscriber receives the slices of all instances along with the sliced type.
    /// </summary>
    public static event ObjectSlicedHandler ObjectSliced;

    private void Awake()
    {
        fpsCamera = Camera.main;

        Rigidbody = GetComponent<Rigidbody>();
        minigameSettings = Game.Configurations.Common.CookingNinja.MinigameSettings;

        if (sliceVFX == null)
            sliceVFX = new List<ParticleSystem>();
    }

    public void Init(CookingNinjaMinigameManager manager)
    {
        minigameManager = manager;

        if (type == SliceableType.Bomb)
        {
            fuseSoundResult = MasterAudio.PlaySound(FUSE_SOUND);
            // The delay shrinks as the speed multiplier grows with score. For example, a base
            // delay of 2 s at multiplier 1.25 gives 1.6 s.
            var fadeTime =
                minigameSettings.FuseSoundStartAfterSpawnDelay /
                minigameSettings.SliceablesSpeedMultiplierOverScore.Evaluate(minigameManager.CurrentScore);
            StartCoroutine(InvokeDelayed(FadeOutFuseSoundIfApplicable, fadeTime));
        }
    }

    private IEnumerator InvokeDelayed(Action action, float delay)
    {
        yield return new WaitForSeconds(delay);

        action?.Invoke();
    }

    private void OnDestroy()
    {
        MasterAudio.StopAllSoundsOfTransform(transform);
    }

    private void FadeOutFuseSoundIfApplicable()
    {
        // Both the play result and its variation are checked, since either may be null.
        if (fuseSoundResult != null && fuseSoundResult.ActingVariation != null)
        {
            var fadeTime = minigameSettings.FuseSoundFadeTime;
            fuseSoundResult.ActingVariation.FadeOutNow(fadeTime);
        }
    }

    public void Slice(Vector3 sliceDirection, float impactForceMagnitude, bool resetVelocityBeforeImpact)
    {
        if (sliced)
            return;

        // Normalized in place so the VFX orientation, the rotation and the torque cross product
        // all use a unit direction.
        sliceDirection.Normalize();

        PlayVFX(sliceDirection);

        // Bombs skip the rotation and fracture steps; the whole object is simply deactivated.
        switch (type)
        {
            case SliceableType.Regular:
                RotateToAlignCutWithDirection(sliceDirection);
                SwapObjectForFractured(sliceDirection, impactForceMagnitude, resetVelocityBeforeImpact);
                MasterAudio.PlaySoundAndForget(SLICE_SOUND,
                    minigameSettings.SliceSoundMultiplier);
                MasterAudio.PlaySoundAndForget(WHOOSH_SOUND,
                    minigameSettings.WhooshSoundMultiplier, null,
                    minigameSettings.WhooshSoundDelayWrtSlice);
                break;
            case SliceableType.Bomb:
                MasterAudio.StopAllOfSound(FUSE_SOUND);
                MasterAudio.PlaySoundAndForget(EXPLOSION_SOUND);
                gameObject.SetActive(false);
                break;
        }

        // Set after the type handling, so gravity on the pieces begins at the next physics step. A
        // deactivated bomb no longer runs FixedUpdate.
        sliced = true;
        ObjectSliced?.Invoke(type);
    }

    private void SwapObjectForFractured(Vector3 sliceDirection, float impactForceMagnitude = 0.0f,
        bool overwriteVelocityOnImpact = false)
    {
        var rigidbody = GetComponent<Rigidbody>();

        // The impulse divided by mass gives the change in velocity. For example, magnitude 10 on a
        // 2 kg body gives 5 units/s along the slash, which replaces the velocity when resetting or
        // is added to it otherwise.
        if (overwriteVelocityOnImpact)
            rigidbody.velocity = (sliceDirection.normalized * impactForceMagnitude) / rigidbody.mass;
        else
            rigidbody.velocity += (sliceDirection.normalized * impactForceMagnitude) / rigidbody.mass;

        wholeObject.SetActive(false);
        // Even-indexed pieces are pushed along the rotated plane normal and odd ones the opposite
        // way, so two pieces fly apart. Each piece inherits the whole body's velocity and spins
        // about the axis perpendicular to both the slash and its push.
        for (var i = 0; i < slices.Count; i++)
        {
            var side = transform.rotation *
                       (i % 2 == 0 ? slicePlaneNormal : -slicePlaneNormal);
            side = side.normalized;
            
            slices[i].velocity = rigidbody.velocity;
            slices[i].gameObject.SetActive(true);
            slices[i].AddForce(side * splitForceMagnitude);

            var torqueDirection = Vector3.Cross(sliceDirection, side);
            slices[i].AddTorque(torqueDirection.normalized * piecesTorqueMagnitude, ForceMode.Impulse);
        }
    }

    /// <summary>
    /// Resets the rotation, then turns the slice plane normal onto the axis perpendicular to both
    /// the slash and the camera-to-object line. This leaves the cut plane containing both the slash
    /// and the line of sight.
    /// </summary>
    private void RotateToAlignCutWithDirection(Vector3 sliceDirection)
    {
        transform.rotation = Quaternion.identity;

        var localRight =
            Vector3.Cross(sliceDirection, transform.position - fpsCamera.transform.position);
        var axisOfRotation = Vector3.Cross(slicePlaneNormal, localRight);
        var angle = Vector3.Angle(slicePlaneNormal, localRight);
        transform.Rotate(axisOfRotation, angle, Space.World);
    }

    private void FixedUpdate()
    {
        if (!sliced)
            return;

        // FakeGravity is applied as a plain force, so heavier pieces accelerate less.
        foreach (var rb in slices)
            rb.AddForce(CookingNinjaMinigameStrategy.FakeGravity);
    }

    private void PlayVFX(Vector3 forwardVectorForParticles)
    {
        if (sliceVFX.Count == 0)
            return;

        // The integer Range excludes its upper bound, so any entry can be picked and no index runs
        // past the end.
        var VFXPack = Instantiate(sliceVFX[UnityEngine.Random.Range(0, sliceVFX.Count)],
            transform.position, Quaternion.identity);

        VFXPack.transform.forward = forwardVectorForParticles;
        VFXPack.Play();
        // The instance is destroyed after one main-module duration, which ends looping effects at
        // that point.
        Destroy(VFXPack.gameObject, VFXPack.main.duration);
    }
}
