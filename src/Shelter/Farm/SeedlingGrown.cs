/*
 * The harvestable model of a grown seedling. While it is hovered and not yet harvested, it
 * forwards input to its PlantPot. SpawnCrop turns it into stock of its product and queues a
 * notification.
 */
using UnityEngine;

namespace Shelter.Farm
{
    public class SeedlingGrown : Clickable
    {
        [SerializeField] private int SpawnProductID;
        public bool CanRotate => canRotate;

        [SerializeField]
        private int baseCountInSpawner = 5;

        [SerializeField] private bool canRotate = true;
        private int startCount;
        /// <summary>
        /// The base count times the owner's multiplier, rounded; for example, 5 × 1.5 = 7.5 rounds
        /// to 8. SetOwner must have run first.
        /// </summary>
        public int ProductsCount => Mathf.RoundToInt (baseCountInSpawner * owner.CropCountMultiplier);
        private PlantPot owner;

        public bool AlreadyHarvested { get; private set; }
        public int SpawnID => SpawnProductID;

        private void Update ()
        {
            if (AlreadyHarvested)
            {
                return;
            }

            if (IsHovered)
            {
                owner.HandleGrownInput ();
            }
        }

        public override void OnHover (bool over, bool beforeClick,
                                      bool LookForRange = true)
        {
            // A pre-click check also counts as hovering.
            base.OnHover ((over || beforeClick), beforeClick, LookForRange);
        }

        public void SpawnCrop ()
        {
            if (!LanleTix.TemporalSingleton<ProductsManager>.Me
                    .IsProductUnlocked (SpawnProductID))
            {
                LanleTix.TemporalSingleton<ProductsManager>.Me.UnlockProduct (
                    SpawnProductID, false);
            }

            Game.CurrentShelterGameService.LimitedProductManager.Add (SpawnProductID, ProductsCount);
            var shelterNotificationIds =
                new ShelterNotificationIds (AssetBundleType.PARTS,
                                            SpawnProductID, ProductsCount);

            LanleTix.TemporalSingleton<Shelter.GUI.GUIShelter>.Me.ProductNotifications
                .AddNotificationToQueue (
                    shelterNotificationIds);
            // Set last; from then on Update stops forwarding input.
            AlreadyHarvested = true;
        }

        public void SetOwner (PlantPot owner)
        {
            this.owner = owner;
            // Hover is redirected to the pot.
            customHoverTarget = owner;
        }
    }
}
