/*
 * Spawn point that accepts a spice mill only while it is empty and the base check passes.
 */
using UnityEngine;

namespace Pizza.Decoration
{
    public class PizzaDecorationSpiceMillSpawnPoint : SpawnPoint
    {
        protected override bool CheckMove(IMovable movable)
        {
            return spawn == null && movable as SpiceMillProduct != null && base.CheckMove(movable);
        }
    }
}
