/*
 * Base class for customer GUI panels. Subclasses decide which customer behaviour they can show and
 * when they turn on or off. Every frame the panel turns on the horizontal plane to face the
 * player.
 */
using UnityEngine;
using LanleTix;

namespace Sushi.GUI.Customers
{
	public abstract class SushiCustomerGUI : MonoBehaviour
	{
		public abstract bool IsActive { get; protected set; }

		public abstract bool IsValidForBehaviour(ICustomerBehaviour customerBehaviour);
		public abstract void Activate(ICustomerBehaviour customerBehaviour);
		public abstract void Deactivate();

		protected virtual void Update()
		{
			var playerPosition = Player.Me.transform.position;
			var currentPosition = transform.position;
			// The height difference is zeroed so the panel only yaws and never tilts toward the
			// player.
			var direction = (playerPosition - currentPosition).With(y: 0);

			transform.rotation = Quaternion.LookRotation(-direction);
		}
	}
}
