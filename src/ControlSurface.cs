/*
 * Drives the physical buttons of a control panel. Each switch's on and off events tween its local
 * Z between a shared rest depth and a pressed depth. Presses can fail at random while the panel is
 * in the unacceptable state. When the panel's destructable raises OnDestroy, every switch is
 * locked and switched off, and a coroutine starts that forces a random switch on a timer for as
 * long as the panel stays destroyed. Ending a repair stops the destroy particles and unlocks every
 * switch.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LanleTix;
using DG.Tweening;

[RequireComponent(typeof(ControlSurfaceDestructable))]
[RequireComponent(typeof(Repairable))]
public class ControlSurface : MonoBehaviour
{
    [SerializeField] private List<Switch> reactionSwitches;
    [SerializeField] private List<Switch> lightSwitches;
    private float startPosZ;
    private ControlSurfaceDestructable destructable;
    private Repairable repairable;
    [SerializeField] private float pressedPosZ;
    [Range(0, 1.0f)]
    [SerializeField] private float percentChanceForSuccessClickWhenDamaged;
    [SerializeField] private float timeForRandomActionWhenDestroyed;

    private void Awake()
    {
        destructable = GetComponent<ControlSurfaceDestructable>();
        repairable = GetComponent<Repairable>();
        // The rest depth comes from the first reaction switch and is used for all switches, light
        // ones included. At least one reaction switch must be assigned.
        startPosZ = reactionSwitches[0].gameObject.transform.localPosition.z;
        foreach (Switch sw in reactionSwitches)
        {
            // Each lambda captures the foreach variable, which is a fresh variable per iteration,
            // so each handler acts on its own switch.
            sw.OnSwitchOff += () => OnSwitchOff(sw);
            sw.OnSwitchOn += () => OnReactionSwitchOn(sw);
        }

        foreach (Switch sw in lightSwitches)
        {
            sw.OnSwitchOff += () => OnSwitchOff(sw);
            sw.OnSwitchOn += () => OnSwitchOn(sw);
        }
        destructable.OnDestroy += () =>
        {
            StartCoroutine(RandomAction(timeForRandomActionWhenDestroyed));
            reactionSwitches.ForEach(x => x.LockAndSwitchOff());
            lightSwitches.ForEach(x => x.LockAndSwitchOff());
        };

        repairable.OnEndRepair += () =>
        {
            destructable.DestroyParticles.ForEach(x => x.Stop());
            reactionSwitches.ForEach(x => x.Unlock());
            lightSwitches.ForEach(x => x.Unlock());
        };
    }

    private void OnSwitchOff(Switch sw)
    {
        sw.transform.DOLocalMove(sw.transform.localPosition.With(z: startPosZ), 0.1f);
    }

    private void OnSwitchOn(Switch sw)
    {
        // A press fails when the roll exceeds the success chance. With a chance of 0.7, a roll of
        // 0.8 fails, so about 70% of presses succeed. A failed press plays the destroy particles
        // and switches the button back off.
        if(destructable.ActualState == DestructibleBase.States.unacceptable && Random.Range(0.0f, 1.0f) > percentChanceForSuccessClickWhenDamaged)
        {
            destructable.PlayDestroyParticle();
            sw.SwitchOff();
        }
        else
        {
            sw.transform.DOLocalMove(sw.transform.localPosition.With(z: pressedPosZ), 0.1f);
        }
        
    }
    private void OnReactionSwitchOn(Switch sw)
    {
        OnSwitchOn(sw);
    }

    private IEnumerator RandomAction(float waitTime)
    {
        // The state is checked before each wait, not after it. If the panel is repaired during a
        // wait, one more random action still runs before the loop ends.
        while(destructable.ActualState == DestructibleBase.States.destroyed)
        {
            yield return new WaitForSeconds(waitTime);
            // Picks one index across both lists. With 3 reaction and 2 light switches, a roll of 4
            // selects lightSwitches[1].
            int rng = Random.Range(0, reactionSwitches.Count + lightSwitches.Count);
            
            Switch sw = rng < reactionSwitches.Count ? reactionSwitches[rng] : lightSwitches[rng - reactionSwitches.Count];

            sw.ForceSetMode();

            destructable.DestroyParticles.ForEach(x => x.Emit(120));
        }
    }
}
