/*
 * Behavior-tree check that returns Success while the mutant's lure-hide flag is set, and Failure
 * otherwise.
 */
using BehaviorDesigner.Runtime.Tasks;

using Shelter.Mutants;
using UnityEngine;

namespace BehaviorTree.Conditionals
{
	public class IsSupposedToHideDueToLure : MonoConditional<Mutant>
	{
		public override TaskStatus OnUpdate()
		{
			if(!Component.IsSupposedToHideDueToLure)
				return TaskStatus.Failure;
			else
				return TaskStatus.Success;
		}
	}
}
