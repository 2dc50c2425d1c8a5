/*
 * Rotates the source by configured X and Y angles on entry, then lets the player trigger named
 * actions on the source's IContextActionExecutable with left click or the special-action key. The
 * context counts as initialized, and the caller's callback runs, only when the entry rotation
 * completes. SingleActionFinished links the inputs: starting an action clears it and that action's
 * completion sets it. Right click returns to the default strategy only after an action has
 * finished and the target no longer accepts actions.
 */
using System;
using DG.Tweening;
using UnityEngine;
using LanleTix;

public class ContextActionExecutableStrategy : BaseContextStrategy
{
    public float Context_AngleY { get; set; }
    public float Context_AngleX { get; set; }
    public float Context_RotateTime { get; set; }
    public string Context_MouseLeftKeyActionName { get; set; }
    public string Context_SpecialActionKeyActionName { get; set; }

    /// <summary>
    /// Non-null while the entry rotation runs; its completion sets it back to null.
    /// </summary>
    private Tweener _rotateTween;

    private bool SingleActionFinished { get; set; }

    private IContextActionExecutable contextActionExecutable;

    public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData, ContextStrategies strategy, Action callback)
    {
        base.ExecuteContext(srcData, destData, strategy, callback);

        SingleActionFinished = false;

        Context_AngleY = GetFloatPropertyValue(strategy, "Context_AngleY");
        Context_AngleX = GetFloatPropertyValue(strategy, "Context_AngleX");
        Context_RotateTime = GetFloatPropertyValue(strategy, "Context_RotateTime");
        Context_MouseLeftKeyActionName = GetStringPropertyValue(strategy, "Context_MouseLeftKeyActionName");
        Context_SpecialActionKeyActionName = GetStringPropertyValue(strategy, "Context_SpecialActionKeyActionName");

        Vector3 currentEuler = SrcData.transform.localEulerAngles;

        contextActionExecutable = srcData.GetComponent<IContextActionExecutable>();

        // A new rotation tween is created only when none is running.
        if (_rotateTween == null)
        {
            // Example: local Euler (10, 0, 0) with AngleX 20 and AngleY 45 targets (30, 45, 0); Z
            // is kept.
            Vector3 targetEuler = new Vector3(currentEuler.x + Context_AngleX, currentEuler.y + Context_AngleY, currentEuler.z);
            _rotateTween = DOTween.To(() => SrcData.transform.localRotation, value => SrcData.transform.localRotation = value, targetEuler, Context_RotateTime)
                .SetOptions(false)
                .SetUpdate(LanleTix.Singleton<ContextStrategyController>.Me.UseUnscaledTime)
                .OnComplete(() =>
                {
                    _rotateTween = null;
                    callback?.Invoke();
                    IsInitialized = true;
                });
        }

        return this;
    }

    protected override void Update()
    {
        if (!CanExecuteContext()) return;

        // While the target accepts actions, left click is checked before the special key, and each
        // branch returns so at most one action starts per frame.
        if (contextActionExecutable.CanExecuteAction)
        {
            if (Game.Input.LeftClick.GetButtonDown(true, "CONTEXT_SPICE_MILL_AMOUNT_1"))
            {
                SingleActionFinished = false;
                contextActionExecutable.InvokeContextAction(Context_MouseLeftKeyActionName, () => { SingleActionFinished = true; });
                return;
            }
            else if (Game.Input.SpecialAction.GetButtonDown(true, "CONTEXT_SPICE_MILL_AMOUNT_2"))
            {
                SingleActionFinished = false;
                contextActionExecutable.InvokeContextAction(Context_SpecialActionKeyActionName, () => { SingleActionFinished = true; });
                return;
            }
        }
        else if (SingleActionFinished && Game.Input.RightClick.GetButtonDown(true, "tut_back"))
        {
            LanleTix.Singleton<ContextStrategyController>.Me.ReturnToDefaultStrategy();
        }
    }
}
