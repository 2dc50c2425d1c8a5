/*
 * Spawn point that hangs movables from a hinge. When a registered movable has a hook point and no
 * HookJoint yet, it raises the movable's drag and adds a HingeJoint to this object's rigidbody. It
 * also tags the movable with a HookJoint, so a joint break calls UnregisterMovable. Unregistering
 * removes both components and restores drag and centre of mass.
 */
using System.Collections;
using UnityEngine;
using DarkTonic.MasterAudio;
using LanleTix;

public class HookSpawnPoint : SpawnPoint, SoundGenerator
{

	public enum soundHookSpawnPointType
	{
		None,
		Korzina,
	}



    public soundHookSpawnPointType currentSoundHookSpawnPointType;

    public float movableDrag = 10;

    [Header("HookSpawnPoint")]
    public Vector3 jointAxis;

    public float breakForce;

    private bool once;
    private float dragBackup;

    public override void RegisterMovable(IMovable toRegister, bool copy, bool pay, bool playSound = true, bool fromSave = false)
    {
        base.RegisterMovable(toRegister, copy, pay, playSound, fromSave);

        if (toRegister.PhysicsController.hookPoint != null && toRegister.gameObject.GetComponent<HookJoint>() == null)
        {
            // A single field, so it holds the drag of the most recently hooked movable.
            dragBackup = toRegister.PhysicsController.MoveRigidbody.drag;
            // go vertical instead of flying towards horizon
            toRegister.PhysicsController.MoveRigidbody.drag = movableDrag;

            var joint = toRegister.gameObject.AddComponent<HingeJoint>();
            joint.connectedBody = GetComponent<Rigidbody>();
            joint.anchor = toRegister.PhysicsController.hookPoint.localPosition;
            joint.autoConfigureConnectedAnchor = false;
            // With auto-configuration off, a zero connected anchor pins the hook point to this
            // object's origin.
            joint.connectedAnchor = Vector3.zero;
            // The hook point's right direction, expressed in its parent's local space, becomes the
            // hinge axis.
            joint.axis = toRegister.PhysicsController.hookPoint.parent.InverseTransformDirection(toRegister.PhysicsController.hookPoint.right);
            // Starts unbreakable so it cannot snap during the frame it is created; the coroutine
            // waits one frame, then applies breakForce if the joint still exists.
            joint.breakForce = float.PositiveInfinity;
            StartCoroutine(SetProperBreakForce(joint));
            toRegister.gameObject.AddComponent<HookJoint>().spawnPoint = this;

            if (playSound)
                PlaySound();
        }
    }

    private IEnumerator SetProperBreakForce(Joint j)
    {
        yield return null;

        if (j != null)
        {
            j.breakForce = breakForce;
        }
    }

    public override IMovable UnregisterMovable(IMovable what, bool stayInHand = false)
    {
        Destroy(what.gameObject.GetComponent<HingeJoint>());
        Destroy(what.gameObject.GetComponent<HookJoint>());

        what.PhysicsController.MoveRigidbody.drag = dragBackup;
        // Resetting first clears any value left by the hinge, and a custom centre of mass is then
        // reapplied over it.
        what.PhysicsController.MoveRigidbody.ResetCenterOfMass();

        if (what.PhysicsController.SetCustomCenterOfMass) {
            what.PhysicsController.MoveRigidbody.centerOfMass = what.PhysicsController.CustomCenterOfMass;
        }

        if (!once)
        {
            once = true;
        }

        PlaySound();

        return base.UnregisterMovable(what, stayInHand);
    }

    public override Vector3 MoveOffset(IMovable movable)
    {
        if (movable.PhysicsController.hookPoint == null)
        {
            return Vector3.zero;
        }
        else
        {
            // Rotating the hook offset onto forward leaves only its length, so a local position of
            // (0,3,4) gives (0,0,5).
            return Quaternion.FromToRotation(movable.PhysicsController.hookPoint.localPosition, Vector3.forward)
                   * movable.PhysicsController.hookPoint.localPosition;
        }
    }



	/////////////////
	// SoundGenerator
	public void PlaySound() {
		// Only the Korzina type plays a sound; None stays silent.
		switch(currentSoundHookSpawnPointType) {
		case soundHookSpawnPointType.Korzina:
			MasterAudio.PlaySound3DAtTransformAndForget("BasketAttach", this.transform);
			break;
		}
		return;
	}
	/////////////////
}
