/*
 * Finishes when any tracked skewer meets the required product quantities, thermal states and
 * tastes. Apply fills the list with every skewer in the scene, and skewers bought from the box of
 * stuff or spawned by a custom spawner are appended while the component is enabled. Check raises
 * the quest-finished event for the first skewer that passes.
 */
using System.Collections.Generic;
using System.Linq;
using CS;
using CS.GUI;
using CS.Quests;
using UnityEngine;

namespace Shelter.Tutorial
{

    public class CSQCShelterConditionSkewerHasProducts : CSQuestCondition
    {
        [SerializeField]
        private CSShelterExtensions.ProductWithQuantity[] productsQuantities = null;

        [SerializeField]
        private CSShelterExtensions.ProductWithThermal[] productThermals = null;

        [SerializeField]
        private CSShelterExtensions.ProductWithTaste[] productTastes = null;

        List<Skewer> skewersToCheck = new List<Skewer>();

        public override void Apply()
        {
            base.Apply();

            // This replaces the list, so skewers added by events before Apply are kept only if
            // they are still in the scene.
            skewersToCheck = FindObjectsOfType<Skewer>().ToList();
        }

        private void OnEnable()
        {
            GUIBoxOfStuff.OnBuy += AddSkewer;
            CustomSpawner.OnSpawn += AddSkewer;
        }

        private void OnDisable()
        {
            GUIBoxOfStuff.OnBuy -= AddSkewer;
            CustomSpawner.OnSpawn -= AddSkewer;
        }

        private void AddSkewer(Clickable clickable)
        {
            if (clickable is Skewer s)
            {
                skewersToCheck.Add(s);
            }
        }

        public override bool Check()
        {
            foreach(var skewer in skewersToCheck)
            {
                // The single & evaluates all three checks for each skewer, even after one of them
                // has failed.
                if (skewer.CheckSkewerProducts(productsQuantities) &
                    skewer.CheckSkewerProductThermals(productThermals) &
                    skewer.CheckSkewerProductsTastes(productTastes))
                {
                    InvokeOnAnyQuestFinished();

                    return true;
                }
            }

            return false;
        }
    }
}
