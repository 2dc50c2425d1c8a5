/*
 * Container plate that takes a pizza from a held pizza peel.
 */
using Pizza;
using UnityEngine;
using System.Linq;

public class PizzaPlate : Container
{
    [Header("Pizza Plate")]
    [SerializeField]
    private ContextObjectData peelContextData;

    public ContextObjectData PeelContextData => peelContextData;

    public bool HasPizza => MovablesRecursive.Any(x => x is Pizza.PizzaBase);

    public override void OnLeftClick()
    {
        // Runs only for a held peel carrying a pizza over an empty plate; if the collision check
        // finds no collision, the pizza is hidden and the peel-to-plate strategy runs, and base
        // handling happens in every case.
        if(Player.Me.ActiveMovable is PizzaPeel pizzaPeel &&
            pizzaPeel.AttachedPizza && 
            MovablesRecursive.Count == 0)
        {
            LanleTix.Singleton<ActionsManager>.Me.PredictCollision(pizzaPeel, MainSpawnPoint, (bool value) =>
            {
                if(!value)
                {
                    pizzaPeel.AttachedPizza.SetPizzaInvisibleForContainer();

                    // The source is whatever the player holds when the callback runs.
                    ContextObjectData source = Player.Me.ActiveMovable.gameObject.GetComponent<ContextObjectData>();

                    ContextObjectData destination = PeelContextData;

                    LanleTix.Singleton<ContextStrategyController>.Me.Execute(source, destination);
                }
            });
        }
        base.OnLeftClick();
    }
}
