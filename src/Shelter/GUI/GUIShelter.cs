/*
 * Scene-level holder of the shelter's GUI panels, reached through the temporal singleton's Me, as
 * GUIDayStart does when checking Movies. Each serialized panel is exposed read-only. SpawnHover is
 * the one piece of behaviour: it creates a plant pot marker under the markers parent, sets it up
 * for the given pot and records it.
 */
using System.Collections.Generic;
using Shelter.Farm;
using UnityEngine;
using CS.GUI;

namespace Shelter.GUI
{
    public class GUIShelter : LanleTix.TemporalSingleton<GUIShelter>
    {
        [SerializeField]
        private GUIShelterCheckout checkout;

        [SerializeField]
        private GUIShelterDaySummary daySummary;

        [SerializeField]
        private GUIShelterWorldMap worldMap;

        [SerializeField]
        private SandboxDishReview sandboxDishReview;

        [SerializeField]
        private GUIShelterPopup welcomePopup;

        [SerializeField]
        private GUIRifle guiRifle;

        [SerializeField]
        private GUIFastDelivery fastDelivery;

        [SerializeField]
        private GUIShelterProductNotifications productNotifications;

        [SerializeField]
        private GUIShelterNPCHintView npcHintView;

        [SerializeField]
        private GUIDayStart dayStart;

        [SerializeField]
        private GUIShelterSmallPopup smallPopup;

        [SerializeField]
        private GUIMovies movies;

        [SerializeField]
        private GUICredits credits;

        [SerializeField]
        private GUIPlantPotHover plantPotHoverPrefab;

        [SerializeField]
        private Transform plantPotMarkersParent;

		[SerializeField]
		private GUIShelterGameContinuationPopup gameContinuationPopup;

		/// <summary>
		/// Every marker spawned through SpawnHover is added here. Nothing here removes them.
		/// </summary>
		private List<GUIPlantPotHover> spawnedPlantPotHovers = new List<GUIPlantPotHover>();

		public GUIShelterCheckout Checkout => checkout;

        public GUIShelterDaySummary DaySummary => daySummary;
        
        public GUIShelterWorldMap WorldMap => worldMap;

        public SandboxDishReview SandboxDishReview => sandboxDishReview;

        public GUIShelterPopup WelcomePopup => welcomePopup;

        public GUIRifle GUIRifle => guiRifle;

        public GUIFastDelivery FastDelivery => fastDelivery;

        public GUIShelterProductNotifications ProductNotifications => productNotifications;

        public GUIShelterNPCHintView NpcHintView => npcHintView;

        public GUIDayStart DayStart => dayStart;

        public GUIShelterSmallPopup SmallPopup => smallPopup;

        public GUIMovies Movies => movies;

        public GUICredits Credits => credits;

		public GUIShelterGameContinuationPopup GameContinuationPopup => gameContinuationPopup;

		public void SpawnHover(PlantPot plantPot)
        {
            // Parenting at creation places the marker in the GUI hierarchy before Setup may
            // activate or fade it.
            GUIPlantPotHover hover = Instantiate(plantPotHoverPrefab, plantPotMarkersParent);
            hover.Setup(plantPot);
            spawnedPlantPotHovers.Add(hover);
        }
    }
}
