using UnityEngine;

namespace Sushi
{
    /// <summary>
    /// The flag on the sushi checkout: clicking it locks or unlocks the dish placed on its
    /// checkout spot, which is possible only while a main plate is there.
    /// </summary>
    public class SushiCheckoutFlag : Clickable
    {
        [SerializeField]
        private SushiCheckoutSpawnPoint checkoutSpawnPoint;

        public SushiCheckoutSpawnPoint CheckoutSpawnPoint => checkoutSpawnPoint;

        public bool CanLockDish => checkoutSpawnPoint != null && checkoutSpawnPoint.CanLockDish;

        public bool IsDishLocked => checkoutSpawnPoint != null && checkoutSpawnPoint.IsDishLocked;

        public override void Awake()
        {
            base.Awake();
            if (checkoutSpawnPoint == null)
            {
                checkoutSpawnPoint = GetComponentInParent<SushiCheckoutSpawnPoint>();
            }
        }

        public override void OnLeftClick()
        {
            if (CanLockDish)
            {
                checkoutSpawnPoint.ToggleDishLocked();
            }
        }
    }
}
