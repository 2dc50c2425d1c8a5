/*
 * A spawn point that accepts a peel only while it carries no pizza and checks every other movable
 * the way a plain spawn point does.
 */
namespace Pizza
{
    public class PizzaPeelPizzaSpawnpoint : SpawnPoint
    {
        protected override bool CheckMove(IMovable movable)
        {
            if (movable is PizzaPeel peel)
            {
                return peel.AttachedPizza == null;
            }
            return base.CheckMove(movable);
           
        }

    }
}
