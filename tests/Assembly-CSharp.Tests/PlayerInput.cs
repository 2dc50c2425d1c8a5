using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// The player's part through the input stand-in: the player steps within reach of an object and
/// turns the look to it with the mouse axes (as MouseLook reads them), and presses the mouse.
/// </summary>
internal static class PlayerInput
{
	// Well within the kitchen's click reach (2 units).
	private const float Reach = 1.2f;

	/// <summary>
	/// The player stands within reach of the target and looks at the middle of what the ray can hit of it.
	/// </summary>
	public static void AimAt(Component target)
	{
		Transform eye = Camera.main.transform;
		Collider[] colliders = target.GetComponentsInChildren<Collider>().Where(c => !c.isTrigger && c.enabled).ToArray();
		Vector3 point = colliders.Length > 0 ? colliders[0].bounds.center : target.transform.position;
		Vector3 away = eye.position - point;
		away.y = 0f;
		if ((eye.position - point).magnitude > Reach)
		{
			Player.Me.transform.position += point + away.normalized * Reach - new Vector3(eye.position.x, point.y, eye.position.z);
			EngineLoop.Step();
		}
		MouseLook look = Player.Me.m_MouseLook;
		// With the game's smooth look on, the view eases toward where the mouse turned it, in the fixed steps
		// (two in some frames): the mouse moves half the way each time and waits for the view to settle.
		float share = look.smooth ? 0.5f : 1f;
		for (int i = 0; i < 100 && Vector3.Angle(eye.forward, point - eye.position) > 0.05f; i++)
		{
			Vector3 local = Quaternion.Inverse(Player.Me.transform.rotation) * (point - eye.position);
			float pitch = -Mathf.Atan2(local.y, new Vector2(local.x, local.z).magnitude) * Mathf.Rad2Deg;
			Input.SetAxis("Mouse X", share * Mathf.Atan2(local.x, local.z) * Mathf.Rad2Deg / look.XSensitivity);
			Input.SetAxis("Mouse Y", share * Mathf.DeltaAngle(pitch, eye.localEulerAngles.x) / look.YSensitivity);
			EngineLoop.Step();
			Input.SetAxis("Mouse X", 0f);
			Input.SetAxis("Mouse Y", 0f);
			for (int still = 0, frames = 0; look.smooth && still < 5 && frames < 600; frames++)
			{
				Quaternion last = eye.rotation;
				EngineLoop.Step();
				still = Quaternion.Angle(last, eye.rotation) < 0.01f ? still + 1 : 0;
			}
		}
		EngineLoop.Step();
	}

	/// <summary>
	/// Presses the mouse button for a frame and lets it go.
	/// </summary>
	public static void Click(int button = 0)
	{
		Input.SetMouseButton(button, true);
		EngineLoop.Step();
		Input.SetMouseButton(button, false);
		EngineLoop.Step();
	}

	public static void ClickOn(Component target, int button = 0)
	{
		AimAt(target);
		Click(button);
	}

	/// <summary>
	/// Holds the mouse button until the condition holds or the frames run out; false when they ran out.
	/// </summary>
	public static bool Hold(int button, Func<bool> until, int maxFrames)
	{
		Input.SetMouseButton(button, true);
		bool done = EngineLoop.StepUntil(until, maxFrames);
		Input.SetMouseButton(button, false);
		EngineLoop.Step();
		return done;
	}
}
