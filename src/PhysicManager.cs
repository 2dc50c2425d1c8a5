using System;
using LanleTix;
using UnityEngine;

/// <summary>
/// Holds the kitchen-wide gravity state. NoGravity zeroes the physics gravity; Gravity brings back the
/// value that was in force before. Listeners hear each change through GravityStateChanged.
/// </summary>
public class PhysicManager : Singleton<PhysicManager>
{
	public event Action<GravityState> GravityStateChanged;

	private Vector3 normalGravity;

	public GravityState GravityState { get; private set; } = GravityState.Gravity;

	public void SetGravityState(GravityState gravityState)
	{
		if (GravityState == gravityState)
		{
			return;
		}

		if (gravityState == GravityState.NoGravity)
		{
			normalGravity = Physics.gravity;
			Physics.gravity = Vector3.zero;
		}
		else
		{
			Physics.gravity = normalGravity;
		}

		GravityState = gravityState;
		GravityStateChanged?.Invoke(gravityState);
	}
}
