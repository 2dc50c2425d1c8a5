/*
 * A BasicPerk that exposes one inspector-set float, the rice cooker time decrease percentage, as a
 * read-only property.
 */
using UnityEngine;

namespace Sushi
{
    public class RiceRenegade : BasicPerk
    {
        public float RiceCookerTimeDecreasePercentage => riceCookerTimeDecreasePercentage;

        [SerializeField] private float riceCookerTimeDecreasePercentage;
    }
}
