/*
 * Breakable balloon that reacts to collisions with rigidbodies. A hard enough hit plays the
 * explode sound, hides the target object and spawns particles. A softer hit only plays the hit
 * sound.
 */
using DarkTonic.MasterAudio;
using UnityEngine;
using LanleTix;
public class ExplodableBalloon : MonoBehaviour
{
    [SerializeField]
    private float MinimalNeededForce = 6;
    [SerializeField]
    private GameObject GameObjectToTurnOff;
    [SerializeField]
    private GameObject ParticlesToSpawn;


    void OnCollisionEnter(Collision collision)
    {
        // Static colliders have no rigidbody, so hits from them are ignored.
        if ( collision.rigidbody.IsNull() )
            return;

        // Relative speed times the other body's mass. For example, 2 m/s × 4 kg = 8, which is
        // above the default 6, so the balloon is destroyed.
        if ( collision.relativeVelocity.magnitude * collision.rigidbody.mass > MinimalNeededForce )
            DestroyBalloon();
        else
            MasterAudio.PlaySound("PaperLampHit");
    }
    
    private void DestroyBalloon()
    {
        // With no target set, the balloon hides its own object.
        if ( GameObjectToTurnOff.IsNull() )
            GameObjectToTurnOff = gameObject;

        MasterAudio.PlaySound3DAtTransformAndForget("PaperLampExplode", transform);
        GameObjectToTurnOff.gameObject.SetActive(false);

        Instantiate(ParticlesToSpawn, transform.position, transform.rotation);
    }
}
