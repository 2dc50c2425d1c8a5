/*
 * Sprinkler that registers with FireManager, plays its particles and sound, and enables its box
 * colliders while active so that fire checkers entering them are put out. ActivateSprinkler can
 * start a countdown coroutine that calls DeactivateSprinkler when it runs out, and disabling the
 * object deactivates it at once. SaveYourself packs its id, active flag and remaining time into a
 * FireStopSave.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LanleTix;


public class FireSprinkler : MonoBehaviour
{
    public int id;
    
    #region particles

    /// <summary>
    /// Seconds left in the current countdown, read by SaveYourself.
    /// </summary>
    float remainingTime = 0;
    Coroutine stopRoutine;

    public ParticleSystem particles;
    private List<BoxCollider> boxColiders;

    private const int defaultLayerIndex = 8;
    private const int usingLayerIndex = 0;
    public bool SprinklerActive { get; set; }
    /// <summary>
    /// On first access, collects box colliders from this object and its children.
    /// </summary>
    public List<BoxCollider> BoxColliders
    {
        get
        {
            if (boxColiders == null)
            {
                boxColiders = GetComponentsInChildren<BoxCollider>().ToList();
            }

            return boxColiders;
        }
    }

    #endregion

    void Start () 
    {
        TemporalSingleton<FireManager>.Me.Register(this);
        // Replaces that cache with the colliders on this object alone, so after Start the property
        // returns only those.
        boxColiders = GetComponents<BoxCollider>().ToList();
    }

    void OnDestroy()
    {
        if (TemporalSingleton<FireManager>.Me != null)
        {
            TemporalSingleton<FireManager>.Me.Unregister(this);
        }
    }

    void OnTriggerEnter(Collider other)
    {
        // Only trigger colliders react. If one carries a ThermalAreaChecker, that checker is told
        // to stop its fire.
        if (other.isTrigger)
        {
            other?.gameObject.GetComponent<ThermalAreaChecker>()?.StopFire();
        }
    }

    private void OnDisable()
    {
        this.DeactivateSprinkler();
    }

    public void ActivateSprinkler(float time = 0)
    {
        this.SprinklerActive = true;
         
        // Colliders are enabled only when particles are assigned. Without particles, the sprinkler
        // is flagged active but its colliders stay off.
        if (particles != null)
        {
            particles.Play();
            DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtTransformAndForget("Sprinklers", this.transform);

            foreach (var box in this.BoxColliders)
            {
                box.enabled = true;
            }
        }
        else 
        {
            Debug.LogWarning("No particles assigned");
        }

        // Cancels any earlier countdown, so a repeated call restarts the timer instead of running
        // two.
        if (stopRoutine != null)
        {
            StopCoroutine(stopRoutine);
            stopRoutine = null;
        }

        // A time of 0 or less leaves the sprinkler on until DeactivateSprinkler is called.
        if (time > 0f)
        {
            stopRoutine = StartCoroutine(StopSprinkler(time));
        }
    }
    
    public void DeactivateSprinkler()
    {
        this.SprinklerActive = false;

        if (stopRoutine != null)
        {
            StopCoroutine(stopRoutine);
            stopRoutine = null;
        }
        
        if (particles != null)
        {
            particles.Stop();
            DarkTonic.MasterAudio.MasterAudio.FadeOutSoundGroupOfTransform(this.transform, "Sprinklers");
        }
        else if (particles == null)
        {
            Debug.LogWarning("No particles assigned");
        }

        // Colliders are disabled whether or not particles are assigned.
        foreach (var box in this.BoxColliders)
        {
            box.enabled = false;
        }
    }

    IEnumerator StopSprinkler(float time)
    {
        // Waits one frame before the count starts.
        yield return null;
        remainingTime = time;

        while (remainingTime > 0)
        {
            // Uses scaled Time.deltaTime, so the count pauses while timeScale is 0. At 60 fps, 10
            // s takes about 600 frames.
            remainingTime -= Time.deltaTime;
            yield return null;
        }

        // Cleared first so DeactivateSprinkler does not try to stop the coroutine that is running
        // this code.
        stopRoutine = null;
        
        DeactivateSprinkler();
    }

    public ISavePack SaveYourself()
    {
        return new FireStopSave()
        {
            id = id,
            active = SprinklerActive,
            time = remainingTime,
        };
    }

    public class FireStopSave : ISavePack
    {
        public int id;
        public bool active;
        public float time;

        public void AfterLoad()
        {
        }

        public void BeforeSave()
        {
        }

        /// <summary>
        /// Returns false with no binary payload, so the pack carries only its three fields.
        /// </summary>
        public bool BinaryData(out int id, out byte[] data)
        {
            data = null;
            id = int.MinValue;
            return false;
        }

        public void DeserializeBinary(Dictionary<int, byte[]> data)
        {
        }
    }
}
