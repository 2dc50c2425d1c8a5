/*
 * A spawn point that reports movable registration changes as events carrying its id, and while
 * hovered asks the kitchen's BemarsDrawer to process its virtual state every frame.
 */
using System;
using Pizza;
using UnityEngine;
using LanleTix;

public class DrawerSpawnPoint : SpawnPoint
{
	private BemarsDrawer bemarDrawer;

	public event Action<int> DrawerMovableRegistered;
	public event Action<int> DrawerMovableUnregistered;

	public override void RegisterMovable(IMovable toRegister, bool copy, bool pay, bool playSound = true, bool fromSave = false)
	{
		base.RegisterMovable(toRegister, copy, pay, playSound, fromSave);
		// Copies do not raise the registered event.
		if (!copy)
		{
			this.DrawerMovableRegistered?.Invoke(id);
		}
	}

	public override IMovable UnregisterMovable(IMovable what, bool stayInHand = false)
	{
		// The event fires before the base class unregisters, and only for a non-null movable.
		if (what.IsNotNull())
		{
			this.DrawerMovableUnregistered?.Invoke(id);
		}
		return base.UnregisterMovable(what, stayInHand);
	}

	public override void Update()
	{
		if (IsHovered)
		{
			bemarDrawer.ProcessVirtualDrawerState();
		}
		base.Update();
	}

	protected virtual void Start()
	{
		// When no drawer is set, it is looked up here; Update dereferences it while hovered, so
		// the container needs to hold one by then.
		if (bemarDrawer.IsNull())
		{
			bemarDrawer = Game.KitchenServices?.ObjectContainer?.GetObject<BemarsDrawer>();
		}
	}
}
