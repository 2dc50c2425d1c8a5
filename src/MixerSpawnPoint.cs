/*
 * Acts as a mixer-stand slot that accepts only MixContainer movables whose asset id is in the
 * allowed list. While a container sits here, its StartMix and EndMix are subscribed to the stand's
 * switch-on and switch-off events. Removing it stops a running blend and unsubscribes. Without a
 * resolved stand, registration does nothing and unregistration returns null.
 */
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using UnityEngine;

public class MixerSpawnPoint : SpawnPoint
{
    [SerializeField]
    private MixerStand mixerStand;
    [SerializeField]
    private List<int> allowedMixContainerIds;

    public override void Awake()
    {
        base.Awake();
        // Falls back to a MixerStand on a parent object when none is assigned in the inspector.
        if (mixerStand == null)
        {
            mixerStand = GetComponentInParent<MixerStand>();
        }
    }

    protected override bool CheckMove(IMovable movable)
    {
        return movable is MixContainer && allowedMixContainerIds.Contains(movable.AssetId) && base.CheckMove(movable);
    }

    public override void RegisterMovable(IMovable toRegister, bool copy, bool pay, bool playSound = true, bool fromSave = false)
    {
        // Read before the base call, so handlers and the lock sound are added only when the point
        // was empty before this registration, not a second time.
        bool hadIngredient = this.spawn != null;
        if (mixerStand == null)
        {
            return;
        }
        base.RegisterMovable(toRegister, copy, pay, playSound, fromSave);
        if (!hadIngredient && toRegister is MixContainer)
        {
            MixContainer mixContainer = (MixContainer)toRegister;
            mixerStand.OnSwitchOn += mixContainer.StartMix;
            mixerStand.OnSwitchOff += mixContainer.EndMix;
            if(playSound)
            {
                MasterAudio.PlaySound3DAtTransform("Mixer", transform, 1f, null, 0f, "SFX_Mixer_BaseLock");
            }
        }
    }

    public override IMovable UnregisterMovable(IMovable what, bool stayInHand = false)
    {
        if (mixerStand == null)
        {
            return null;
        }
        if (what is MixContainer)
        {
            MixContainer mixContainer = (MixContainer)what;
            // The running check uses Owner cast to MixerStand, separately from the mixerStand
            // field, and the blend is stopped before the handlers are removed.
            MixerStand mixer = (MixerStand)Owner;
            if (mixer.IsRunning)
            {
                mixer.StopBlend();
            }
            mixerStand.OnSwitchOn -= mixContainer.StartMix;
            mixerStand.OnSwitchOff -= mixContainer.EndMix;
        }
        // stayInHand is passed as false whatever the caller supplied.
        return base.UnregisterMovable(what, false);
    }
}
