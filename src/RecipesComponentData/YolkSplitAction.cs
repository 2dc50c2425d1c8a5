/*
 * Splits whole eggs into yolks and egg whites for a recipe step. Only the whole egg product can be
 * offered as input. CountResult emits numberOfEggs separate yolk parts and one merged egg white
 * part, and GetInstructions prints the total whole-egg weight.
 */
using Baking;
using System;
using System.Collections.Generic;
using System.Linq;
using LanleTix;

namespace RecipesComponentData 
{
    public class YolkSplitAction : Action
    {
        private const int WholeEggID = 161;
        private const int YolkID = 2001;
        private const int EggWhiteID = 2000;

        public int numberOfEggs;

        /// <summary>
        /// Filters any assigned list down to entries equal to WholeEggID; duplicates are kept.
        /// </summary>
        public override List<int> AvailableProducts
            {
            get => availableProducts;
            set
            {
                availableProducts = (from productID in value
                                     where productID == WholeEggID
                                     select productID).ToList();
            }
        }

        ProductPartStats eggProduct => InputProducts.Count > 0 ? InputProducts[0] : null;

        /// <summary>
        /// First throws if no product has WholeEggID; the same holds for the yolk and egg white
        /// lookups below.
        /// </summary>
        ProductGroup wholeEggProductGroup => Game.Configurations.Common.Products.AllProducts.First(product => product.id == WholeEggID);
        
        public override void CountResult()
        {
            ResultProducts = new List<ProductPartStats>();

            // Only the presence of an input matters; its quantity is not read, and the count comes
            // from numberOfEggs.
            if(eggProduct != null)
            {
                ProductGroup yolk = Game.Configurations.Common.Products.AllProducts.First(product => product.id == YolkID);
                ProductGroup eggWhite = Game.Configurations.Common.Products.AllProducts.First(product => product.id == EggWhiteID);

                ProductPartStats mergedWhites = eggWhite.stats.CloneToPartStats(eggWhite.id, eggWhite.type, eggWhite.stats.quantity);
                // Starts at 0 so the loop sums exactly one configured white per egg. Example: 3
                // eggs give three yolk parts and one white of three times the configured white
                // quantity, while 0 eggs leave just a white of 0.
                mergedWhites.quantity = 0;
                for (int i = 0; i < numberOfEggs; i++)
                {
                    ResultProducts.Add(yolk.stats.CloneToPartStats(yolk.id, yolk.type, yolk.stats.quantity));
                    mergedWhites.quantity += eggWhite.stats.quantity;
                }
                ResultProducts.Add(mergedWhites);
            }
        }

        public override List<InstructionPart> GetInstructions()
        {
            List<InstructionPart> instructions = new List<InstructionPart>();

            // The shown amount is the configured whole-egg quantity times numberOfEggs.
            InstructionPart instruction = new InstructionPart
            {
                LocId = "DLC_CC_act_Xeggs_yolksplit",
                XValues = new[] { (wholeEggProductGroup.stats.quantity * numberOfEggs).ToString() },
                XValuesColors = new[] { TextColor.Orange },
                Suffixes = new[] { "." },
                SuffixesColors = new TextColor[1],
                AddNewLine = true
            };

            instructions.Add(instruction);

            return instructions;
        }
    }
}
