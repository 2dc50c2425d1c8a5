/*
 * Groups baking settings into one asset-menu ScriptableObject node. Scalar values, ids and a lock
 * key sit on the node itself, while related settings live in nested serializable classes that the
 * node returns by reference. Each setting is a private serialized field read through a getter,
 * except in the attribute classes with public fields and in ParcelConfiguration, whose properties
 * also have setters. Nothing here computes values; code that reads the node interprets them.
 */
using System.Collections.Generic;
using UnityEngine;



namespace Configuration
{

    [CreateAssetMenu(fileName = "BakingConfigurationNode",
    menuName = "Configuration/Baking/Configuration Node")]
    public class BakingConfigurationNode : ScriptableObjectConfigurationNode
    {

        public float BakePointsMargin => bakePointsMargin;

        public KneadingAttributes KneadingAttributes => kneadingAttributes;
        public BlendingAttributes BlendingAttributes => blendingAttributes;
        public CheckoutAttributes CheckoutAttributes => checkoutAttributes;

        public int  DoughTemplateID => doughTemplateID;
        public int  BatterID => batterID;

        public ExtraPlayerStats ExtraPlayerStats => extraPlayerStats;
        public ParcelConfiguration ParcelData => parcelData;

        public float FillingValueMultipler => fillingValueMultipler;

        public PlayerTiersCollection PlayerTierRanges => playerTierRanges;

        public BakingTimeManagerData BakingTimeManagerData => bakingTimeManagerData;

        public string HomeMadeLockKey => homeMadeLockKey;

        [SerializeField]
        private float   bakePointsMargin;

        /// <summary>
        /// Unity's serializer creates instances for serializable class fields when the asset loads,
        /// so these null initializers only hold before deserialization.
        /// </summary>
        [SerializeField]
        private KneadingAttributes      kneadingAttributes  = null;
        [SerializeField]
        private BlendingAttributes      blendingAttributes  = null;
        [SerializeField]
        private CheckoutAttributes      checkoutAttributes  = null;

        [SerializeField]
        private int doughTemplateID;
        [SerializeField]
        private int batterID;

        [SerializeField]
        private ParcelConfiguration     parcelData          = null;

        [SerializeField]
        private float       fillingValueMultipler;

        [SerializeField]
        private PlayerTiersCollection   playerTierRanges    = null;

        [SerializeField]
        private BakingTimeManagerData    bakingTimeManagerData = null;

        [SerializeField]
        private ExtraPlayerStats    extraPlayerStats = null;

        /// <summary>
        /// Default key for new assets; a value saved in the asset replaces it on load.
        /// </summary>
        [SerializeField]
        private string homeMadeLockKey = "DLC_CC_homedgh";
    }

    /// <summary>
    /// Scalar checkout settings have getters only, so they cannot be reassigned through this class,
    /// though the lists it returns can be edited in place.
    /// </summary>
    [System.Serializable]
    public class CheckoutAttributes
    {
        public float CheckoutCakeSoldIntervalMin => checkoutCakeSoldIntervalMin;
        public float CheckoutCakeSoldIntervalMax => checkoutCakeSoldIntervalMax;

        public float CheckoutHashtagsPriorityRate => checkoutHashtagsPriorityRate;
        public float CheckoutHashtagBaseValue => checkoutHashtagBaseValue;

        public bool CheckoutConsiderCakeScores => checkoutConsiderCakeScores;
        public float CheckoutNoHashMatchSaleChance => checkoutNoHashMatchSaleChance;

        public int BakingClientMaxHashtags => bakingClientMaxHashtags;
        public float PortionCakeTypeThreshold => portionCakeTypeThreshold;

        [SerializeField]
        private float   checkoutCakeSoldIntervalMin;
        [SerializeField]
        private float   checkoutCakeSoldIntervalMax;

        [SerializeField]
        private float   checkoutHashtagsPriorityRate;
        [SerializeField]
        private float   checkoutHashtagBaseValue;


        [SerializeField]
        private bool    checkoutConsiderCakeScores      = false;
        /// <summary>
        /// Range only limits the inspector slider to 0..1; it does not clamp values set any other
        /// way.
        /// </summary>
        [SerializeField]
        [Range(0.0f, 1.0f)]
        private float   checkoutNoHashMatchSaleChance   = 0.0f;

        [SerializeField]
        private int     bakingClientMaxHashtags;
        [SerializeField]
        private float   portionCakeTypeThreshold;

        [Header("Checkout calculation, index = count of matched hashtags")]
        [SerializeField]
        private List<int> cakePreferenceScoreMultiplers   = new List<int>();
        [SerializeField]
        private List<int> cookiesPreferenceScoreMultiplers = new List<int>();
        [SerializeField]
        private List<int> nothingPreferenceScoreMultiplers        = new List<int>();

        /// <summary>
        /// Defaults 3, 2 and 1 apply to new assets only; saved values replace them.
        /// </summary>
        [SerializeField]
        private int cakeFunctionScoreTreshold = 3;
        [SerializeField]
        private int cakeFunctionSubAboveTreshold = 2;
        [SerializeField]
        private int cakeFunctionValueBelowTreshold = 1;

        [SerializeField]
        private List<float> chancePropertiesToRequirements = new List<float>();

        /// <summary>
        /// As with the sale chance above, Range bounds only the inspector input to 0..1.
        /// </summary>
        [SerializeField]
        [Range(0f, 1f)]
        private float minimumPercentageOfBindingProducts = 0;

        public List<int> CakePreferenceScoreMultiplers => cakePreferenceScoreMultiplers;
        public List<int> CookiesPreferenceScoreMultiplers => cookiesPreferenceScoreMultiplers;
        public List<int> NothingPreferenceScoreMultiplers => nothingPreferenceScoreMultiplers;

        public int CakeFunctionScoreTreshold => cakeFunctionScoreTreshold;
        public int CakeFunctionSubAboveTreshold => cakeFunctionSubAboveTreshold;
        public int CakeFunctionValueBelowTreshold => cakeFunctionValueBelowTreshold;

        public List<float> ChancePropertiesToRequirements => chancePropertiesToRequirements;
        public float MinimumPercentageOfBindingProducts => minimumPercentageOfBindingProducts;
    }

    /// <summary>
    /// Blending needs only one threshold, kept as a public serialized field with no getter.
    /// </summary>
    [System.Serializable]
    public class BlendingAttributes
    {
        public float LooseProductsMoistureThreshold;
    }

    /// <summary>
    /// Kneading thresholds are public fields, so any holder of the instance can change them.
    /// </summary>
    [System.Serializable]
    public class KneadingAttributes
    {
        public float LooseProductsMoistureThreshold;
        public float DoughMoisureSolidStateThreshold;
        public float BatterMoisturStateThreshold;
    }

    /// <summary>
    /// Unlike the other settings, both waiting times have public setters, and ParcelData returns
    /// this same instance, so a change is seen by every reader of the node.
    /// </summary>
    [System.Serializable]
    public class ParcelConfiguration
    {
        public float MinWaitingTimeForParcel
        {
            get { return minWaitingTimeForParcel; }
            set { minWaitingTimeForParcel = value; }
        }

        public float MaxWaitingTimeForParcel
        {
            get { return maxWaitingTimeForParcel; }
            set { maxWaitingTimeForParcel = value; }
        }

        [SerializeField]
        private float   minWaitingTimeForParcel;
        [SerializeField]
        private float   maxWaitingTimeForParcel;
    }
}
