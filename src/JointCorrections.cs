/*
 * Keeps a chain of rigidbody bones from stretching apart. Awake gathers the bones in the order the
 * child rigidbodies are found, caps their velocities and records each neighbour distance from the
 * starting pose. Start stops neighbouring colliders from hitting each other. Each LateUpdate pulls
 * any bone that has drifted too far back toward the next bone. Bones is the shared order: index i
 * is always measured against i + 1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;

public class JointCorrections : MonoBehaviour
{
    public const string PredictCollision = "PredictCollision";
    public const float SleepTreshold = 0.2f;
    public List<GameObject> Bones = new List<GameObject>();
    public List<Rigidbody> BonesRigidbodies = new List<Rigidbody>();

    [SerializeField] private List<Collider> _bonesColliders;
    public float ForceToCorrect = 75;
    public float[] Force;
    public bool IsSet = false;
    private float[] StartDistances;
    private float sleepTimer;

    [ContextMenu("Set bones to joint corrections")]
    private void SetBones()
    {
        Bones.Clear();
        // GetComponentsInChildren also returns this object's own rigidbody. Bodies on the
        // PredictCollision layer are left out of the chain.
        foreach (Rigidbody VARIABLE in GetComponentsInChildren<Rigidbody>().Where(value => value.gameObject.layer != LayerMask.NameToLayer(PredictCollision)))
        {
            Bones.Add(VARIABLE.gameObject);
        }
    }

    void Awake()
    {
        // Bones must be filled before colliders and rigidbodies are gathered, and before distances
        // are measured, so every list follows the same chain.
        SetBones();
        foreach (GameObject VARIABLE in Bones)
        {
            if (VARIABLE != null)
            {
                Collider col = VARIABLE.GetComponentInChildren<Collider>();
                if (col != null && !_bonesColliders.Contains(col))
                {
                    _bonesColliders.Add(col);
                }

                Rigidbody rg = VARIABLE.GetComponent<Rigidbody>();

                if (rg != null)
                {
                    if (!BonesRigidbodies.Contains(rg))
                    {
                        BonesRigidbodies.Add(rg);
                    }
                    // These limits are in units per second. A stretched joint then recovers gently
                    // instead of spinning or being pushed out of contact fast.
                    rg.maxAngularVelocity = 0.5f;
                    rg.maxDepenetrationVelocity = 0.5f;
                }
            }
        }

        SetStartDistances();
    }

    void Start()
    {
        if (_bonesColliders.Count > 1)
        {
            // Only pairs next to each other in list order are ignored. With three colliders, 0 and
            // 2 can still collide.
            for (int i = 1; i < _bonesColliders.Count; i++)
            {
                Physics.IgnoreCollision(_bonesColliders[i - 1], _bonesColliders[i]);
            }
        }

        BonesRigidbodies.ForEach(value => value.sleepThreshold = SleepTreshold);
    }

    [ContextMenu("Set start distances")]
    public void SetStartDistances()
    {
        StartDistances = new float[Bones.Count];
        // The last slot stays 0 because the last bone has no next bone. It is never read, since
        // the loops stop at Count - 2.
        for (int i = 0; i < Bones.Count - 1; i++)
        {
            StartDistances[i] = Vector3.Distance(Bones[i].transform.position, Bones[i + 1].transform.position);
        }

        IsSet = true;
    }

    private bool DistanceIsCorrect(int i)
    {
        try
        {
            var x1 = Bones[i].transform.position;
        }
        catch
        {
            Debug.LogError("Joint correction I: " + i);
        }
        try
        {
            var x2 = Bones[i + 1].transform.position;
        }
        catch
        {
            Debug.LogError("Joint correction I1: " + (i + 1));
        }

        try
        {
            var x3 = StartDistances[i];
        }
        catch
        {
            Debug.LogError("Joint correction Distance: " + i);
        }

        try
        {
            // Only stretching counts as wrong; a pair closer than its start distance passes. Any
            // exception here also gives false.
            if (Vector3.Distance(Bones[i].transform.position, Bones[i + 1].transform.position) > StartDistances[i])
            {
                return false;
            }
        }
        catch
        {
           return false;
        }

        return true;
    }

    void LateUpdate()
    {
        if (!IsSet)
        {
            return;
        }

        // The walk runs from the end of the chain toward the start. Each bone moves toward a
        // neighbour that has already been corrected, so one pass settles the whole chain.
        for (int i = Bones.Count - 2; i >= 0; i--)
        {
            if (!DistanceIsCorrect(i))
            {
                Vector3 directionToCorrentDistance = Bones[i].transform.position - Bones[i + 1].transform.position;
                directionToCorrentDistance = directionToCorrentDistance.normalized;
                // This keeps the direction and clamps the length. If the start distance is 0.5 and
                // the bones are now 0.8 apart, bone i is placed 0.5 from bone i + 1 along the same
                // line.
                Bones[i].transform.position = Bones[i + 1].transform.position + directionToCorrentDistance * StartDistances[i];
            }
        }
    }

    public void SetKinematic(bool value)
    {
        foreach (Rigidbody VARIABLE in BonesRigidbodies)
        {
            VARIABLE.isKinematic = value;
        }
    }

    public void WakeUpWhenIsSleeping(float value = -1)
    {
        sleepTimer = 0;
        // This tweens sleepTimer from 0 to 1 over one second. On each tween update it wakes any
        // sleeping bone, so the chain stays awake for about a second.
        DOTween.To(()=>sleepTimer, x=>
        {
            sleepTimer = x;
            foreach (Rigidbody VARIABLE in BonesRigidbodies)
            {
                if (VARIABLE.IsSleeping())
                {
                    VARIABLE.WakeUp();
                }
            }
        },1, 1);
    }
}
