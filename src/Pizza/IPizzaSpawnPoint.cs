/*
 * Spawn point that exposes its GameObject and a settable reference to its current pizza.
 */
using UnityEngine;

namespace Pizza {
    public interface IPizzaSpawnPoint
    {
        GameObject gameObject { get; }

        PizzaBase CurrentPizza { get; set; }
    }
}
