/*
 * Gives leftover pieces a push when the cutter runs. Rigidbodies entering this trigger are
 * collected, and when the AutomaticCutterStand raises WakeUpRemainingRigidbodies, a coroutine
 * swaps their colliders to a frictionless material and applies a torque. It restores the default
 * material 1.5 seconds later. Trigger enter and exit keep the list current, so only bodies inside
 * at that moment get the push.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LanleTix;

public class AutomaticCutterRigidbodyHelper : MonoBehaviour
{
    [SerializeField] private List<Rigidbody> rigidbodies = new List<Rigidbody>();
    [SerializeField] private AutomaticCutterStand standParent;
    [SerializeField] private float torqueValue;
    [SerializeField] private ForceMode forceMode;
    [SerializeField] private PhysicMaterial noFrictionMaterial;
    
    private Coroutine wakingUpCoroutine;
    
    private void Awake()
    {
        // The handler is subscribed here, so standParent has to be assigned in the inspector
        // before Awake runs.
        standParent.WakeUpRemainingRigidbodies += OnWakeUpRigidbodies;
    }

    private void OnTriggerEnter(Collider other)
    {
        // The Contains check keeps a body that has several colliders from being listed more than
        // once.
        if (other.attachedRigidbody != null && !rigidbodies.Contains(other.attachedRigidbody))
        {
            rigidbodies.Add(other.attachedRigidbody);
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.attachedRigidbody != null)
        {
            rigidbodies.Remove(other.attachedRigidbody);
        }
    }
    
    private void OnWakeUpRigidbodies()
    {
        // A new wake-up stops any run still waiting, and the newer run is the one that restores
        // the materials.
        if (wakingUpCoroutine != null)
        {
            StopCoroutine(wakingUpCoroutine);
        }

        wakingUpCoroutine = StartCoroutine(RotateRemainingRigidbodies());
    }

    private IEnumerator RotateRemainingRigidbodies()
    {
        rigidbodies.RemoveAll((Rigidbody r) => r.IsNull());

        for (int i = 0; i < rigidbodies.Count; i++)
        {
            rigidbodies[i].gameObject.ChangePhysicMaterialInAllCollidersOfObject(noFrictionMaterial);
            // Torque goes about the body's local X axis and is scaled by the deltaTime of the
            // single frame in which it is applied.
            rigidbodies[i].AddRelativeTorque(torqueValue * Time.deltaTime, 0.0f, 0.0f, forceMode);
        }
        
        yield return new WaitForSeconds(1.5f);
        
        // Bodies destroyed during the wait are pruned again before their materials are restored.
        rigidbodies.RemoveAll((Rigidbody r) => r.IsNull());

        for (int i = 0; i < rigidbodies.Count; i++)
        {
            rigidbodies[i].gameObject.ChangePhysicMaterialInAllCollidersOfObject(null);
        }
    }
}
