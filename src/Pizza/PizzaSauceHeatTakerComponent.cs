namespace Pizza
{
    using UnityEngine;
    using LanleTix;

    /// <summary>
    /// Takes the heat from <see cref="PizzaBase"/> and uses it for calculation of current state of <see cref="PizzaSauceController"/>.
    /// </summary>
    public class PizzaSauceHeatTakerComponent : MonoBehaviour
    {
        /// <summary>
        /// Minimum amount of arbitrary denominated "taken heat" within the system.
        /// Is used to establish baseline heat tolerance.
        /// </summary>
        private const float MIN_CLAMP_TAKEN_HEAT = 0f;

        /// <summary>
        /// Maximum amount of arbitrary denominated "taken heat" within the system.
        /// Is used to establish most wavy heat tolerance.
        /// </summary>
        private const float MAX_CLAMP_TAKEN_HEAT = 200f;

        /// <summary>
        /// Minimum amount of arbitrary denominated "remaped taken heat" within the system.
        /// Is used to establish baseline latest adquate remaped heat tolerance.
        /// </summary>
        private const float MIN_REMAPED_TAKEN_HEAT = 0f;

        /// <summary>
        /// Maximum amount of arbitrary denominated "remaped taken heat" within the system.
        /// Is used to establish most wavy remaped heat tolerance.
        /// </summary>
        private const float MAX_REMAPED_TAKEN_HEAT = 1f;

        /// <summary>
        /// The arbitrary amount of heat to adjust for by inflation.<br/>
        /// An adjustment to <see cref="takenHeat" /> to evenly fix <see cref="PizzaBase"/> systems.
        /// </summary>
        private const float CAP_ADJUST_FOR_TAKEN_HEAT = 120f;

        /// <summary>
        /// Reference to the obtained instance of <see cref="PizzaBase"/> that is used for communication with other components
        /// and for obtaining info about current heat.
        /// </summary>
        [SerializeField]
        private PizzaBase pizzaBase;

        /// <summary>
        /// Multiplier used to adjust the underheated pizza base faster.
        /// </summary>
        [SerializeField]
        private float underMultiplierBake;

        /// <summary>
        /// Multiplier used to adjust the overheated pizza base faster.
        /// </summary>
        [SerializeField]
        private float overMultiplierBake;

        /// <summary>
        /// Current amount of taken heat from <see cref="PizzaBase"/>.
        /// </summary>
        [SerializeField] [ReadOnly]
        private float takenHeat;

        /// <summary>
        /// If enabled user can control <see cref="debugTakenHeat"/>.
        /// </summary>
        [Header("[ Debug Control ]")]
        [SerializeField]
        private bool enableDebugInput;

        /// <summary>
        /// Simulates changes of taken heat from <see cref="PizzaBase"/>
        /// </summary>
        [Range(MIN_CLAMP_TAKEN_HEAT, MAX_CLAMP_TAKEN_HEAT)]
        public float debugTakenHeat;

        /// <summary>
        /// The pizza sauce resources data for the currently selected pizza sauce recipe.
        /// </summary>
        private PizzaSauceResourcesData pizzaSauceResourcesData;

        /// <summary>
        /// The flag that signifies whether the takenHeat has already been adjusted for inflation.
        /// </summary>
        private bool adjusted;

        /// <summary>
        /// Stores prevously selected recipe id that was used for pizza sauce
        /// </summary>
        private int previousPizzaSauceRecipeID = int.MinValue;

        /// <summary>
        /// Stores currently selected recipe id that is used for pizza sauce
        /// </summary>
        private int currentPizzaSauceRecipeID = int.MinValue;

        /// <summary>
        /// Array of materials that correspond to stages of the takenHeat.
        /// </summary>
        private Material[] pizzaSauceStageMaterials = new Material[4];

        /// <summary>
        /// Gets or sets <see cref="takenHeat"/>.
        /// </summary>
        public float TakenHeat { get => takenHeat; set => takenHeat = value; }

        private void Awake()
        {
            // Every heat event from the pizza base flows through PizzaBaseOnHeatTaken; the handler
            // is removed again in OnDestroy.
            this.pizzaBase.OnHeatTaken += this.PizzaBaseOnHeatTaken;
        }

        private void Update()
        {
            // Debug mode overwrites the heat with the inspector value and passes zero heat, so
            // only the recipe check, the one-time adjustment, clamping and materials run.
            if (enableDebugInput)
            {
                takenHeat = debugTakenHeat;
                PizzaBaseOnHeatTaken(MIN_CLAMP_TAKEN_HEAT);
            }
        }

        /// <summary>
        /// Atempts to adjust <see cref="takenHeat"/> by the adequate amount of <paramref name="value"/>,
        /// this should be called by the event from <see cref="pizzaBase"/> object,
        /// and will update sauce materials when a sauce recipe is detected.
        /// </summary>
        /// <param name="value">The heat.</param>
        public void PizzaBaseOnHeatTaken(float value)
        {
            // No sauce stats maps to int.MinValue, which both starts the recipe-change check and
            // suppresses material updates below.
            this.currentPizzaSauceRecipeID = this.GetPizzaSauceRecipeID() ?? int.MinValue;

            if (this.currentPizzaSauceRecipeID != this.previousPizzaSauceRecipeID)
            {
                this.OnPizzaSauceRecipeIDChange();
            }

            // The one-time adjustment runs before the multiplier is chosen, so the first step that
            // arrives at or above 120 starts from 100 with the under multiplier.
            this.AdjustTakenHeat();

            // Heat above 120 uses overMultiplierBake, otherwise underMultiplierBake; e.g. heat 130
            // with value 2 and over multiplier 1.5 gives 133.
            var multiplier = this.takenHeat > CAP_ADJUST_FOR_TAKEN_HEAT ? this.overMultiplierBake : this.underMultiplierBake;
            var heatToBeAdded = this.takenHeat + (value * multiplier);
            // Taken heat always stays within 0 to 200, whatever the multiplier or a negative
            // value.
            this.takenHeat = Mathf.Clamp(heatToBeAdded, MIN_CLAMP_TAKEN_HEAT, MAX_CLAMP_TAKEN_HEAT);

            // Materials are only blended once a sauce recipe exists, since stage materials and
            // resources data are loaded per recipe.
            if (this.currentPizzaSauceRecipeID != int.MinValue)
            {
                this.UpdateMaterials();
            }
        }

        /// <summary>
        /// Attempts to adjust the taken heat reference so that slightly lowered CAP_ADJUST_FOR_TAKEN_HEAT
        /// is used to measure takenHeat. Helps with adjusting the inflated takenHeat.
        /// </summary>
        public void AdjustTakenHeat()
        {
            // Fires at most once per component: the first time heat reaches 120 it drops to 100,
            // and later values above 120 stay.
            if(this.takenHeat >= CAP_ADJUST_FOR_TAKEN_HEAT && !this.adjusted)
            {
                this.takenHeat = 100f;
                this.adjusted = true;
            }
        }

        /// <summary>
        /// Obtains the recipe id based on the pizza ingredients of the owner pizza.
        /// </summary>
        /// <returns>The recipe id otherwise null if not detected any ingredients.</returns>
        private int? GetPizzaSauceRecipeID()
        {
            // Null when the pizza has no sauce stats.
            return this.pizzaBase.PizzaIngredientsComponent.PizzaSauceStats?.RecipeID;
        }

        /// <summary>
        /// Updates the pizza sauce resources data stored in the component for pizza sauce of selected recipe id.
        /// </summary>
        private void OnPizzaSauceRecipeIDChange()
        {
            var pizzaSauceConfiguration = Game.Configurations.Pizza.Sauce;
            this.pizzaSauceResourcesData = pizzaSauceConfiguration.GetPizzaSauceResourcesDataByRecipeID(this.currentPizzaSauceRecipeID);
            this.pizzaSauceStageMaterials = pizzaSauceConfiguration.GetPizzaSauceMaterialsByRecipeID(this.currentPizzaSauceRecipeID);
            // Recording the ID here keeps resources and materials from being reloaded on every
            // heat event.
            this.previousPizzaSauceRecipeID = this.currentPizzaSauceRecipeID;
        }

        /// <summary>
        /// Updates pizza sauce materials by ingredients and stage of "Pizza Sauce Transition Ratios" of pizza sauce resources data
        /// </summary>
        private void UpdateMaterials()
        {
            // The three transition ratios split heat into stages 0-1, 1-2 and 2-3, each remapped
            // to 0..1; e.g. ratios 40 and 80 with heat 60 give a 0.5 blend of stages 0 and 1. The
            // last stage runs from the third ratio up to 200.
            var onionGarlicRatio = this.pizzaSauceResourcesData.StageOneTwoTransitionRatio;
            var garlicSpiceRatio = this.pizzaSauceResourcesData.StageTwoThreeTransitionRatio;
            var spicyPepperonoRatio = this.pizzaSauceResourcesData.StageThreeFourTransitionRatio;

            if (this.takenHeat >= onionGarlicRatio && this.takenHeat < garlicSpiceRatio)
            {
                var lerpValue = this.takenHeat.RemapValue(onionGarlicRatio, garlicSpiceRatio, MIN_REMAPED_TAKEN_HEAT, MAX_REMAPED_TAKEN_HEAT);

                this.pizzaBase.PizzaSauceController.LerpMaterials(this.pizzaSauceStageMaterials[0], this.pizzaSauceStageMaterials[1], lerpValue);
            }
            else if (this.takenHeat >= garlicSpiceRatio && this.takenHeat < spicyPepperonoRatio)
            {
                var lerpValue = this.takenHeat.RemapValue(garlicSpiceRatio, spicyPepperonoRatio, MIN_REMAPED_TAKEN_HEAT, MAX_REMAPED_TAKEN_HEAT);

                this.pizzaBase.PizzaSauceController.LerpMaterials(this.pizzaSauceStageMaterials[1], this.pizzaSauceStageMaterials[2], lerpValue);
            }
            else if (this.takenHeat >= spicyPepperonoRatio && this.takenHeat <= MAX_CLAMP_TAKEN_HEAT)
            {
                var lerpValue = this.takenHeat.RemapValue(spicyPepperonoRatio, MAX_CLAMP_TAKEN_HEAT, MIN_REMAPED_TAKEN_HEAT, MAX_REMAPED_TAKEN_HEAT);

                this.pizzaBase.PizzaSauceController.LerpMaterials(this.pizzaSauceStageMaterials[2], this.pizzaSauceStageMaterials[3], lerpValue);
            }
            else
            {
                // Heat below the first transition ratio shows stage 0 unblended; the stage
                // materials array needs at least four entries for the other branches.
                this.pizzaBase.PizzaSauceController.LerpMaterials(this.pizzaSauceStageMaterials[0], this.pizzaSauceStageMaterials[0], MAX_REMAPED_TAKEN_HEAT);
            }
        }

        /// <summary>
        /// Removes events.
        /// </summary>
        private void OnDestroy()
        {
            // Unsubscribing stops the pizza base from calling into a destroyed component.
            this.pizzaBase.OnHeatTaken -= this.PizzaBaseOnHeatTaken;
        }
    }
}
