/*
 * Inspector-set record pairing an upgrade level number with its spawn points. Spawnpoints returns
 * the list itself, not a copy.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Baking.Checkout
{
    class BakingCheckoutLevel : MonoBehaviour
    {
        [SerializeField]
        private int upgradeLevel;
        [SerializeField]
        private List<SpawnPoint> spawnpoints = new List<SpawnPoint>();

        public int Level => upgradeLevel;
        public List<SpawnPoint> Spawnpoints => spawnpoints;
    }
}
