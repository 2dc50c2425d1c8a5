/*
 * Drives an infinite product while it pours. On each unpaused frame where AddingStart holds,
 * ChangeTransmissionRate turns the tilt angle into a per-sphere quantity for
 * virtualProductTransporter and into the pitch of the pouring sound. On the first frame after
 * pouring stops, every sound on the transform is stopped. A throw impact breaks the object and
 * leaves a stain through ProcessCollision, unless the UnbreakableBottles perk is unlocked. Its
 * mass is its quantity.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class InfiniteFluidProduct : InfiniteProduct, ICollisionSoundable
{
    [SerializeField] private string collisionSound;
    [SerializeField] private string customPutDownSound;

    [SerializeField]
    private bool isCarton;

    [SerializeField]
    private bool isFlourBag;

    [SerializeField] float pouringSoundActivateAngle = 84f;

    [SerializeField] private string customPuringSound;

    public bool IsCarton => isCarton;

    public bool IsFlourBag => isFlourBag;

    public string CustomPutDownSound => customPutDownSound;

    [Header("[ Debug View ]")]
    [SerializeField]
    private float currentAngleMonitor;

    public string GetCollisionSoundName => collisionSound;

    private bool PreviousAddingStart { get; set; }

    public override float GetMass() => stats.quantity;

    protected override void Start()
    {
        base.Start();
        seasoningSoundIsBlocked = true;
    }

    public override void Update()
    {
        // Returning here also skips base.Update, so nothing in the product advances while paused.
        if(GameManager.Paused) return;
        
        base.Update();

        if(AddingStart)
            ChangeTransmissionRate();
        else if(PreviousAddingStart)
            CleanupAfterAdding();

        // Stored for the next frame, so the cleanup runs once, on the step from pouring to not
        // pouring.
        PreviousAddingStart = AddingStart;
    }

    protected override void OnDestroy()
    {
        MasterAudio.StopSoundGroupOfTransform(transform, "BottlePuring");
        base.OnDestroy();
    }

    public virtual void ChangeTransmissionRate()
    {
        if (virtualProductTransporter == null) return;
        // The angle is 0 when the top points straight down and 180 when upright; every threshold
        // below compares against it.
        float a = Vector3.Angle(transform.up, Vector3.down);
        currentAngleMonitor = a;
        if(a < pouringSoundActivateAngle && stats.quantity > 0) //While empty bottle (can't pour anymore) there is no sound
        {
            MasterAudio.PlaySound3DAtTransformAndForget(string.IsNullOrEmpty(customPuringSound) ? "BottlePuring" : customPuringSound, transform);
        }
        else
        {
            MasterAudio.StopAllSoundsOfTransform(transform);
        }
        
        // Near horizontal the amount stays small: the lerp from max to min at a/90 is halved, then
        // capped at a third of max. Above 90 Lerp clamps t to 1, so the result is min.
        if(a > 76f)
        {
            virtualProductTransporter.ChangeQuantityPerSphere
                (Mathf.Clamp(Mathf.Lerp(maxQuantityPerSphere, minQuantityPerSphere, a / 90f) / 2f,
                                                minQuantityPerSphere, maxQuantityPerSphere / 3f));
            MasterAudio.ChangeVariationPitch(string.IsNullOrEmpty(customPuringSound) ? "BottlePuring" : customPuringSound, true,
                                             "SFX_Bottle_Pouring", 0.7f);
        }
        else
        {
            // The amount rises with tilt: t = (90-a)^2/1600, so a = 76 gives 0.1225 of the way
            // from min to max, and a = 50 reaches max. Lerp clamps any steeper angle to max. The
            // pitch is 0.7 plus quantityPerSphere/200.
            float quantityPerSphere = Mathf.Lerp(minQuantityPerSphere, maxQuantityPerSphere, Mathf.Pow(90f - a, 2f) / Mathf.Pow(40f, 2f));
            MasterAudio.ChangeVariationPitch(string.IsNullOrEmpty(customPuringSound) ? "BottlePuring" : customPuringSound, true,
                                             "SFX_Bottle_Pouring", 0.7f+(float)(quantityPerSphere / 200f));
            virtualProductTransporter.ChangeQuantityPerSphere(Mathf.Clamp(quantityPerSphere, minQuantityPerSphere, maxQuantityPerSphere));
            
        }
    }

    public override void OnThrowCollision(Collision collision)
    {
        if (PhysicsController.CanBreak && !IsMoving)
        {
            if(SkillSystem.TryGetPerkStatic(out UnbreakableBottles unbreakable))
            {
                if(unbreakable.IsUnlock)
                {
                    return;
                }
            }
            // Pouring is ended before the bottle breaks.
            EndAdd();
            ContactPoint contact = collision.contacts[0];
            ProcessCollision(contact.point, contact.normal);
            PhysicsController.Break(collisionSound, 3f);
        }
    }

    public override void ProcessCollision(Vector3 contactPoint, Vector3 normal)
    {
        if (VFXController == null)
            VFXController = QualityManager.Me.GetVFX(VFXParticleType);
        Brush cacheBrush = VFXController.GetParticleSystem().GetComponentInChildren<Brush>();
        // The stain is placed 0.15 units out along the surface normal and aimed back into the
        // surface; an empty product leaves none.
        if (Quantity > 0)
            PaintManager.Me.CreateStainParticles(contactPoint + normal * 0.15f, normal * -1, cacheBrush.Data, ParticlesType.Fluid, false);
    }

    private void CleanupAfterAdding()
    {
        MasterAudio.StopAllSoundsOfTransform(transform);
    }
}
