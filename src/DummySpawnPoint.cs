/*
 * Spawn point that, after registering an item, drops its hold on it unless keepSpawnWhenRegister
 * is set, then raises MovableRegistered. A click passes whatever the player's main spawn point
 * holds into this point.
 */
using System;
using UnityEngine;

public class DummySpawnPoint : SpawnPoint {
    [SerializeField]
    private bool keepSpawnWhenRegister;

    private bool KeepSpawnWhenRegister {
        get {
            return keepSpawnWhenRegister;
        }
    }

    public override void RegisterMovable(IMovable toRegister, bool copy, bool pay, bool playSound = true, bool fromSave = false) {
        base.RegisterMovable(toRegister, copy, pay, playSound, fromSave);
        spawn = KeepSpawnWhenRegister ? spawn : null;
        MovableRegistered?.Invoke(toRegister);
    }

    public override void OnLeftClick() {
        IMovable active = Player.Me.MainSpawnPoint.spawn;
        if(active != null) {
            DropSomethingInto(active);
        }
    }

    public void DropSomethingInto(IMovable movable) {
        DetermineWhatToDoWithMovable(movable, null);
    }

    public event Action<IMovable> MovableRegistered;
}
