/*
 * Tilts a held source object for pouring. ExecuteContext reads its angles and timings from the
 * strategy and rotates the object from its rest pose to a tilted pose. Update then reacts to input
 * only once that rotation has finished. While the left button is held, Update plays a vertical
 * punch on the object's position, starting and ending InfiniteProduct adding and ITiltHandler
 * callbacks around each punch. A right click ends any adding, rotates the object back to the
 * stored rest pose and returns to the default strategy. _rotateTween, _tiltTween and _isRotated
 * together decide which of these steps may run in a given frame.
 */
using DG.Tweening;
using System;
using UnityEngine;
using CS.GUI;

public class TiltStrategy : BaseContextStrategy
{
    /// <summary>
    /// These properties are filled from the strategy's float properties on each ExecuteContext, and
    /// they start at 0.
    /// </summary>
    public float Context_AngleY { get; set; } = 0f;
    public float Context_AngleX { get; set; } = 0f;
    public float Context_TiltPower { get; set; } = 0f;
    public float Context_RotateTime { get; set; } = 0f;
    /// <summary>
    /// This works as a flag: any value above 0 makes the punch use Context_OverriddenVibrato,
    /// truncated to int; otherwise the vibrato is 100.
    /// </summary>
    public float Context_OverrideVibrato { get; set; } = 0f;
    public float Context_OverriddenVibrato { get; set; } = 0f;

    private InfiniteProduct _product;
    private ITiltHandler _tiltHandler;

    private Tweener _rotateTween;
    private Tweener _tiltTween;

    /// <summary>
    /// This is the rest pose that the return rotation goes back to.
    /// </summary>
    private Vector3 _startRotation;

    private bool _isRotated;

    public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData, ContextStrategies strategy, Action callback)
    {
        base.ExecuteContext(srcData, destData, strategy, callback);

        Context_AngleY = GetFloatPropertyValue(strategy, "Context_AngleY");
        Context_AngleX = GetFloatPropertyValue(strategy, "Context_AngleX");
        Context_TiltPower = GetFloatPropertyValue(strategy, "Context_TiltPower");
        Context_RotateTime = GetFloatPropertyValue(strategy, "Context_RotateTime");
        Context_OverrideVibrato = GetFloatPropertyValue(strategy, "Context_OverrideVibrato");
        Context_OverriddenVibrato = GetFloatPropertyValue(strategy, "Context_OverriddenVibrato");

        _product = srcData.GetComponent<InfiniteProduct>();
        _tiltHandler = srcData.GetComponent<ITiltHandler>();

        // The rest pose is captured only when the object is neither rotating nor already tilted,
        // so executing again mid-tilt keeps the original pose.
        if (_rotateTween == null && !_isRotated) _startRotation = SrcData.transform.localEulerAngles;

        // When the object is already tilted or rotating, execution only refreshes the settings and
        // components, and the callback is not invoked.
        if (_rotateTween == null && !_isRotated)
        {
            // X and Y offsets are added to the rest Euler angles, and Z is kept. For example, a
            // rest pose of (0, 90, 0) with AngleX 30 and AngleY 0 gives (30, 90, 0).
            Vector3 target = new Vector3(
                _startRotation.x + Context_AngleX,
                _startRotation.y + Context_AngleY,
                _startRotation.z);

            // SetOptions(false) turns off DOTween's shortest-route rotation. SetUpdate uses the
            // controller's unscaled-time setting, so the tween can be set to ignore
            // Time.timeScale.
            _rotateTween = DOTween
                .To(() => SrcData.transform.localRotation, value => SrcData.transform.localRotation = value,
                target, Context_RotateTime)
                .SetOptions(false)
                .SetUpdate(
                    LanleTix.Singleton<ContextStrategyController>.Me.UseUnscaledTime
                )
                .OnComplete(() =>
                {
                    _rotateTween = null;
                    _isRotated = true;
                    callback?.Invoke();
                    // The callback and IsInitialized fire only after the forward rotation
                    // finishes, not when ExecuteContext returns.
                    IsInitialized = true;
                });
        }
        return this;
    }

    protected override void Update()
    {
        if (!CanExecuteContext()) return;

        // The input hint key comes from the product when it overrides it; otherwise it is
        // "context_1".
        string contextUseHintTranslation = _product != null && _product.OverrideContextUseHint() ? _product.GetContextUseHintLocalizationKey() : "context_1";

        // GetButton is true while the button is held. When a punch ends and the button is still
        // down, the next frame starts another punch.
        if (_rotateTween == null && _tiltTween == null && _isRotated && Game.Input.LeftClick.GetButton(true, contextUseHintTranslation))
        {
            // The default duration is 1 second. A product sets it to 1 / transmissionRate (rate 4
            // gives 0.25 s), and a handler with a preferred time overrides both.
            float duration = 1f;
            if (_product != null)
            {
                // Adding is started only if the product has not already started it.
                if (!_product.AddingStart)
                {
                    _product.StartAddAmount(_product.quantityPerSphere);
                }

                duration = 1f / _product.transmissionRate;
            }

            if (_tiltHandler != null)
            {
                duration = _tiltHandler.HasPreferredTiltTime ? _tiltHandler.PreferredTiltTime : duration;
                _tiltHandler.OnTiltBegin(duration);
            }

            int vibrato = Context_OverrideVibrato > 0 ? (int)Context_OverriddenVibrato : 100;

            // The punch moves the world position up by Context_TiltPower and back, with elasticity
            // 1.
            _tiltTween = DOTween
                .Punch(() => SrcData.transform.position, x => SrcData.transform.position = x,
                new Vector3(0, Context_TiltPower, 0),
                duration, vibrato, 1f)
                .SetUpdate(LanleTix.Singleton<ContextStrategyController>.Me.UseUnscaledTime)
                .OnComplete(() =>
                {
                    // Each finished punch ends the product's adding and the handler's tilt.
                    // Clearing _tiltTween lets the next held frame start a new punch.
                    if (_product != null)
                    {
                        _product.EndAdd();
                    }

                    if (_tiltHandler != null)
                    {
                        _tiltHandler.OnTiltEnd();
                    }

                    _tiltTween = null;
                });
        }
        else if (_rotateTween == null && _isRotated && Game.Input.RightClick.GetButtonDown(true, "tut_back"))
        {
            if (_product != null)
            {
                _product.EndAdd();
            }

            if (_tiltHandler != null)
            {
                _tiltHandler.OnTiltEnd();
            }

            // This return tween uses the same update mode as the forward one.
            _rotateTween = DOTween
                .To(() => SrcData.transform.localRotation, value => SrcData.transform.localRotation = value,
                _startRotation, Context_RotateTime)
                .SetOptions(false)
                .SetUpdate(LanleTix.Singleton<ContextStrategyController>.Me.UseUnscaledTime)
                .OnComplete(() =>
                {
                    _rotateTween = null;
                    // Resetting _isRotated lets the next ExecuteContext capture a fresh rest pose
                    // and rotate again.
                    _isRotated = false;

                    LanleTix.Singleton<ContextStrategyController>.Me.ReturnToDefaultStrategy();
                });
        }
    }
    protected override void OnComplete()
    {
        base.OnComplete();

        // Kill(true) completes the punch instead of dropping it, which runs its OnComplete and so
        // ends adding and the tilt.
        _tiltTween?.Kill(true);
    }
}
