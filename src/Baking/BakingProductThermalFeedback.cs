/*
 * Finds the IBakeable on this object or one of its parents once in Awake and listens to its
 * bake-points changes until OnDestroy; when none is found, nothing is subscribed.
 */
using UnityEngine;

namespace Baking
{
    public class BakingProductThermalFeedback : MonoBehaviour
    {
        private IBakeable Bakeable { get; set; }

        protected virtual void Awake()
        {
            Bakeable = GetComponentInParent<IBakeable>();
            if (Bakeable != null)
            {
                Bakeable.BakePointsChanged += BakeableOnBakePointsChanged;
            }
        }

        protected virtual void OnDestroy()
        {
            if (Bakeable != null)
            {
                Bakeable.BakePointsChanged -= BakeableOnBakePointsChanged;
            }
        }

        private void BakeableOnBakePointsChanged()
        {
        }
    }
}
