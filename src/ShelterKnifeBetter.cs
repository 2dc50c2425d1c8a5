/*
 * Knife that can fire a cut swing animator trigger and raise its own events when a monster plant
 * is killed or finished being cut.
 */
using System;
using UnityEngine;

public class ShelterKnifeBetter : KnifeBetter
{
    /// <summary>
    /// Instance events, so subscribers attach to one particular knife.
    /// </summary>
    public Action<ShelterKnifeBetter> OnKillMonsterPlant;
    public Action<ShelterKnifeBetter> OnFinishCuttingMonsterPlant;

    private Animator animator;

    protected override void  Start() {
        base.Start();
        animator = GetComponent<Animator>();
    }

    public void PlayCutSwingAnim() 
    {
        animator?.SetTrigger("CutSwing");
    }
    
    public void KillMonsterPlant()
    {
        OnKillMonsterPlant?.Invoke(this);
    }

    public void FinishCuttingMonsterPlant()
    {
        OnFinishCuttingMonsterPlant?.Invoke(this);
    }
}
