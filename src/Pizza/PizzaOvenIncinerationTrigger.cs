/*
 * Leaves out of the trash count: prediction colliders, peels, pizzas owned by a peel spawn point
 * or an oven spot, and whatever the player is holding. Anything else falls through to the base
 * rule.
 */
using UnityEngine;

namespace Pizza
{
    public class PizzaOvenIncinerationTrigger : PizzaOvenTrigger
    {
        protected override bool ShouldBeCounted(Collider other)
        {
            if (other.GetComponent<CollisionPredictionController>() != null)
                return false;
            var o = other.GetComponentInParent<IMovable>();
            if (o is PizzaPeel)
                return false;
            if (o is PizzaBase pizzaBase)
            {
                if (pizzaBase.OwnerSpawnPoint is PizzaPeelPizzaSpawnpoint || pizzaBase.OwnerSpawnPoint is PizzaOvenSpot)
                    return false;
            }

            if (Player.Me.ActiveMovable == o)
            {
                return false;
            }

            return base.ShouldBeCounted(other);
        }
    }
}
