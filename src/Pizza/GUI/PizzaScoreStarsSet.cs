/*
 * Serializable set of four star sprites, one for each score tier from failed to gold.
 */
using UnityEngine;

namespace Pizza.GUI {
    [System.Serializable]
    public struct PizzaScoreStarsSet {
        public Sprite failed;
        public Sprite bronze;
        public Sprite silver;
        public Sprite gold;
    }
}
