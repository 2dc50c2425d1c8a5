/*
 * A BasicPerk that exposes one float set in the inspector: the order time percentage addition.
 */
using UnityEngine;

namespace Sushi
{
    public class BePatient : BasicPerk
    {
        public float OrderTimePercentageAddition => orderTimePercentageAddition;

        [SerializeField] private float orderTimePercentageAddition;
    }
}
