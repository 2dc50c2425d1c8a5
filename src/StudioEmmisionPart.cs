/*
 * Adds light behavior to a breakable part. Below one health percent the emission flickers, below a
 * lower one it goes dark, and a connected Light is zeroed while the part is detached. Init caches
 * the default emission color and the hinge settings. Detach raises OnDetached and removes the
 * hinge before the base detach, and Attach rebuilds the hinge from the cached settings.
 */
using LanleTix;
using System;
using System.Collections;
using UnityEngine;

public class StudioEmmisionPart : StudioAccessorisesPart
{
    [Header ("Studio Emission Part"), Header("Binds"), SerializeField] private HingeJoint hingeJoint;
    [SerializeField] protected float intervalLightFlicker = 0.1f;
    [Header("Settings"), SerializeField] protected float percentValueDurabilityLightFlicker;
    [SerializeField] protected float percentValueToOffLight;
    [SerializeField] private GameObject colliders;
    [SerializeField] private Light connectedLight;
    private Color defaultEmissionColor = Color.white;
    private float CachedLightIntensity { get; set; }
    public event Action OnDetached;

    private Rigidbody connectedBody;
    private Vector3 hingeJointConnectAnchor;
    private JointLimits jointLimits;

    private bool isLightOff, isLightFlicker;

    public override void Init()
    {
        if (this == null)
        {
            return;
        }
        base.Init();

        if (studioAccessories != null)
        {
            studioAccessories.OnChangeEmission += ChangeColorEmission;
            // meshRenderer.material gives this renderer its own material copy, so color changes
            // here do not affect other objects that share it.
            defaultEmissionColor = meshRenderer.material.GetColor("_EmissionColor");
        }

        if (hingeJoint != null)
        {
            // Cached so Attach can recreate the hinge after Detach removes it.
            connectedBody = hingeJoint.connectedBody;
            hingeJointConnectAnchor = hingeJoint.connectedAnchor;
            jointLimits = hingeJoint.limits;
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (studioAccessories != null)
        {
            studioAccessories.OnChangeEmission -= ChangeColorEmission;
        }
    }

    protected override void OnHpChanged()
    {
        // The base already detaches at the threshold; the check below only calls Detach while the
        // part is still attached.
        base.OnHpChanged();

        if (hingeJoint != null)
        {
            PhysicsController.MoveRigidbody.useGravity = true;
        }

        var percentHpValue = studioAccessories.PercentHpValue;

        if (!isSaperate && percentHpValueToDetach >= percentHpValue)
        {
            Detach();
        }
        // Flicker starts once, when health reaches the flicker threshold and the light is not yet
        // off. For example, with thresholds 0.5 and 0.2, health 0.4 starts the flicker, and a
        // later 0.1 sets isLightOff, which ends the flicker loop on its next check.
        if (!isLightFlicker)
        {
            if (!isLightOff && percentValueDurabilityLightFlicker >= percentHpValue)
            {
                StartCoroutine(FlickerLight());
                isLightFlicker = true;
            }
        }
        isLightOff = percentValueToOffLight >= percentHpValue;
        // While flickering, the coroutine owns the color; otherwise the color is set directly.
        if (!isLightFlicker)
        {
            ChangeColorEmission();
        }
    }

    private IEnumerator FlickerLight()
    {
        var wait = new WaitForSeconds(intervalLightFlicker);

        // Each pass toggles between the default color and black; on exit the flag is cleared and a
        // final color is applied.
        while (true)
        {
            if (studioAccessories.IsEmissionOff || isLightOff)
            {
                break;
            }
            ChangeColorEmission();
            yield return wait;
        }
        isLightFlicker = false;
        ChangeColorEmission();
    }

    private void ChangeColorEmission()
    {
        var color = meshRenderer.material.GetColor("_EmissionColor");

        if (studioAccessories.IsEmissionOff || isLightOff)
        {
            color = Color.black;
        }
        else
        {
            if (isLightFlicker)
            {
                // Compares against the current material color, so each call flips between the
                // default color and black.
                color = color == defaultEmissionColor ? Color.black : defaultEmissionColor;
            }
            else
            {
                color = defaultEmissionColor;
            }

        }
        meshRenderer.material.SetColor("_EmissionColor", color);
    }

    protected override void Detach()
    {
        // Listeners run before the hinge is removed and physics turn on.
        OnDetached?.Invoke();
        gameObject.RemoveComponentRecursive<HingeJoint>();

        if (colliders != null) colliders.gameObject.SetActive(true);

        base.Detach();
    }

    protected override void Attach()
    {
        base.Attach();
        if (connectedBody != null)
        {
            hingeJoint = gameObject.AddComponent<HingeJoint>();
            // Auto-configure is off so the cached anchor is used instead of one computed from the
            // current pose.
            hingeJoint.autoConfigureConnectedAnchor = false;
            hingeJoint.connectedAnchor = hingeJointConnectAnchor;
            hingeJoint.limits = jointLimits;
            hingeJoint.connectedBody = connectedBody;
            if (colliders != null) colliders.gameObject.SetActive(false);
        }
        isLightFlicker = false;
        isLightOff = false;
    }

    public override void Update()
    {
        base.Update();

        if (connectedLight != null)
        {
            // The last nonzero intensity is remembered, so zeroing the light while detached does
            // not lose it. For example, intensity 2 drops to 0 on detach and returns to 2 after
            // Attach.
            if (CachedLightIntensity != connectedLight.intensity && connectedLight.intensity != 0)
            {
                CachedLightIntensity = connectedLight.intensity;
            } 
            connectedLight.intensity = isSaperate ? 0 : CachedLightIntensity;
        }
    }
}
