/*
 * Connects a dish spot, a consumption controller, a body sensor and a preference cloud for one
 * cardboard figure. Each Select method asks a CardboardDishProvider for a request for its meal. It
 * stores the request both as that meal's selection and as CurrentDish, refreshes the cloud icons,
 * then raises that meal's event. ConsumeDish passes the container in the dish spot to the
 * consumption controller and raises DishEaten when the controller calls back. Initialize hooks the
 * spot to its spawn point's events, and Deinitialize unhooks it.
 */
using System;
using LanleTix;

namespace Cardboards
{
    using UnityEngine;
    using Consumption;

    public class Cardboard : MonoBehaviour
    {
        [SerializeField]
        private CardboardDishSpot dishSpot;
        [SerializeField]
        private ContainerContentConsumptionController containerContentConsumer;
        [SerializeField]
        private CardboardBodySensor bodySensor;
        
        [SerializeField] private CardboardCloudController cloud;

        /// <summary>
        /// Holds the last request chosen for any meal, so each Select call overwrites it whichever
        /// meal it is for.
        /// </summary>
        public CardboardDishRequestData CurrentDish { get; private set; }

        public CardboardDishRequestData SelectedBreakfastDish { get; private set; }
        public event Action BreakfastDishSelected;

        public CardboardDishRequestData SelectedDinnerDish { get; private set; }
        public event Action DinnerDishSelected;

        public CardboardDishRequestData SelectedSupperDish { get; private set; }
        public event Action SupperDishSelected;
        public event Action DishEaten;

        public CardboardDishSpot DishSpot
        {
            get { return dishSpot; }
        }

        public CardboardBodySensor BodySensor
        {
            get { return bodySensor; }
        }

        public CardboardCloudController Cloud {
            get { return cloud; }
        }
        

        /// <summary>
        /// Call once per Deinitialize: calling it twice subscribes the spot's handlers twice, and
        /// every spot event then fires twice.
        /// </summary>
        public void Initialize()
        {
            DishSpot.Initialize();
        }

        public void Deinitialize()
        {
            DishSpot.Deinitialize();
        }



        /// <summary>
        /// The provider picks a random breakfast recipe at the generation data's fame level and
        /// builds the positive and negative requirements for it.
        /// </summary>
        public void SelectBreakfastDish(CardboardDishProvider dishCollection, DishGenerationData dishGeneratorData)
        {
            SelectedBreakfastDish = dishCollection.GetBreakfastDishRequest(dishGeneratorData);
            
            // Assigned before SetPreferences because the cloud builds its icons from a cardboard's
            // CurrentDish, not from the meal-specific property.
            CurrentDish = SelectedBreakfastDish;

            Cloud.SetPreferences();

            // Raising an event with no subscribers would throw a NullReferenceException, so it is
            // checked first.
            if (BreakfastDishSelected != null)
            {
                BreakfastDishSelected();
            }
        }

        /// <summary>
        /// Follows the same order as breakfast: store the request, set CurrentDish, refresh the
        /// cloud, then raise the event.
        /// </summary>
        public void SelectDinnerDish(CardboardDishProvider dishCollection, DishGenerationData dishGeneratorData)
        {
            SelectedDinnerDish = dishCollection.GetDinnerDishRequest(dishGeneratorData);
            CurrentDish = SelectedDinnerDish;

            Cloud.SetPreferences();
			
            if (DinnerDishSelected != null)
            {
                DinnerDishSelected();
            }
        }

        public void SelectSupperDish(CardboardDishProvider dishCollection, DishGenerationData dishGeneratorData)
        {
            SelectedSupperDish = dishCollection.GetSupperDishRequest(dishGeneratorData);
            CurrentDish = SelectedSupperDish;

            Cloud.SetPreferences();

            if (SupperDishSelected != null)
            {
                SupperDishSelected();
            }
        }

        public int RateDish(Recipe recipe)
        {
            return 0;
        }

        /// <summary>
        /// DishInSpot is null when the spot holds nothing or holds something that is not a
        /// Container.
        /// </summary>
        public void ConsumeDish()
        {
            containerContentConsumer.ConsumeContainer(DishSpot.DishInSpot, HandleOnContainerContentConsumed);
        }

        /// <summary>
        /// Passed to the consumer as its completion callback, so DishEaten fires only when the
        /// consumer invokes it.
        /// </summary>
        private void HandleOnContainerContentConsumed()
        {
            if (DishEaten != null)
            {
                DishEaten();
            }
        }
    }
}
