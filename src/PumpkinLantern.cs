/*
 * Runs a carryable pumpkin lantern that holds at most one candle in a spawn point and has a cover
 * that opens and closes, animated by PumpkinLanternVisualController. CurrentCoverState is the
 * shared state: the public open and close calls set the transient Opening or Closing state, and
 * the visual controller's finish callback sets the end state and turns the candle's light on or
 * off. Attaching or detaching while the cover is closed or moving is deferred by coroutines. Each
 * frame they poll the state until the cover is Opened, then retry the call and, on some routes,
 * close the cover again. Spawn point events keep candle physics and the emissive materials in step
 * with whatever is registered.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LanleTix;

public class PumpkinLantern : DummyMovable
{
    public enum CoverState
    {
        Closed,
        Closing,
        Opening,
        Opened
    }
    
    [Header("[ References ]")]
    [SerializeField] private PumpkinLanternVisualController visualController;
    [SerializeField] private DummySpawnPoint candleSpawnPoint;
    [SerializeField] private Transform candlePositionTransform;
    [SerializeField] private Material litCandleAttachedEmissiveMaterial;
    [SerializeField] private Material normalEmissiveMaterial;
    [SerializeField] private List<Renderer> renderersToChangeMaterial;
    
    private PumpkinLanternVisualController VisualController => visualController;
    private DummySpawnPoint CandleSpawnPoint => candleSpawnPoint;
    private Transform CandlePositionTransform => candlePositionTransform;
    private Material LitCandleAttachedEmissiveMaterial => litCandleAttachedEmissiveMaterial;
    private Material NormalEmissiveMaterial => normalEmissiveMaterial;
    private List<Renderer> RenderersToChangeMaterial => renderersToChangeMaterial;
    
    public CoverState CurrentCoverState { get; private set; }
    /// <summary>
    /// True only for the two transient states; every open and close entry point bails out while it
    /// holds, so a second request during an animation is dropped rather than queued.
    /// </summary>
    public bool IsCoverAnimating => CurrentCoverState == CoverState.Opening ||
                                    CurrentCoverState == CoverState.Closing;

    /// <summary>
    /// Read live from the spawn point on each access; null when the spawn point holds nothing or
    /// holds something that is not a Candle.
    /// </summary>
    public Candle AttachedCandle => CandleSpawnPoint.spawn as Candle;
    /// <summary>
    /// Captured when a candle registers, so the detach move's finish callback can still reach that
    /// candle after the spawn point has let it go.
    /// </summary>
    public Candle LastAttachedCandle { get; private set; }

    public override void Awake()
    {
        base.Awake();
        
        // Subscribed here and removed in OnDestroy; these handlers switch candle physics and
        // materials whichever code moves the candle in or out.
        CandleSpawnPoint.MovableRegistered += DummySpawnPointOnMovableRegistered;
        CandleSpawnPoint.MovableUnregistered += DummySpawnPointOnMovableUnregistered;
    }

    public override void Update()
    {
        base.Update();   
  
        // Pins the candle to the anchor transform every frame, so it follows the lantern while the
        // lantern is carried.
        UpdateAttachedCandlePosition();
    }

    public override MovableSave SaveMovable() 
    {
        return new PumpkinLanternSave().Set(this);
    }

    public void InitializeFromSave(CoverState coverState, Candle attachedCandle)
    {
        CurrentCoverState = coverState == CoverState.Opening ? CoverState.Opened :
                            coverState == CoverState.Closing ? CoverState.Closed : coverState;
        // Only Opened or Closed come out of the fold above, so this picks the matching immediate
        // animation, and IsCoverAnimating is false when it runs.
        if (CurrentCoverState == CoverState.Opened || CurrentCoverState == CoverState.Opening)
        {
            OpenCoverImmediate();
        }
        else if (CurrentCoverState == CoverState.Closed || CurrentCoverState == CoverState.Closing)
        {
            CloseCoverImmediate();
        }

        // The cover state is set first, so the registration handler matches the candle's light
        // against the loaded state.
        CandleSpawnPoint.RegisterMovable(attachedCandle, false, false, true, false);
    }

    public void OpenCoverImmediate()
    {
        // Even the immediate paths refuse to cut into a running animation; a load folds the state
        // to an end state first.
        if (IsCoverAnimating)
        {
            return;
        }
        
        VisualController.OpenCoverImmediate();
        CurrentCoverState = CoverState.Opened;
    }

    public void OpenCover()
    {
        if (CurrentCoverState == CoverState.Opened || IsCoverAnimating)
        {
            return;
        }

        CurrentCoverState = CoverState.Opening;
        // The callback runs when the visual coroutine ends; only then does the state leave Opening
        // and the candle's light turn on.
        VisualController.OpenCover(() =>
        {
            CurrentCoverState = CoverState.Opened;
            UpdateCandleInPumpkin();
        });
    }

    public void CloseCoverImmediate()
    {
        if (IsCoverAnimating)
        {
            return;
        }
        
        VisualController.CloseCoverImmediate();
        CurrentCoverState = CoverState.Closed;
    }

    public void CloseCover()
    {
        if (CurrentCoverState == CoverState.Closed || IsCoverAnimating)
        {
            return;
        }

        CurrentCoverState = CoverState.Closing;
        // Same pattern as OpenCover: the Closed state and the light turning off happen only in the
        // finish callback.
        VisualController.CloseCover(() =>
        {
            CurrentCoverState = CoverState.Closed;
            UpdateCandleInPumpkin();
        });
    }

    public void ToggleCoverState()
    {
        if (CurrentCoverState == CoverState.Opened)
        {
            CloseCover();
        }
        else if (CurrentCoverState == CoverState.Closed)
        {
            OpenCover();
        }
    }

    /// <summary>
    /// Each cover state takes its own route, and each route ends with ActionsManager moving the
    /// candle into the spawn point while the cover is Opened.
    /// </summary>
    public void AttachCandle(Candle candle)
    {
        if (candle == null || AttachedCandle != null)
        {
            return;
        }

        if (CurrentCoverState == CoverState.Opened)
        {
            ActionsManager.Me.Move(candle, CandleSpawnPoint, null);
        }
        else if (CurrentCoverState == CoverState.Opening)
        {
            // Already opening: wait for Opened and attach, leaving the cover open.
            StartCoroutine(AttachCandleComplexCoroutine(candle, false));
        }
        else if (CurrentCoverState == CoverState.Closing)
        {
            // Closing is not interrupted, so wait for Closed, then reopen, attach and close again.
            StartCoroutine(AttachCandleOnCloseEnd(candle, true));
        }
        else if (CurrentCoverState == CoverState.Closed)
        {
            // Closed: open, attach once Opened, then close so the lantern ends as it started.
            OpenCover();
            StartCoroutine(AttachCandleComplexCoroutine(candle, true));
        }
    }

    public void DetachCandle(SpawnPoint spawnPoint)
    {
        // Mirrors AttachCandle for taking the candle out to spawnPoint. The request is dropped
        // while the cover is closing, with no candle, with something already in the player's hand,
        // or while picking is locked.
        if (CurrentCoverState == CoverState.Closing || 
            AttachedCandle == null ||
            Player.Me.HandSpawnPoint.spawn != null ||
            ActionsManager.Me.PickIsLocked)
        {
            return;
        }

        if (CurrentCoverState == CoverState.Opened)
        {
            AttachedCandle.EnableLightEffects();
            // The physics callback uses LastAttachedCandle because the candle may no longer be in
            // the spawn point by the time the move finishes.
            ActionsManager.Me.Move(AttachedCandle, spawnPoint, EnableLastAttachedCandlePhysics);
            UpdateEmissiveMaterials();
        }
        else if (CurrentCoverState == CoverState.Opening)
        {
            StartCoroutine(DetachCandleComplexCoroutine(spawnPoint, false));
        }
        else if (CurrentCoverState == CoverState.Closed)
        {
            // Closed: open, detach once Opened, then close again.
            OpenCover();
            StartCoroutine(DetachCandleComplexCoroutine(spawnPoint, true));
        }
    }
    
    public void DetachCandleToPlayerHand()
    {
        DetachCandle(Player.Me.HandSpawnPoint);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        
        CandleSpawnPoint.MovableRegistered -= DummySpawnPointOnMovableRegistered;
        CandleSpawnPoint.MovableUnregistered -= DummySpawnPointOnMovableUnregistered;

        if (AttachedCandle != null)
        {
            Destroy(AttachedCandle.gameObject);
        }
    }

    /// <summary>
    /// Light follows the cover: on when Opened, off when Closed, untouched in the transient states.
    /// </summary>
    private void UpdateCandleInPumpkin()
    {
        if (AttachedCandle == null)
        {
            return;
        }
        
        if (CurrentCoverState == CoverState.Opened)
        {
            AttachedCandle.EnableLightEffects();
        }
        else if (CurrentCoverState == CoverState.Closed)
        {
            AttachedCandle.DisableLightEffects();
        }
    }

    private void UpdateAttachedCandlePosition()
    {
        if (AttachedCandle != null)
        {
            AttachedCandle.transform.position = CandlePositionTransform.position;
            AttachedCandle.transform.rotation = CandlePositionTransform.rotation;
        }
    }
    
    private void DummySpawnPointOnMovableRegistered(IMovable movable)
    {
        // Remembered before anything else so a later detach still has a reference to this candle.
        LastAttachedCandle = AttachedCandle;
        
        // The held candle is posed each frame by UpdateAttachedCandlePosition, so its physics is
        // switched off here.
        DisableAttachedCandlePhysics();
        UpdateEmissiveMaterials();
        UpdateCandleInPumpkin();
    }

    private void DummySpawnPointOnMovableUnregistered(IMovable movable)
    {
        EnableAttachedCandlePhysics();
        UpdateEmissiveMaterials();
    }
    
    /// <summary>
    /// Picks the lit emissive material only when a candle is held and its light is on; otherwise
    /// the normal one.
    /// </summary>
    private void UpdateEmissiveMaterials()
    {
        if (AttachedCandle != null &&
            AttachedCandle.IsLightOn)
        {
            RenderersToChangeMaterial.ReplaceMaterial(LitCandleAttachedEmissiveMaterial, NormalEmissiveMaterial);
        }
        else
        {
            RenderersToChangeMaterial.ReplaceMaterial(NormalEmissiveMaterial, LitCandleAttachedEmissiveMaterial);
        }
    }

    private void DisableAttachedCandlePhysics()
    {
        if (AttachedCandle != null)
        {
            AttachedCandle.DisablePhysicsComponents();
        }
    }

    private void EnableAttachedCandlePhysics()
    {
        if (AttachedCandle != null)
        {
            AttachedCandle.EnablePhysicsComponents();
        }
    }

    private void EnableLastAttachedCandlePhysics()
    {
        if (LastAttachedCandle != null)
        {
            LastAttachedCandle.EnablePhysicsComponents();
        }
    }
    
    /// <summary>
    /// Polls each frame until the close animation finishes, then reopens and hands off to the
    /// attach coroutine.
    /// </summary>
    private IEnumerator AttachCandleOnCloseEnd(Candle candle, bool closeCoverOnAttach)
    {
        while (CurrentCoverState != CoverState.Closed)
        {
            yield return null;
        }
        
        OpenCover();
        StartCoroutine(AttachCandleComplexCoroutine(candle, closeCoverOnAttach));
    }
    
    /// <summary>
    /// Re-enters AttachCandle once Opened, which then takes the direct move route. With
    /// closeCoverOnAttach it waits until the candle has registered before closing, so the cover
    /// does not close on a candle still moving.
    /// </summary>
    private IEnumerator AttachCandleComplexCoroutine(Candle candle, bool closeCoverOnAttach)
    {
        while (CurrentCoverState != CoverState.Opened)
        {
            yield return null;
        }
        
        AttachCandle(candle);

        if (closeCoverOnAttach)
        {
            while (AttachedCandle == null)
            {
                yield return null;
            }
            
            CloseCover();
        }
    }

    /// <summary>
    /// Re-enters DetachCandle once Opened, so its guards are checked again; with closeOnEnd,
    /// CloseCover is called right after the move starts.
    /// </summary>
    private IEnumerator DetachCandleComplexCoroutine(SpawnPoint spawnPoint, bool closeOnEnd)
    {
        while (CurrentCoverState != CoverState.Opened)
        {
            yield return null;
        }
        
        DetachCandle(spawnPoint);

        if (closeOnEnd)
        {
            CloseCover();
        }
    }
}
