/*
 * A MultiplePerDayPerk that exposes a dish pay multiplier, which defaults to 2.0 in the inspector.
 */
using UnityEngine;

namespace Sushi
{
    public class BigTip : MultiplePerDayPerk
    {
        public float DishPayMultiplier => dishPayMultiplier;
        [SerializeField] private float dishPayMultiplier = 2.0f;
    }
}
