/*
 * Holds a single decoration flag, IsCheeseIntersectionEnabled, which defaults to true.
 */
using System;
using UnityEngine;

namespace Pizza
{
    [Serializable]
    public class PizzaDecorationConstants
    {
        public bool IsCheeseIntersectionEnabled
        {
            get { return isCheeseIntersectionEnabled; }
        }

        [SerializeField] private bool isCheeseIntersectionEnabled = true;
    }
}
