/*
 * Cuts and stirs ingredients inside a mixer's blade trigger. OnTriggerStay collects product parts
 * on the Ingredient layer while the mixer reports MixActive, and pushes their rigidbodies upward.
 * Update then may cut one random part and clears the list, so only parts seen since the previous
 * Update count.
 */
using UnityEngine;
using System.Collections.Generic;
using LanleTix;
using Shelter;
using System.Linq;
using DarkTonic.MasterAudio;

public class MixerBlades : MonoBehaviour {

    public GameObject mixerObject;
    private IProductPartMixer mixer;

    /// <summary>
    /// Looks up the mixer component on mixerObject on first use and caches it.
    /// </summary>
    private IProductPartMixer Mixer
    {
        get
        {
            if(mixer == null)
            {
                mixer = mixerObject.GetComponent<IProductPartMixer>();
            }
            return mixer;
        }
    }

    public float force;
    [Range(0f, 1f)]
    public float randomRate = 0.1f;

    public bool useBladesPosition;
    public bool useBladesNormal;

    public bool CutsStuff { get; private set; }

    public Transform customBladesPosition;
    private List<ProductPart> toCut = new List<ProductPart>();

    void Update ()
    {
        // True only if some part touched the blades since the previous Update.
        CutsStuff = toCut.Count > 0;

        // The chance is per frame, so cut attempts depend on frame rate: 0.1 at 60 frames per
        // second averages six a second.
        if(Random.value < randomRate)
        {
            if(toCut.Count > 0)
            {
                ProductPart randomPart = toCut.Where(p => p != null).RandomElement();
                if (randomPart != null)
                {
                    // Only parts marked to turn into fluid are cut.
                    if (randomPart.cutDestroyAndChangeToFluid)
                    {
                        Vector3 position = randomPart.transform.position;
                        Vector3 fxPosition = customBladesPosition != null? customBladesPosition.position : this.transform.position;

                        Vector3 directForce = Random.insideUnitSphere;
                        Vector3 fxForward = customBladesPosition != null ? customBladesPosition.forward : this.transform.forward;
                        randomPart.MixCut();
                    }
                }
            } 
        }
        // Cleared every frame; OnTriggerStay fills it again during physics steps.
        toCut.Clear();
	}

    void OnTriggerStay(Collider collider)
    {
        if (Mixer != null && collider.gameObject.layer == LayerMask.NameToLayer("Ingredient") && Mixer.MixActive)
        {
            MovablePhysics mp = MovableBackup.TryGetComponent<MovablePhysics>(collider.gameObject, true);
            if (mp != null)
            {
                if (mp.Movable as ProductPart != null)
                {
                    // Each part is kept once, so a part with several colliders is not weighted
                    // more in the random pick.
                    if (!toCut.Contains((ProductPart)mp.Movable))
                    {
                        toCut.Add((ProductPart)mp.Movable);
                    }
                }
            }

            if (collider.attachedRigidbody != null)
            {
                // Scaling by mass gives every ingredient the same upward acceleration.
                collider.attachedRigidbody.AddForce(Vector3.up * force * collider.attachedRigidbody.mass);
            }
        }
    }
}
