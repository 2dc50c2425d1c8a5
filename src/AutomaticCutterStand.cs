/*
 * Runs an automatic cutter stand. Product parts whose own containment trigger enters the stand are
 * gathered, and Cut slices all of them through an AutomaticCutterCuttingController added at Awake,
 * then opens a 1.5 second cutting window. During that window the blocking collider is off,
 * arriving parts are sliced on entry, and pieces reported by OnCuttingProcessEnd are kept awake
 * every frame and frictionless. When the window closes, the collider returns, the pieces get their
 * default material back and the wake-up loop stops.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CS;
using DarkTonic.MasterAudio;
using UnityEngine;
using LanleTix;

public class AutomaticCutterStand : WorkStand
{
    /// <summary>
    /// Raised once per Cut, after the cutting window has been started.
    /// </summary>
    public Action WakeUpRemainingRigidbodies;
    
    [Header("Automatic cutter")]
    [SerializeField] private Collider colliderToDisable;
    [SerializeField] private PhysicMaterial noFrictionMaterial;
    [SerializeField] private string workingSound;
    
    private readonly WaitForSeconds colliderEnablingDelay = new WaitForSeconds(1.5f);
    
    [SerializeField] private List<ProductPart> productPartsInsideCutter = new List<ProductPart>();
    /// <summary>
    /// Holds the pieces produced in the current cutting window. They are not sliced again on entry,
    /// and they keep the frictionless material on exit until the window ends.
    /// </summary>
    [SerializeField] private List<ProductPart> recentlyCutProductParts = new List<ProductPart>();

    private bool isCuttingModeActive;

    private Coroutine cuttingActivityCoroutine;
    private Coroutine wakingUpRigidbodiesCoroutine;
    
    private AutomaticCutterCuttingController automaticCutterCuttingController;

    public override void Awake()
    {
        base.Awake();
        InitializeMembers();
        InitializeEvents();
    }

    void InitializeMembers()
    {
        // The controller is created at runtime rather than serialized, so InitializeEvents has to
        // run after this to subscribe to it.
        automaticCutterCuttingController = gameObject.AddComponent<AutomaticCutterCuttingController>();
    }

    void InitializeEvents()
    {
        automaticCutterCuttingController.OnCuttingProcessEnd += AutomaticCutterCuttingControllerOnCuttingProcessEnd;
    }

    private void AutomaticCutterCuttingControllerOnCuttingProcessEnd(List<ProductPart> productParts)
    {
        // Pieces from several slice results pile up within one window, and only
        // HandleCuttingActivityActivity clears them.
        recentlyCutProductParts.AddRange(productParts);

        if (wakingUpRigidbodiesCoroutine != null)
        {
            StopCoroutine(wakingUpRigidbodiesCoroutine);
        }

        // Restarting the coroutine keeps a single wake-up loop running, however many slices
        // finish.
        wakingUpRigidbodiesCoroutine = StartCoroutine(WakeUpRecentlyCutRigidbodies());
    }

    public void OnTriggerEnter(Collider other)
    {
        ProductPart productPart = other.gameObject.TryGetComponent<ProductPart>(true);
        // Only the part's own containment trigger counts, so a part with several colliders is
        // handled once per entry.
        if (productPart != null && productPart.PhysicsController.myContainsTrigger == other)
        {
            if (!productPartsInsideCutter.Contains(productPart))
            {
                // Inside the cutting window a new part is sliced at once instead of waiting for
                // the next Cut. Outside the window it is queued for the next Cut.
                if (isCuttingModeActive)
                {
                    if (!recentlyCutProductParts.Contains(productPart))
                    {
                        automaticCutterCuttingController.Slice(productPart);
                    }
                }
                else
                {
                    productPartsInsideCutter.Add(productPart);
                }
            }

            // Every matching part gets the frictionless material on entry, including pieces just
            // sliced, so parts slide freely inside the cutter.
            productPart.gameObject.ChangePhysicMaterialInAllCollidersOfObject(noFrictionMaterial);
        }
    }

    public void OnTriggerExit(Collider other)
    {
        ProductPart productPart = other.gameObject.TryGetComponent<ProductPart>(true);
        if (productPart != null && productPart.PhysicsController.myContainsTrigger == other)
        {
            productPartsInsideCutter.Remove(productPart);
            // Leaving the cutter detaches the part from its spawn point.
            productPart.OwnerSpawnPoint = null;
            
            if (!recentlyCutProductParts.Contains(productPart))
            {
                productPart.gameObject.ChangePhysicMaterialInAllCollidersOfObject(null);
            }
        }
    }

    public void Cut()
    {
        // Slicing iterates a copy, so any change to productPartsInsideCutter while a part is being
        // sliced cannot shift the loop.
        var productPartsCopy = new List<ProductPart>(productPartsInsideCutter);
        for (int i = 0; i < productPartsCopy.Count; i++)
        {
            automaticCutterCuttingController.Slice(productPartsCopy[i]);
        }

        productPartsInsideCutter.Clear();

        // A second Cut inside the window restarts the 1.5 second timer from zero.
        if (cuttingActivityCoroutine != null)
        {
            StopCoroutine(cuttingActivityCoroutine);
        }

        cuttingActivityCoroutine = StartCoroutine(HandleCuttingActivityActivity());
        
        WakeUpRemainingRigidbodies?.Invoke();

        if (!string.IsNullOrEmpty(workingSound))
        {
            MasterAudio.PlaySound3DAtTransformAndForget(workingSound, transform);
        }
    }

    IEnumerator WakeUpRecentlyCutRigidbodies()
    {
        // Runs every frame until HandleCuttingActivityActivity stops it. Waking sleeping bodies
        // keeps the cut pieces simulated for the whole window.
        while (true)
        {
            recentlyCutProductParts.RemoveAll((ProductPart p) => p.IsNull());
        
            for (int i = 0; i < recentlyCutProductParts.Count; i++)
            {
                for (int j = 0; j < recentlyCutProductParts[i].Rigidbodies.Count; j++)
                {
                    if (recentlyCutProductParts[i].Rigidbodies[j].IsSleeping())
                    {
                        recentlyCutProductParts[i].Rigidbodies[j].WakeUp();
                    }
                }
            }

            yield return null;
        }
    }
    
    IEnumerator HandleCuttingActivityActivity()
    {
        isCuttingModeActive = true;
        colliderToDisable.enabled = false;

        // Reuses the cached 1.5 second WaitForSeconds.
        yield return colliderEnablingDelay;

        colliderToDisable.enabled = true;
        isCuttingModeActive = false;
        
        // Destroyed pieces are dropped before their materials are reset.
        recentlyCutProductParts.RemoveAll((ProductPart p) => p.IsNull());

        for (int i = 0; i < recentlyCutProductParts.Count; i++)
        {
            recentlyCutProductParts[i].gameObject.ChangePhysicMaterialInAllCollidersOfObject(null);
        }
        
        recentlyCutProductParts.Clear();

        // If a new Cut restarted the window before this point, this cleanup waits until the new
        // window ends.
        if (wakingUpRigidbodiesCoroutine != null)
        {
            StopCoroutine(wakingUpRigidbodiesCoroutine);
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        DeinitializeEvents();
    }

    void DeinitializeEvents()
    {
        // Removes the handler added in InitializeEvents.
        automaticCutterCuttingController.OnCuttingProcessEnd -= AutomaticCutterCuttingControllerOnCuttingProcessEnd;
    }
}
