/*
 * Serves as the deep-frier process of a dough transfer: it prints a squeeze line and a deep-fry
 * line with the heating time, and SetupData stores the dough it receives.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace RecipesComponentData 
{
    [Serializable]
    public class SqueezeIntoAction : BakeWithTemperatureAction
    {
        /// <summary>
        /// The static list holds a single target name.
        /// </summary>
        public static string[] targets = { "DeepFrier" };
        public int selectedTarget = 0;
        public int selectedAttachment = 0;

        public override List<InstructionPart> GetInstructions()
        {
            List<InstructionPart> instructions = new List<InstructionPart>();
            
            instructions.Add(new InstructionPart
            {
                LocId = "DLC_CC_act_sqz_deepfryer",
                Suffixes = new string[] { "." },
                SuffixesColors = new TextColor[1],
                AddNewLine = true
            });

            instructions.Add(new InstructionPart
            {
                LocId = "desc_DeepFry_01",
                XValues = new string[] { this.heatingTime.ToString() },
                XValuesColors = new TextColor[] { TextColor.Orange },
                Suffixes = new string[] { "." },
                SuffixesColors = new TextColor[1],
                AddNewLine = true
            });

            return instructions;
        }

        /// <summary>
        /// Replaces any stored layers with a list holding only the given cake.
        /// </summary>
        public void SetupData(Baking.SerializedDoughCakeLayer cake)
        {
            serializedDoughCakeLayers = new List<Baking.SerializedDoughCakeLayer>() { cake };
        }
    }
}
