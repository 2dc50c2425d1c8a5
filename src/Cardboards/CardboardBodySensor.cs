/*
 * Exposes a Damaged event and a BurningPercentage reading for a cardboard body.
 */
using System;

namespace Cardboards
{
    using UnityEngine;

    public class CardboardBodySensor : MonoBehaviour
    {
        public event Action Damaged;

        public float BurningPercentage {
            get {
                return 0f;
            }
        }
    }
}
