/*
 * Behavior-tree check that returns Success when this mutant has an end spawn point, and Failure
 * otherwise.
 */
using BehaviorDesigner.Runtime.Tasks;

using UnityEngine;

using Shelter.Mutants;

namespace BehaviorTree.Conditionals
{
	public class DoesMutantHaveEndPoint : MonoConditional<Mutant>
	{
		public override TaskStatus OnUpdate()
		{
			if(!Component.EndSpawnPoint)
				return TaskStatus.Failure;
			else
				return TaskStatus.Success;
        }
    }
}
