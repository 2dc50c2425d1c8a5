// Stand-in for PhysSound: an object that would play impact and slide sounds; the game ticks it through its own ITicking (so the game's project compiles this file), and each tick it tracks its rigidbody's speed, plays nothing.
using UnityEngine;

namespace PhysSound
{
	public class PhysSoundObject : MonoBehaviour, ITicking
	{

		public int TickCount { get; private set; }
		public float LastSpeed { get; private set; }

		public void Tick()
		{
			TickCount++;
			var body = GetComponent<Rigidbody>();
			LastSpeed = body != null ? body.velocity.magnitude : 0f;
		}
	}
}
