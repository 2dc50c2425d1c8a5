/*
 * Runs a single knife cut. ExecuteContext fetches the knife, computes the Y the knife descends to
 * from the destination's bounds and enables the crosshair, or returns to the default strategy when
 * there is no knife. The next Update builds a DOTween sequence that moves the knife down, plays
 * the cut sound, moves it back up, then ends the cut and returns to the default strategy. _canCut
 * keeps this to one sequence at a time, and OnComplete turns the crosshair off.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Assertions;

public class CutStrategy : BaseContextStrategy
{
    Sequence _cutSequence;
    public float Context_MoveY { get; set; }

    KnifeBetter _knife;
    float _cutLength;
    bool _canCut = true;
    public bool blockRotate = false;

    public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData, ContextStrategies strategy,
        Action callback)
    {
        base.ExecuteContext(srcData, destData, strategy, callback);

        // Used as the duration in seconds of each leg of the cut, down and back up.
        Context_MoveY = GetFloatPropertyValue(strategy, "Context_MoveY");

        _knife = SrcData.GetComponent<KnifeBetter>();

        if (_knife == null)
        {
            callback?.Invoke();
            ContextStrategyController.Me.ReturnToDefaultStrategy();
            return this;
        }

        CalculateCutLength();

        if (_knife.Crosshair != null)
        {
            _knife.Crosshair.enabled = true;
        }

        IsInitialized = true;

        callback?.Invoke();
        return this;
    }

    protected override void Update()
    {
        bool isLeftClickPressed = Game.Input.LeftClick.GetButtonDown(true, "context_13");

        if (!CanExecuteContext())
        {
            return;
        }

        if (_canCut)
        {
            blockRotate = true;
            _canCut = false;
            _knife.StartCut();
            // The knife uses layer 17 during the cut, and EndCutting restores the previous layer
            // with RevertLayer.
            _knife.PhysicsController.MovableBackup.SetLayer(17);
            _cutSequence = DOTween.Sequence().SetUpdate(ContextStrategyController.Me.UseUnscaledTime);
            // The return leg targets the knife's Y as read when the sequence is built, so the
            // knife comes back to where it started.
            _cutSequence.Append(SrcData.transform.DOMoveY(_cutLength, Context_MoveY).SetUpdate(ContextStrategyController.Me.UseUnscaledTime).OnComplete(() =>
                {
                    MasterAudio.PlaySound3DAtTransform("Knife_Cut", _knife.transform);                
                }))
                .Append(SrcData.transform.DOMoveY(SrcData.transform.position.y, Context_MoveY))
                .AppendCallback(() =>
                {
                    EndCutting();
                    ContextStrategyController.Me.ReturnToDefaultStrategy();
                });
        }
    }


    protected virtual void EndCutting()
    {
        _knife.EndCut();
        _canCut = true;
        blockRotate = false;
        _cutSequence.Kill();
        _knife.PhysicsController.MovableBackup.RevertLayer();
    }

    protected override void OnComplete()
    {
        base.OnComplete();
        if (_knife != null && _knife.Crosshair != null)
        {
            _knife.Crosshair.enabled = false;
        }
    }

    /// <summary>
    /// Without a Container the knife stops half its renderer height above the bottom of the
    /// destination renderer; with one it stops that far above the top of the container's renderer.
    /// Example: a container top at 1.0 and knife extents of 0.2 give a target Y of 1.2. With no
    /// destination, the context closes at the end of the frame and _cutLength is left unchanged.
    /// </summary>
    void CalculateCutLength()
    {
        Container container = null;
        if (DestData != null)
        {
            container = DestData.GetComponent<Container>();
        }
        else
        {
            Game.Coroutines.StartCoroutine(StopStrategyInNextFrame());
            return;
        }
        
        Bounds dstBds = container == null ? DestData.GetComponentInChildren<Renderer>().bounds : container.PhysicsController.CurrentRenderer.bounds;
        Renderer rend = SrcData.GetComponentInChildren<Renderer>();


        if (container == null)
        {
            _cutLength = dstBds.min.y + rend.bounds.extents.y;
        }
        else
        {
            _cutLength = dstBds.max.y + rend.bounds.extents.y;
        }
    }

    private IEnumerator StopStrategyInNextFrame()
    {
        // Closing waits until the end of the frame instead of happening inside ExecuteContext.
        yield return new WaitForEndOfFrame();
        ContextStrategyController.Me.CloseCurrentContext();
    }
}
