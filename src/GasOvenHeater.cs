/*
 * Oven heater whose Heat is the value switch's reading while heating with the door closed, and 0
 * otherwise. Value switch changes go through OnHeat to FrySound, which records isHeating and
 * drives the indicator, fan sound and emission. The door switch's on state means closed. When the
 * door is destroyed, the replacement object's Door and DoorDestruction are wired in the same way.
 */
using System;
using DarkTonic.MasterAudio;
using DG.Tweening;
using UnityEngine;

public class GasOvenHeater : Tool, IHeater
{
    [Header("GasOvenHeater")] public Switch swValue;
    public Switch swDoor;
    public DoorDestruction mainDoor;
    public bool isHeating;
    public bool doorsOpened;
    public Renderer ovenRenderer;
    public Renderer lightIndicator;
    private Material lightIndicatorMaterial;
    private Tweener lightIndicatorTween;
    private SoundGroupVariation variation;
    public float Heat
    {
        get
        {
            if (!isHeating || doorsOpened)
            {
                return 0;
            }

            return swValue.Value;
        }
    }

    public event Action<bool> OnHeat;

    public override void Awake()
    {
        base.Awake();
        lightIndicatorMaterial = lightIndicator.material;
        swValue.OnSwitchOn += () => { OnHeat(true); };
        swValue.OnSwitchOff += () => { OnHeat(false); };

        swDoor.OnSwitchOn += onDoorClose;
        swDoor.OnSwitchOff += onDoorOpen;

        OnHeat += FrySound;

        mainDoor.onDoorDestroy += OnMainDoorDestroy;
    }

    private void onDoorOpen()
    {
        // FrySound(false) clears isHeating, so the earlier value is put back and the light turned
        // on again; opening the door silences the fan and emission without ending the heating
        // state.
        bool wasHeating = isHeating;
        doorsOpened = true;
        FrySound(false);
        isHeating = wasHeating;
        if (isHeating)
        {
            SwitchLight(true);
        }
    }

    private void onDoorClose()
    {
        doorsOpened = false;
        if (isHeating)
            FrySound(true);
    }
    
    private void SwitchLight(bool on)
    {
        lightIndicatorTween = lightIndicatorMaterial.DOColor(on ? Color.white : Color.black, "_EmissionColor", .1f);
    }

    private void FrySound(bool on)
    {
        isHeating = on;
        lightIndicatorTween.Kill();
        SwitchLight(on);
        // With the door open, switching on only lights the indicator; sound and emission wait for
        // onDoorClose.
        if (doorsOpened & on)
        {
            return;
        }
        
        Material mat = ovenRenderer.material;
        if (on)
        {
            // A fan sound that is still playing, for example while fading out, is brought back to
            // full volume rather than starting a second one.
            if (variation != null && variation.IsPlaying)
            {
                variation.FadeToVolume(1f,1);
            }
            else
            {
                variation = MasterAudio.PlaySound3DAtTransform("OvenFan", transform)?.ActingVariation;

            }
            mat.SetFloat("_EmissionToggle", 1);
        }
        else
        {
            if (variation != null) 
                variation.FadeOutNow();
            mat.SetFloat("_EmissionToggle", 0);
        }
        ovenRenderer.material = mat;
    }

    private void OnMainDoorDestroy(GameObject wd)
    {
        swDoor = wd.GetComponent<Door>();
        mainDoor = wd.GetComponent<DoorDestruction>();
        mainDoor.onDoorDestroy += OnMainDoorDestroy;
        
        swDoor.OnSwitchOn += onDoorClose;
        swDoor.OnSwitchOff += onDoorOpen;
    }
}
