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
	/// The player stands within reach of the target (or, to aim from afar, stays where they are) and looks at the middle
	/// of what the ray can hit of it.
	/// </summary>
	public static void AimAt(Component target, bool stepUp = true)
	{
		Collider[] colliders = target.GetComponentsInChildren<Collider>().Where(c => !c.isTrigger && c.enabled).ToArray();
		AimAt(colliders.Length > 0 ? colliders[0].bounds.center : target.transform.position, stepUp);
	}

	/// <summary>
	/// The player stands within reach of the point (or stays where they are) and looks at it.
	/// </summary>
	public static void AimAt(Vector3 point, bool stepUp = true)
	{
		Transform eye = Camera.main.transform;
		Vector3 away = eye.position - point;
		away.y = 0f;
		if (stepUp && (eye.position - point).magnitude > Reach)
		{
			Player.Me.transform.position += point + away.normalized * Reach - new Vector3(eye.position.x, point.y, eye.position.z);
			EngineLoop.Step();
		}
		// The mouse moves half the turn left in a frame: the look turns on each physics step, and a frame may hold
		// two; with smoothing on, the look then eases to where the mouse turned it, so the player waits for it.
		MouseLook look = Player.Me.m_MouseLook;
		for (int i = 0; i < 40 && Vector3.Angle(eye.forward, point - eye.position) > 0.05f; i++)
		{
			Vector3 local = Quaternion.Inverse(Player.Me.transform.rotation) * (point - eye.position);
			float pitch = -Mathf.Atan2(local.y, new Vector2(local.x, local.z).magnitude) * Mathf.Rad2Deg;
			Input.SetAxis("Mouse X", 0.5f * Mathf.Atan2(local.x, local.z) * Mathf.Rad2Deg / look.XSensitivity);
			Input.SetAxis("Mouse Y", 0.5f * Mathf.DeltaAngle(pitch, eye.localEulerAngles.x) / look.YSensitivity);
			EngineLoop.Step();
			Input.SetAxis("Mouse X", 0f);
			Input.SetAxis("Mouse Y", 0f);
			Quaternion seen;
			int frames = 0;
			do
			{
				seen = eye.rotation;
				EngineLoop.Step();
			}
			while (Quaternion.Angle(seen, eye.rotation) > 0.001f && ++frames < 600);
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
