/*
 * Simulates melting the input products and prep work into one mixture fluid and describes the step
 * as instruction text. CountResult clones every input and works in steps of 0.1. On each step it
 * heats each part, sets its temperature from a rising ramp and mixes what melts off into a fluid
 * prepared from the mixture product group; that single fluid is the only result. GetInstructions
 * groups inputs by HashedID and either lists them under a header or writes one sentence with
 * amount and heating time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using LanleTix;
using Assets.Scripts.UI.Editor;

namespace RecipesComponentData 
{
    public class MeltAction : Action
    {
        /// <summary>
        /// Duration of the simulated heating; also printed in the single-product instruction.
        /// </summary>
        public int heatingTime;

        public override List<InstructionPart> GetInstructions()
        {
            List<InstructionPart> instructions = new List<InstructionPart>();

            List<ProductPartStats> allProducts = InputProducts.ToList();
            List<ProductPartStats> prepWork = InputPrepWork.ToList();

            // Parts sharing a HashedID are grouped, while the gram amounts shown are sums over the
            // full lists.
            List<ProductPartStats> allProductsDistinct = InputProducts.DistinctBy(d => d.HashedID).ToList();
            List<ProductPartStats> prepWorkDIstinct = InputPrepWork.DistinctBy(d => d.HashedID).ToList();

            int totalCount = allProductsDistinct.Count + prepWorkDIstinct.Count;

            // Example: two inputs with the same HashedID at 50 and 30 plus one other product give
            // a total of 2, so a header is followed by a line with [80g] and a line for the other
            // product.
            if(totalCount > 1)
            {
                instructions.Add(new InstructionPart
                {
                    LocId = "DLC_CC_rcp_melt",
                    Suffixes = new string[] { ":" },
                    SuffixesColors = new TextColor[1],
                    AddNewLine = true
                });
                
                for (int i = 0; i < allProductsDistinct.Count; i++)
                {
                    var instructionPart = new InstructionPart
                    {
                        LocId = "product_" + allProductsDistinct[i].productID,
                        ColorType = TextColor.Orange,
                        Suffixes = new string[] { " [" + allProducts.Where(d => d.HashedID == allProductsDistinct[i].HashedID).Sum(p => p.quantity) + "g]" },
                        SuffixesColors = new TextColor[] { TextColor.Orange },
                        Prefix = allProductsDistinct.Count > 1 ? " " : "",
                        AddNewLine = true
                    };
                    instructions.Add(instructionPart);
                }
                // Prep work lines carry no gram suffix.
                for (int i = 0; i < prepWorkDIstinct.Count; i++)
                {
                    var instructionPart = new InstructionPart
                    {
                        LocId = "product_" + prepWorkDIstinct[i].productID,
                        ColorType = TextColor.Orange,
                        Prefix = allProductsDistinct.Count > 1 ? " " : "",
                        AddNewLine = true
                    };
                    instructions.Add(instructionPart);
                }
            }
            else
            {
                InstructionPart with = new InstructionPart();

                // Falls back to the first prep work item when there are no input products; the
                // amount sums matching parts across both lists.
                var p = InputProducts.FirstOrDefault();

                if (p == null)
                    p = InputPrepWork.FirstOrDefault();

                with.LocId = "DLC_CC_rcp_meltx_forx";
                with.Suffixes = new[] { "." };
                with.SuffixesColors = new TextColor[1];
                with.XValues = new[]
                {
                    "product_" + p.productID,
                    "[" + allProducts.Concat(prepWork).Where(d => d.HashedID == p.HashedID).Sum(d => d.quantity) + "g]",
                    heatingTime.ToString()
                };
                with.XValuesColors = new TextColor[]
                {
                TextColor.Orange, TextColor.Orange, TextColor.Orange
                };

                instructions.Add(with);

            }

            return instructions;
        }

        public override void CountResult()
        {
            float currentTotalVolume;
            // Starts from an empty fluid built with the mixture group's stats; the out volume is
            // overwritten on each later MixFluids call.
            ProductPartStats PrepaerdFluid = ProductPartStats.PrepareFluid(new List<ProductPartStats>(), AdditionalEditorData.GetProductGroup(Constants.Me.fluidInfos.MixtureID).stats, out currentTotalVolume, AdditionalEditorData.GameLogicMode);
            List<ProductPartStats> combPartes = new List<ProductPartStats>();
            // A NaN quantity is reset to 0 so melted amounts are added onto zero.
            if (float.IsNaN(PrepaerdFluid.quantity))
                PrepaerdFluid.quantity = 0;

            // Clones are heated and melted, leaving InputProducts and InputPrepWork unchanged.
            for (int i = 0; i < InputProducts.Count; i++)
            {
                combPartes.Add(InputProducts[i].Clone());
            }
            for (int i = 0; i < InputPrepWork.Count; i++)
            {
                combPartes.Add(InputPrepWork[i].Clone());
            }

            ResultProducts = new List<ProductPartStats>();

            float heatingStep = 0.1f;
            float currentTemp = Constants.Me.fluidInfos.StartingFluidsTemperature;
            // Runs about heatingTime / 0.1 + 1 passes; float accumulation decides whether the pass
            // at exactly heatingTime happens. Parts whose quantity has reached 0 are skipped.
            for (float time = 0; time <= heatingTime; time += heatingStep)
            {
                foreach (ProductPartStats currentInputPart in combPartes)
                {
                    if (currentInputPart.quantity > 0)
                    {
                        currentInputPart.ReceiveHeating(heatingStep, 1, GoodnesType.ThermalFrying, true);
                        // The temperature is set after heating to the ramp value of this pass, so
                        // the first pass uses the starting fluid temperature.
                        currentInputPart.temperature = currentTemp;
                        PrepaerdFluid.MixFluids(currentInputPart.Melt(heatingStep, AdditionalEditorData.GameLogicMode, currentInputPart.meltedProductID), out currentTotalVolume, AdditionalEditorData.GameLogicMode);
                    }
                }
                // The ramp rises by 0.1 per pass and is clamped between the starting temperature
                // and 100; for example after 50 passes it is 5 above the start.
                currentTemp += (1 * heatingStep);
                currentTemp = Mathf.Clamp(currentTemp, Constants.Me.fluidInfos.StartingFluidsTemperature, 100);
            }

            ResultProducts.Add(PrepaerdFluid);
        }
    }
}
