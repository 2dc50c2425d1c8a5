/*
 * Makes a light fall after four strong hits and shakes it on the first three. A Locked countdown
 * that starts at 2 seconds throttles triggers. Each accepted contact compares the other body's
 * speed times mass with forceToBreak. Destruct plays a sound and starts a coroutine that tilts and
 * slides the light with a quadratic ramp until it has moved targetSlipDistance. The coroutine then
 * breaks the linked televisions, marks the light broken and plays a copy of the particle effect.
 * Repair and clearing Broken put the light back at the pose taken in Start; saves restore the pose
 * only for broken lights.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
[RequireComponent(typeof(Rigidbody))]
public class LightDestruction : DestructibleComponent, IDestructible, ISaveable
{
    public static List<LightDestruction> Lights = new List<LightDestruction>();

    public int IdentifcationNumber = 3000;

    private bool broken;

    public bool RandomFallDirection = true;

    public TVDestruction[] TelevisonToDestroy;

    /// <summary>
    /// new hides an inherited member of the same name; this field is the template copied for each
    /// break effect.
    /// </summary>
    public new ParticleSystem particles;

    /// <summary>
    /// Starts at 2, so contacts in the first two seconds after spawn are ignored; each accepted
    /// contact then sets it to 1.
    /// </summary>
    private float Locked = 2f;

    public float forceToBreak = 4f;
    public Vector3 DirectionRotate = Vector3.up;
    public Vector3 DirectionTranslate = Vector3.down;

    public float fallSpeed = 10f;
    public float rotateSpeed = 10f;

    /// <summary>
    /// Distance from the fall's starting point at which the fall coroutine stops moving the light.
    /// </summary>
    public float targetSlipDistance = 3f;

    public float ShakeTime = 0.2f;

    /// <summary>
    /// Pose captured in Start and put back by repair and by clearing Broken.
    /// </summary>
    public Quaternion startRotation;
    public Vector3 startPosition;

    public Transform repairIconPlace;
    private float repairTime = 0.05f;
    private int HitCount = 0;
    public const int Price = 25;


    #region IDestructible

    public bool Broken
    {
        get { return broken; }
        set
        {
            // Clearing the flag resets the hit count and snaps the light back to its start pose;
            // setting it true only stores the flag.
            if (!value)
            {
                HitCount = 0;
                transform.rotation = startRotation;
                transform.position = startPosition;
            }

            broken = value;
        }
    }

    public int BreakableID => IdentifcationNumber;

    public bool Breakable => true;

    public bool Empty => true;
    public float Condition { get; set; }

    public bool DuringRepairSelf { get; set; }

    public bool DuringRepair { get; set; }

    public bool Disabled { get; set; }

    /// <summary>
    /// Both icon hinges return repairIconPlace, and assignments to them are ignored.
    /// </summary>
    public Transform DefaultIconHinge
    {
        get => repairIconPlace;
        set { }
    }

    public Transform RepairIconHinge
    {
        get => repairIconPlace;

        set { }
    }

    public bool SaveInDefaultSave => true;
    public int SavePriority => 209;

    #endregion

    protected override void Awake()
    {
        base.Awake();

        Game.SaveLoadManager.RegisterToSave(this);
    }

    void Start()
    {
        Condition = 1;

        // Listing happens in Start, so AfterLoad can only find a light whose Start has run.
        if (enabled)
            Lights.Add(this);
        startRotation = transform.rotation;
        startPosition = transform.position;

        // Random.Range(0, 2) gives 0 or 1, so the z part of DirectionRotate keeps or flips its
        // sign with even odds.
        if (RandomFallDirection)
            DirectionRotate.z *= UnityEngine.Random.Range(0, 2) == 0 ? 1 : -1;
    }

    void Update()
    {
        if (Locked > 0)
            Locked -= Time.deltaTime;
    }

    private void OnDestroy()
    {
        Lights.Remove(this);
        Game.SaveLoadManager.UnregisterFromSave(this);
    }

    private void OnTriggerEnter(Collider other)
    {
        if (Locked > 0) return;
        if (!enabled || Broken)
            return;

        // Any contact that passes the checks starts a one-second pause, even one without a
        // Rigidbody.
        Locked = 1;

        var otherRgb = other.gameObject.GetComponent<Rigidbody>();

        if (otherRgb == null)
            otherRgb = other.gameObject.GetComponentInChildren<Rigidbody>();

        if (otherRgb == null)
            otherRgb = other.gameObject.GetComponentInParent<Rigidbody>();

        if (otherRgb != null)
            RecalculateForce(otherRgb);
    }

    public void RecalculateForce(Rigidbody other)
    {
        var force = Mathf.Abs(other.velocity.magnitude * other.mass);

        if (force > forceToBreak)
        {
            HitCount++;

            // Three strong hits shake the light and the fourth calls Destruct. With forceToBreak
            // 4, a 2 kg body at 2.1 m/s gives 4.2 and counts.
            if (HitCount == 4)
            {
                Destruct();
                return;
            }


            StartCoroutine(Shaking());
        }
    }

    public void Destruct()
    {
        // Returns once a fall has completed, because broken is set only at the end of
        // RotateAndMove.
        if (broken)
            return;
        Condition = 0;
        MasterAudio.PlaySound3DAtTransform("moduleFall", transform);
        StartCoroutine(RotateAndMove());
    }

    private IEnumerator RotateAndMove()
    {
        // A local starting point, separate from the startPosition field, measures only this fall.
        Vector3 startPosition = transform.position;
        var time = 0f;
        while (Vector3.Distance(startPosition, transform.position) < targetSlipDistance)
        {
            // r is time squared, so motion starts at zero and speeds up. At 1 s, with rotateSpeed
            // and fallSpeed at 10, each frame turns 0.25 times DirectionRotate degrees and moves
            // 0.25 units along DirectionTranslate, both in local space.
            var r = Mathf.Pow(time, 2);

            transform.Rotate(DirectionRotate * rotateSpeed / 40 * r);
            transform.Translate(DirectionTranslate * fallSpeed / 40 * r);

            time += Time.deltaTime;
            yield return null;
        }

        // Null entries in TelevisonToDestroy are skipped.
        foreach (var d in TelevisonToDestroy)
        {
            if (d != null)
            {
                d.Set(true);
                d.Set(true);
            }
        }

        broken = true;

        // Explosion of force 10 centred at world point (0, -1, 0) with radius 4; a body outside
        // that radius gets no push.
        GetComponent<Rigidbody>().AddExplosionForce(10, Vector3.down, 4);
        var effect = Instantiate(particles, particles.transform.parent);
        effect.gameObject.SetActive(true);
        // A copy of the particle object plays and removes itself, so the original stays for
        // later breaks.
        effect.gameObject.AddComponent<AutoDestroy>();
        effect.Play();
    }

    private IEnumerator Shaking()
    {
        float timing = 0;
        int countOfStep = 1;
        int direction = UnityEngine.Random.Range(0, 2) * 2 - 1;
        float step = 0.01f;
        while (timing < ShakeTime)
        {
            Debug.Log("Shake shake shake");
            timing += Time.deltaTime;
            if (countOfStep > 0)
            {
                countOfStep--;
                transform.Translate(Vector3.up * step * direction);
                step *= 0.95f;
            }
            else
            {
                direction = -direction;
                countOfStep = UnityEngine.Random.Range(1, 3);
            }

            yield return null;
        }
    }

    /// <summary>
    /// Every light takes a fixed 0.05 seconds to repair and costs the constant Price of 25.
    /// </summary>
    public float GetTimeToRepair()
    {
        return repairTime;
    }

    public float GetRepairPrice()
    {
        return Price;
    }

    public override void OnRepairStart()
    {
        // After the base class handling, the pose from Start is put back as soon as repair begins.
        base.OnRepairStart();

        transform.position = startPosition;
        transform.rotation = startRotation;
    }

    #region ISaveable

    public ISavePack SaveYourself()
    {
        return new LightDestructionSave
        {
            id = BreakableID,
            isBroken = Broken,
            position = transform.position,
            rotation = transform.rotation.eulerAngles
        };
    }

    public class LightDestructionSave : ISavePack
    {
        public bool isBroken;
        public int id;

        [SerializeField]
        public Vector3 position;
        [SerializeField]
        public Vector3 rotation;

        public void AfterLoad()
        {
            // Takes the first listed light with this BreakableID.
            var light = Lights.Find(fn => fn.BreakableID == id);

            if (light != null && isBroken)
            {
                // Only isBroken records set the pose and the broken flag.
                light.Broken = true;
                light.Condition = 0;
                light.transform.position = position;
                // Rotation is stored as Euler angles and rebuilt with Quaternion.Euler.
                light.transform.rotation = Quaternion.Euler(rotation);
            }
        }

        public void BeforeSave()
        {
        }

        public bool BinaryData(out int id, out byte[] data)
        {
            // No binary payload: it returns false with null data.
            data = null;
            id = int.MinValue;
            return false;
        }

        public void DeserializeBinary(Dictionary<int, byte[]> data)
        {
        }
    }

    #endregion
}
