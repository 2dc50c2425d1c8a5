using BehaviorDesigner.Runtime.Tasks;

using Shelter.Mutants;
using UnityEngine;

namespace BehaviorTree.Tasks
{
	public class SetEndPointAsNextPoint : MonoAction<Mutant>
	{
		public override TaskStatus OnUpdate()
		{
			// A null target with directRouteToEnd set asks the mutant for its end-point route
			// even if that point is not reachable.
			Component.CalculateMovementRoute(null, directRouteToEnd: true);
			return TaskStatus.Success;
        }
    }
}
