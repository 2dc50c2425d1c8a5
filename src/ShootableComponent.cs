/*
 * Base for objects that react to gunshots. Awake looks up the configured impact data for the
 * inspector surface type. GetShot then plays that surface's sound at this transform and, if
 * createDecal is set, spawns its particle prefab at the hit. Subclasses call base.GetShot first,
 * add their own reaction, and share the static OnShot event.
 */
using System.Linq;
using Configuration;
using UnityEngine;

public class ShootableComponent : MonoBehaviour, IShootable
{
    public enum SurfaceType
    {
        Invalid,
        Concrete,
        Wood,
        Metal,
        Sand,
        Rock,
        None
    }

    [SerializeField]
    private SurfaceType surfaceType;

    [SerializeField]
    private float forceToAdd = 100f;

    public float ForceToAdd => forceToAdd;

    [SerializeField]
    private bool createDecal = true;
    /// <summary>
    /// Static, so one delegate is shared by every instance and subclass.
    /// </summary>
    protected static System.Action OnShot;

    [SerializeField]
    private bool blockPiercingShots = false;

    private ShelterImpactParticlesConfigurationNode.SurfaceDataCell surfaceDataCell;

    private GameObject particleType;
    private GameObject decalType;

    public bool BlockPiercingShots()
    {
        return blockPiercingShots;
    }

    private void Awake()
    {
        // None opts out: no lookup happens, and GetShot returns early.
        if (surfaceType is SurfaceType.None)
        {
            return;
        }

        // Takes the first cell whose SurfaceType matches; any null link in the configuration chain
        // yields null.
        surfaceDataCell = Game.Configurations?.Shelter?.ImpactParticles?.SurfaceDataCells?.FirstOrDefault(x => x.SurfaceType == surfaceType);

        if (surfaceDataCell is null)
        {
            Debug.LogError(
                "There was no matching surface data in configuration, early return",
                this);
            return;
        }

        particleType = surfaceDataCell.TargetParticles;
        decalType = surfaceDataCell.TargetDecal;
    }

    public virtual void GetShot(RaycastHit hitPoint, float damage)
    {
        if (surfaceType == SurfaceType.None)
        {
            return;
        }

        if (surfaceDataCell == null)
        {
            Debug.LogError("There was no matching surface data in configuration, early return", this);
            return;
        }

        PlaySound();

        if (createDecal)
        {
            ProcessShotVisuals(hitPoint);
        }
    }

    private void ProcessShotVisuals(RaycastHit hitPoint)
    {
        // Rotates the prefab's up axis onto the surface normal and parents it to the hit collider,
        // so it moves with it.
        Quaternion targetRotation = Quaternion.FromToRotation(Vector3.up, hitPoint.normal);
        GameObject particle = Instantiate(particleType, hitPoint.point, targetRotation);
        particle.transform.SetParent(hitPoint.collider.transform);
    }

    private void PlaySound()
    {
        DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtTransformAndForget(surfaceDataCell.SoundName, transform);
    }
}
