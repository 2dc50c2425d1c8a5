/*
 * Takes an amount of one chosen product and optionally runs a nested process action on it.
 * CountResult splits SelectedProduct's quantity into a whole number of equal pieces based on the
 * product group's standard unit size. Those pieces go through ProcessAction when one is set, and
 * the result of that becomes this step's result. CheckForInconsistencies picks a default product
 * with its standard quantity when none is selected, and the product setter forwards the unfiltered
 * list to the nested action.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LanleTix;
using Assets.Scripts.UI.Editor;


namespace RecipesComponentData
{
    public class TakeAction : ActionWithProcess
    {
        public ProductPartStats SelectedProduct;

        public override List<int> AvailableProducts
        {
            get => availableProducts;
            set
            {
                availableProducts = 
                    value.Where(
                        x => AdditionalEditorData.GetProductGroup(x).type.IsProduct()).ToList();
                if(ProcessAction != null)
                {
                    // The nested action gets the raw list, not the filtered one, so its own setter
                    // does the filtering.
                    ProcessAction.AvailableProducts = value;
                }
            }
        }
        

        public override void CountResult()
        {
            InputProducts = new List<ProductPartStats>();
            var product = AdditionalEditorData.GetProductGroup(SelectedProduct.productID);
            // The piece count is the chosen quantity divided by the unit quantity, rounded and
            // never below 1. For 300g with a 100g unit this gives 3 pieces of 100g; 30g gives 1
            // piece of 30g.
            var numberOfProductsNeeded = Mathf.Max(1, Mathf.RoundToInt(SelectedProduct.quantity / product.stats.quantity));
            for (var i = 0; i < numberOfProductsNeeded; i++)
            {
                InputProducts.Add(product.stats.CloneToPartStats(product.id, product.type, SelectedProduct.quantity / numberOfProductsNeeded));
            }
            if (ProcessAction != null)
            {
                // The pieces are handed to the process action before it counts, so its result
                // reflects this quantity.
                ProcessAction.SetInput(InputProducts);
                ProcessAction.CountResult();
                SetResult(ProcessAction.ResultProducts);
            }
            else
            {
                SetResult(InputProducts);
            }
        }

        public override List<InstructionPart> GetInstructions()
        {
            var products = InputProducts.Union(InputPrepWork).ToList();
            var instructions = new List<InstructionPart>();
            if (SelectedProduct != null)
            {
                var peelPart = new InstructionPart
                {
                    LocId = "desc_take_01_sth",
                    Suffixes = new[] {" [" + ((int)SelectedProduct.quantity).ToString() + "g]", "."},
                    SuffixesColors = new[] {TextColor.Orange, TextColor.Normal},
                    XValues = new[] {string.IsNullOrEmpty(SelectedProduct.CustomNameID) ? "product_" + SelectedProduct.productID : SelectedProduct.CustomNameID},
                    XValuesColors = new[] {TextColor.Orange},
                    AddNewLine = true
                };
                instructions.Add(peelPart);
            }
            instructions.AddRange(GetProcessActionInstructions());
            
            return instructions;
        }

        protected override void CheckForInconsistencies()
        {
            base.CheckForInconsistencies();
            if (SelectedProduct == null && AvailableProducts.Count > 0)
            {
                // Defaults to the first available product at its full standard quantity, only when
                // nothing is selected and the list is not empty.
                var sourceProduct = AdditionalEditorData.GetProductGroup(AvailableProducts.FirstOrDefault());
                SelectedProduct = sourceProduct.stats.CloneToPartStats(sourceProduct.id, sourceProduct.type, sourceProduct.stats.quantity);
            }
        }
    }
}
