/*
 * Base for behavior-tree actions that use a component from their own GameObject, looked up on
 * first access and then cached.
 */
using BehaviorDesigner.Runtime.Tasks;

using Shelter.Mutants;
using UnityEngine;

namespace BehaviorTree
{
	public abstract class MonoAction<TComponent> : Action
	{
		TComponent component;
		public TComponent Component
		{
			get
			{
				// A failed lookup leaves the cache null, so each later access searches and logs
				// again.
				if (component == null)
				{
					component = gameObject.GetComponent<TComponent>();
					if (component == null)
						Debug.LogError($"[{this}] Failed to get component of type {typeof(TComponent)} in GameObject {gameObject.name}.", gameObject);
				}
				return component;
			}
		}
    }
}
