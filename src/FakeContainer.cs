/*
 * Container that saves nothing, ignores clicks and hover, keeps its rigidbody kinematic every
 * frame, and can be emptied from the inspector.
 */
using UnityEngine;

public class FakeContainer : Container
{
	public override ISavePack SaveYourself()
	{
		return null;
	}

	public override void OnLeftClick() { }
	public override void OnHover(bool over, bool beforeClick, bool lookForRange = true) { }

	public override void Update()
	{
		PhysicsController.MoveRigidbody.isKinematic = true;
		base.Update();
	}

	[ContextMenu("Remove contains")]
	void Clear()
	{
		ContainerHelpers.ClearAllContains(this);
	}
}
