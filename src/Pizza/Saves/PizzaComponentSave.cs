/*
 * Serializable per-component pizza save data, applied back onto a PizzaBase in two phases.
 * ApplySaveData runs with the pizza at hand, HandleAfterLoadAll runs later, and both do nothing by
 * default. The ingredients save restores the sauce stats and recreates the decoration products at
 * once. The sauce save only stores the pizza, then waits for the scene-load-complete event before
 * rebuilding the sauce controller.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Pizza.Configuration;

namespace Pizza.Saves
{
    [Serializable]
    public abstract class PizzaComponentSave
    {
        public virtual void ApplySaveData(PizzaBase pizzaBase)
        {
        }

        public virtual void HandleAfterLoadAll()
        {
        }
    }

    [Serializable]
    public class PizzaIngredientsComponentSave : PizzaComponentSave
    {
        public List<IPizzaDecorationProductSave> DecorationProductsSaves;
        public PizzaSauceStats PizzaSauceStats;
        
        /// <summary>
        /// The parameterless constructor leaves DecorationProductsSaves null.
        /// </summary>
        public PizzaIngredientsComponentSave()
        {
            
        }

        /// <summary>
        /// Captures one save per attached product, plus the owner's sauce stats.
        /// </summary>
        public PizzaIngredientsComponentSave(PizzaIngredientsComponent owner)
        {
            DecorationProductsSaves = new List<IPizzaDecorationProductSave>();
            foreach (var attachedProduct in owner.AttachedProducts)
            {
                DecorationProductsSaves.Add(attachedProduct.CreateSaveData());
            }

            PizzaSauceStats = owner.PizzaSauceStats;
        }

        public override void ApplySaveData(PizzaBase pizza)
        {
            // The sauce stats are set before any decoration product is added.
            pizza.PizzaIngredientsComponent.SetPizzaSauceStats(PizzaSauceStats);
            foreach (var decorationProductsSave in DecorationProductsSaves)
            {
                var product = decorationProductsSave.CreateInstance();
                // Each recreated product is stopped before it is attached to the pizza.
                product.StopMoving();
                pizza.PizzaIngredientsComponent.AddDecorationProduct(product);
            }
        }
    }

    [Serializable]
    public class PizzaSauceComponentSave : PizzaComponentSave
    {
        public float PizzaSauceTakenHeat;

        public PizzaSauceComponentSave()
        {
            
        }
        
        public PizzaSauceComponentSave(PizzaSauceController pizzaSauceController)
        {
            PizzaSauceTakenHeat = pizzaSauceController.PizzaSauceHeatTakerComponent.TakenHeat;
        }

        /// <summary>
        /// Kept from ApplySaveData for the deferred handler, so ApplySaveData must run before the
        /// scene-load event fires.
        /// </summary>
        private PizzaBase pizzaBase;
        public override void ApplySaveData(PizzaBase pizzaBase)
        {
            base.ApplySaveData(pizzaBase);
            this.pizzaBase = pizzaBase;
        }

        public override void HandleAfterLoadAll()
        {
            base.HandleAfterLoadAll();
            // Defers the restore until the scene finishes loading. The handler unsubscribes
            // itself, so it runs once per HandleAfterLoadAll call.
            GameManager.Me.OnLoadSceneComplete += OnLoadSceneComplete;
        }

        void OnLoadSceneComplete()
        {
            GameManager.Me.OnLoadSceneComplete -= OnLoadSceneComplete;
            pizzaBase.PizzaSauceController.Initialize();
            // Uses the sauce recipe ID from the ingredients component, or Int32.MinValue when no
            // sauce stats exist. This relies on the ingredients data having been applied by this
            // point.
            pizzaBase.PizzaSauceController.SetMaterial(pizzaBase.PizzaIngredientsComponent.PizzaSauceStats?.RecipeID ?? Int32.MinValue, 0);
            // The saved heat is replayed before the materials and the mask threshold are
            // refreshed.
            pizzaBase.PizzaSauceController.PizzaSauceHeatTakerComponent.PizzaBaseOnHeatTaken(PizzaSauceTakenHeat);
            pizzaBase.PizzaSauceController.UpdateMaterials();
            pizzaBase.PizzaSauceController.UpdateMaskRatioThreshold();
        }
    }
}
