/*
 * Table grid area whose item list comes from a physics overlap of its active area, and which plays
 * the table sound when an item is registered.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Spawnpoints
{
    public class TableGridPositionsSpawnPoint : GridPositionsSpawnPoint
    {
        [SerializeField] private LayerMask collisionCheckingLayerMask;

        [SerializeField] private TableSpawnPoint.TableType tableType;
        public override List<IMovable> Movables
        {
            get
            {
                // Rebuilt by a physics query on every read, so the result reflects what is
                // physically there now.
                UpdateMovablesList();
                return movables;
            }
        }

        /// <summary>
        /// Fixed buffer: the overlap query returns at most 128 colliders, and any beyond that are
        /// left out.
        /// </summary>
        private Collider[] colliders = new Collider[128];
        private List<IMovable> movables = new List<IMovable>();

        public override void RegisterMovable(IMovable toRegister, bool copy, bool pay, bool playSound = true, bool fromSave = false)
        {
            base.RegisterMovable(toRegister, copy, pay, playSound, fromSave);
            TableSpawnPoint.PlaySound(tableType, toRegister);
        }

        private void UpdateMovablesList()
        {
            movables.Clear();
            int count = Physics.OverlapBoxNonAlloc(transform.position + activeAreaBounds.center, activeAreaBounds.extents,
                colliders, transform.rotation, collisionCheckingLayerMask);

            for (int i = 0; i < count; i++)
            {
                // One item may own several colliders, so parent lookups are de-duplicated.
                IMovable findMovableComponent = colliders[i].GetComponentInParent<IMovable>();
                if (findMovableComponent != null 
                    && !movables.Contains(findMovableComponent))
                {
                    movables.Add(findMovableComponent);
                }
            }
        }
    }
}
