/*
 * Spawn point that keeps track of the items registered to it, or hands over to an enclosing
 * container's recursive list when it sits inside one.
 */
using System.Collections.Generic;
using LanleTix;

namespace Spawnpoints
{
    public class SpawnpointWithMovablesList : SpawnPoint
    {
        public virtual List<IMovable> Movables
        {
            get
            {
                if (parentMovableSpawnpoint is Container container)
                {
                    return container.MovablesRecursive;
                }
                
                // Remove destroyed/null movables.
                registeredMovables.RemoveAll(m => m == null || m.Equals(null));

                // Remove movables that have moved to another bounds spawn point.
                registeredMovables.RemoveAll(
                    m => m.OwnerSpawnPoint != this && m.OwnerSpawnPoint != default);
                
                return registeredMovables;
            }
        }
        
        protected List<IMovable> registeredMovables = new List<IMovable>();

        protected IMovableSpawnPointRegisterHandler parentMovableSpawnpoint;

        public override void Awake()
        {
            // Found before base.Awake runs, and searched from this object upward.
            parentMovableSpawnpoint = GetComponentInParent<IMovableSpawnPointRegisterHandler>();
            base.Awake();
        }

        public virtual void HandleMovables(List<IMovable> movablesList)
        {
            foreach (IMovable movable in movablesList)
            {
                // Each item is handed to the actions manager separately, in list order.
                Singleton<ActionsManager>.Me.Move(movable, this);
            }
        }
    }
}
