/*
 * Pours liquids into a target container and blends everything into one fluid. The setters keep
 * only Liquid products and prep work. CountResult merges the inputs, the prep work and the
 * container's current contents into one mixture before handing over to ActionWithTarget. Workload
 * and time are summed per poured item, with 40 as the quantity threshold, and
 * CheckForInconsistencies points the container back at a stored target when its id is no longer
 * present.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;
using Assets.Scripts.UI.Editor;

namespace RecipesComponentData
{
    public class PourAction : ActionWithTarget
    {
        public override List<int> AvailableProducts
        {
            get => availableProducts;
            set => availableProducts = 
                value.Where(
                    x => AdditionalEditorData.GetProductGroup(x).type.Is(ProductType.Liquid)).ToList();
        }

        public override List<ProductPartStats> PreviousPrepWork
        {
            get => previousPrepwork;
            set => previousPrepwork = value.Where(x => x.type.Is(ProductType.Liquid)).ToList();
        }

        public override void CountResult()
        {
            // Union removes duplicates under the default equality of ProductPartStats. Items
            // already in the container are included, so the mixture covers old and new contents.
            var allInputProducts = InputProducts.Union(InputPrepWork).Union(InputContainer.partStats).ToList();

            float ignoredWeight;
            // The mixture takes its base stats from the configured mixture product group. The
            // weight that PrepareFluid reports through the out parameter is not used.
            var mixture = ProductPartStats.PrepareFluid(allInputProducts,
                AdditionalEditorData.GetProductGroup(Constants.Me.fluidInfos.MixtureID).stats, out ignoredWeight,
                AdditionalEditorData.GameLogicMode);

            // The result is set before base.CountResult runs, so the base step sees the single
            // mixture.
            ResultProducts = new List<ProductPartStats> {mixture};

            base.CountResult();
        }

        public override List<InstructionPart> GetInstructions()
        {
            var products = InputProducts.ToList();
            var prepWorkProducts = InputPrepWork.ToList();
            var instructions = new List<InstructionPart>();
            var instructionPart = new InstructionPart
            {
                LocId = "desc_Pour_to",
                XValues = new[] {"container_" + InputContainer.ID},
                XValuesColors = new TextColor[] {TextColor.Orange},
                Suffixes = new[] {":"},
                SuffixesColors = new TextColor[1],
                AddNewLine = products.Count > 1
            };
            instructions.Add(instructionPart);
            for (var i = 0; i < products.Count; i++)
            {
                instructionPart = new InstructionPart
                {
                    LocId = "product_" + products[i].productID,
                    ColorType = TextColor.Orange,
                    Suffixes = new[] {" [" + products[i].quantity + "ml]", i == products.Count -1 ? "." : ","},
                    SuffixesColors = new[] {TextColor.Orange, TextColor.Normal},
                    AddNewLine = true
                };
                instructions.Add(instructionPart);
            }
            for (var i = 0; i < prepWorkProducts.Count; i++)
            {
                instructionPart = new InstructionPart
                {
                    LocId = "product_" + prepWorkProducts[i].productID,
                    ColorType = TextColor.Orange,
                    Suffixes = new[] {i == prepWorkProducts.Count -1 ? "." : ","},
                    SuffixesColors = new TextColor[1],
                    AddNewLine = true
                };
                instructions.Add(instructionPart);
            }
            return instructions;
        }

        /// <summary>
        /// Each poured item of at most 40 adds 60, and a larger one adds 50. For example, inputs of
        /// 30 and 100 give 110.
        /// </summary>
        public override float GetWorkLoad()
        {
            var workload = 0f;
            for (var i = 0; i < InputProducts.Count; i++)
            {
                if (InputProducts[i].quantity <= 40f)
                {
                    workload += 60;
                }
                else
                {
                    workload += 50;
                }
            }
            for (var i = 0; i < InputPrepWork.Count; i++)
            {
                if (InputPrepWork[i].quantity <= 40f)
                {
                    workload += 60;
                }
                else
                {
                    workload += 50;
                }
            }
            return workload;
        }

        /// <summary>
        /// Items of at most 40 take a flat 3 seconds, and larger ones take 0.04 s per unit, all on
        /// top of an 8 second base. Inputs of 30 and 100 give 3 + 4 + 8 = 15.
        /// </summary>
        public override float GetWorkTime(out float freeTime)
        {
            freeTime = 0;
            var time = 0f;
            for (var i = 0; i < InputProducts.Count; i++)
            {
                if (InputProducts[i].quantity <= 40f)
                {
                    time += 3f;
                }
                else
                {
                    time += 0.04f * InputProducts[i].quantity;
                }
            }
            for (var i = 0; i < InputPrepWork.Count; i++)
            {
                if (InputPrepWork[i].quantity <= 40f)
                {
                    time += 3f;
                }
                else
                {
                    time += 0.04f * InputPrepWork[i].quantity;
                }
            }
            time += 8f;
            return time;
        }

        protected override void CheckForInconsistencies()
        {
            base.CheckForInconsistencies();

            var container = InputContainer;
            // Checks whether the current container id still exists among the asset's action
            // targets.
            var isContainerStored = AdditionalEditorData.Asset.ActionTargets.Any(x => x.id == InputContainer.ID);

            if (!isContainerStored)
            {
                // Falls back to the first stored target. ActionTargets must not be empty here,
                // because First throws on an empty sequence.
                InputContainer = new SerializableContainer(AdditionalEditorData.Asset.ActionTargets.First().id);
            }
        }
    }
}
