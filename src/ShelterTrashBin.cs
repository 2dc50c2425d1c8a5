/*
 * Extends the trash spawn point so the child Animator's "Open" trigger fires whenever the bin
 * opens. Clearing a container into the bin also opens it first.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Serialization;
using LanleTix;
using DarkTonic.MasterAudio;

public class ShelterTrashBin : TrashSpawnPoint
{
    [SerializeField]
    private string openSound;

    [SerializeField]
    private string closeSound;

    private Animator binAnimator;

    private Action performOnOpen;

    public override void Awake()
    {
        base.Awake();

        binAnimator = GetComponentInChildren<Animator>();
    }

    protected override void OpenBin(Action onOpen)
    {
        binAnimator.SetTrigger("Open");

        base.OpenBin(onOpen);
    }

    public override void ClearContainer(Container container)
    {
        // Opens with no callback, so the open animation plays before the base class clears the
        // container.
        OpenBin(null);

        base.ClearContainer(container);
    }
}
