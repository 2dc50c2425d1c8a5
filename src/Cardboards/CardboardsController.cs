/*
 * Runs breakfast, dinner and supper phases for an inspector-set list of cardboard customers.
 * Initialize, called from Start, fills all three meal slots of a dish collection with the same
 * RecipesManager recipes. It wraps that collection in a CardboardDishProvider with the
 * configuration and initializes each customer. Each Begin method makes every customer pick a dish
 * for that meal and adds up a phase time from the dishes' estimated times. FinishCurrentPhase
 * makes every customer consume its dish and sets the phase to None. The Begin methods rely on
 * Initialize having run, because they pass DishesProvider.
 */
using DarkTonic.MasterAudio;
using LanleTix;

namespace Cardboards
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    public class CardboardsController : MonoBehaviour
    {
        /// <summary>
        /// Each phase multiplier scales every selected recipe's EstimatedTime before it is added to
        /// that phase's time; 2.0 is the value until the inspector sets another.
        /// </summary>
        [Header("[ Settings ]")]
        [SerializeField]
        private float breakfastPhaseDishEstimatedTimeMultiplier = 2.0f;

        [SerializeField]
        private float dinnerPhaseDishEstimatedTimeMultiplier = 2.0f;

        [SerializeField]
        private float supperPhaseDishEstimatedTimeMultiplier = 2.0f;

        [SerializeField]
        private float singleDishServeTimeInSeconds = 30.0f;

        [Header("[ References ]")]
        [SerializeField]
        private CardboardsConfiguration cardboardsConfiguration;

        [SerializeField]
        private List<Cardboard> availableCardboardCustomers;

        /// <summary>
        /// Each phase time is zero until its Begin method runs, then holds the sum of that phase's
        /// scaled dish times.
        /// </summary>
        public TimeSpan BreakfastPhaseTime { get; private set; }

        public TimeSpan DinnerPhaseTime { get; private set; }

        public TimeSpan SupperPhaseTime { get; private set; }

        /// <summary>
        /// Each Begin method sets this after all customers have picked, and FinishCurrentPhase sets
        /// it back to None.
        /// </summary>
        public CardboardsPhase CurrentPhase { get; private set; }

        public List<Cardboard> AvailableCardboardCustomers
        {
            get { return availableCardboardCustomers; }
        }

        private CardboardDishCollection DishesCollection { get; set; }

        private CardboardDishProvider DishesProvider { get; set; }


        /// <summary>
        /// Customers are initialized after the provider exists, but they only receive it later, as
        /// an argument of the Begin methods.
        /// </summary>
        public void Initialize()
        {
            DishesCollection = new CardboardDishCollection();
            DishesCollection.SetAvailableBreakfastRecipes(LanleTix.TemporalSingleton<RecipesManager>.Me.GetRecipes());
            DishesCollection.SetAvailableDinnerRecipes(LanleTix.TemporalSingleton<RecipesManager>.Me.GetRecipes());
            DishesCollection.SetAvailableSupperRecipes(LanleTix.TemporalSingleton<RecipesManager>.Me.GetRecipes());

            DishesProvider = new CardboardDishProvider(DishesCollection, cardboardsConfiguration);

            foreach (var cardboardCustomer in AvailableCardboardCustomers)
                cardboardCustomer.Initialize();
        }

        /// <summary>
        /// Deinitializes each customer but keeps the dish collection and provider.
        /// </summary>
        public void Deinitialize()
        {
            foreach (var cardboardCustomer in AvailableCardboardCustomers)
                cardboardCustomer.Deinitialize();
        }

        /// <summary>
        /// This is also reachable from the inspector context menu, so it can run more than once and
        /// recompute BreakfastPhaseTime each time.
        /// </summary>
        [ContextMenu("BeginBreakfastPhase")]
        public void BeginBreakfastPhase()
        {
            BreakfastPhaseTime = TimeSpan.Zero;
            foreach (var cardboardCustomer in AvailableCardboardCustomers)
            {
                cardboardCustomer.SelectBreakfastDish(DishesProvider, CreateDummyDishGenerationData());

                // Phase times are reset when a phase begins, so calling this again starts a new total.
                // With a multiplier of 2, recipes of 60 and 90 give 300 seconds.
                BreakfastPhaseTime +=
                    TimeSpan.FromSeconds(cardboardCustomer.SelectedBreakfastDish.SourceRecipe.EstimatedTime *
                                         breakfastPhaseDishEstimatedTimeMultiplier);
            }

            // This runs only after every customer has a dish, so if a selection throws,
            // CurrentPhase keeps its earlier value.
            CurrentPhase = CardboardsPhase.Breakfast;
        }

        [ContextMenu("BeginDinnerPhase")]
        public void BeginDinnerPhase()
        {
            DinnerPhaseTime = TimeSpan.Zero;
            foreach (var cardboardCustomer in AvailableCardboardCustomers)
            {
                cardboardCustomer.SelectDinnerDish(DishesProvider, CreateDummyDishGenerationData());


                // DinnerPhaseTime is also reset on each call, the same as breakfast.
                DinnerPhaseTime +=
                    TimeSpan.FromSeconds(cardboardCustomer.SelectedDinnerDish.SourceRecipe.EstimatedTime *
                                         dinnerPhaseDishEstimatedTimeMultiplier);
            }

            CurrentPhase = CardboardsPhase.Dinner;
        }

        [ContextMenu("BeginSupperPhase")]
        public void BeginSupperPhase()
        {
            SupperPhaseTime = TimeSpan.Zero;
            foreach (var cardboardCustomer in AvailableCardboardCustomers)
            {
                cardboardCustomer.SelectSupperDish(DishesProvider, CreateDummyDishGenerationData());

                // SupperPhaseTime is also reset on each call, the same as breakfast.
                SupperPhaseTime +=
                    TimeSpan.FromSeconds(cardboardCustomer.SelectedSupperDish.SourceRecipe.EstimatedTime *
                                         supperPhaseDishEstimatedTimeMultiplier);
            }

            CurrentPhase = CardboardsPhase.Supper;
        }

        /// <summary>
        /// Does not check CurrentPhase, so it also runs every customer's ConsumeDish when the phase
        /// is None.
        /// </summary>
        public void FinishCurrentPhase()
        {
            TriggerCustomersConsumeTheirDishes();

            CurrentPhase = CardboardsPhase.None;
        }

        protected virtual void Start()
        {
            Initialize();
        }

        protected virtual void OnDestroy()
        {
            Deinitialize();
        }

        /// <summary>
        /// Every customer in every phase gets the same fixed values: fame 5, five positive and
        /// three negative requirements.
        /// </summary>
        private DishGenerationData CreateDummyDishGenerationData()
        {
            return new DishGenerationData()
            {
                FameLevel = 5,
                AmountOfPositiveRequirements = 5,
                AmountOfNegativeRequirements = 3,
            };
        }

        private void TriggerCustomersConsumeTheirDishes()
        {
            foreach (var cardboardCustomer in AvailableCardboardCustomers)
            {
                cardboardCustomer.ConsumeDish();
            }
        }
    }
}
