/*
 * A bemar visual that reuses one pre-placed inside object instead of loading prefabs. Setup stores
 * the owning bemar and ignores the product id and type. The fill is grams over FullWeight, which
 * is the gram capacity for sushi bemars and the base product weight otherwise. ClearVisuals hides
 * the object and empties its fill but keeps the controller reference for the next Setup.
 */
using DarkTonic.MasterAudio;
using UnityEngine;
using Pizza.Saves;
using Sushi;
using Random = System.Random;
using System;

namespace Pizza
{
    public class SingleProductBemarVisualComponent : BemarVisualComponent
    {
        [SerializeField, Tooltip("Has to have IBemarInside component attached to it")]
        private GameObject bemarInsides;

        private BemarBase owner;

        protected override float FullWeight => owner switch
        {
            SushiBemarBase sushiBemarBase => sushiBemarBase.CapacityGrams,
            _ => base.FullWeight
        };

        private void Awake()
        {
            // The controller is fetched once and the object hidden straight away, so the bemar
            // looks empty until Setup runs.
            bemarInsideController = bemarInsides.GetComponent<IBemarInside>();
            ClearVisuals();
        }

        public override void Setup(BemarBase bemarBase, int _1, BemarInsidesType _2, float gramsWeight)
        {
            owner = bemarBase;
            FillBemarInsides(gramsWeight);
        }

        protected override void FillBemarInsides(float gramsWeight)
        {
            bemarInsideController.SetActiveVisual(gramsWeight / FullWeight);
            bemarInsides.gameObject.SetActive(true);
        }
        
        public override void ClearVisuals()
        {
            bemarInsideController.SetActiveVisual(0f);
            bemarInsides.gameObject.SetActive(false);
        }
    }
}
