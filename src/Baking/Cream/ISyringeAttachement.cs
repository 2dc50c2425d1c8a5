/*
 * A movable, ownable, clickable, saveable syringe attachment that exposes its physics, cream data,
 * end point and animations. It can reconfigure collision detection, kinematics and parent, and can
 * optionally reset its position.
 */
namespace Baking.Cream
{
	using UnityEngine;

	public interface ISyringeAttachement : IMovable, IOwnerable, IClickable, ISaveable
	{
		MovablePhysics MovablePhysics { get; }
		CreamDataDefinition CreamData { get; }
		Transform AttachementEndPoint { get; }
		PastrySyringeAttachementAnimation AnimationsComponent { get; }

		void SetupMovablePhysics(bool isDetectCollisions, bool isKinematic, Transform parent, bool shouldResetPosition = false);
	}
}
