/*
 * Breaks a lamp when a rigidbody hits it hard enough: it plays an explosion sound, hides an object
 * and spawns particles, while lighter hits only play a hit sound. Breaking is blocked for two
 * seconds after each enable.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class LampDestruction : MonoBehaviour {

    public Light LampLight;
    public GameObject GameObjectToTurnOff;
    public GameObject ParticleSpawnPoint;
    public GameObject ParticlesToSpawn;
    public float MinimalNeededForce = 4;

	void OnCollisionEnter(Collision collision)
    {
        if(collision.rigidbody == null)
            return;

        // Hit strength is relative speed times the other body's mass; 2 kg at 3 m/s gives 6, above
        // the default 4, so the lamp breaks.
        if (collision.relativeVelocity.magnitude*collision.rigidbody.mass > MinimalNeededForce)
        {
            DestroyLamp();
        }
        else
        {
            MasterAudio.PlaySound("PaperLampHit");
        }
        
    }

    void Update()
    {
        if (blockDestroyTimer >= 0)
        {
            blockDestroyTimer -= Time.deltaTime;
        }
    }

    private const float blockTimer = 2f;
    private float blockDestroyTimer;

    void OnEnable()
    {
        // For 2 seconds after enabling, DestroyLamp returns early, so a hard hit then plays no
        // sound at all.
        blockDestroyTimer = blockTimer;
    }

    void DestroyLamp()
    {
        if(blockDestroyTimer >= 0)
            return;

        // Without assignments, the lamp hides its own object and spawns particles at its light.
        if (GameObjectToTurnOff == null)
        {
            GameObjectToTurnOff = this.gameObject;
        }
        if(ParticleSpawnPoint == null)
        {
            ParticleSpawnPoint = LampLight.gameObject;
        }

        MasterAudio.PlaySound3DAtTransformAndForget("PaperLampExplode", this.transform);
        GameObjectToTurnOff.gameObject.SetActive(false);
        Instantiate(ParticlesToSpawn, ParticleSpawnPoint.transform.position, ParticleSpawnPoint.transform.rotation);
    }
}
