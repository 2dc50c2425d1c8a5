/*
 * Takes selected parts out of a target container. CountResult first computes what stays behind and
 * lets ActionWithTarget process that. It then makes the removed parts the step's result. The
 * discard instruction is written only when ShowInDescription is set and something is selected;
 * otherwise the base instructions are used. Time grows by 3 seconds per selected part.
 */
using System.Collections.Generic;
using System.Linq;
using LanleTix;

namespace RecipesComponentData
{
    public class RemoveFromContainerAction : ActionWithTarget
    {
        /// <summary>
        /// The parts being taken out; they are matched against the container contents by HashedID.
        /// </summary>
        public List<ProductPartStats> SelectedParts;
        public bool ShowInDescription;
        /// <summary>
        /// The order matters: base.CountResult runs while ResultProducts holds only the parts that
        /// remain in the container. Afterwards the list is swapped for the selected parts, which is
        /// what later steps receive.
        /// </summary>
        public override void CountResult()
        {
            ResultProducts = new List<ProductPartStats>();
            ResultProducts.AddRange(InputContainer.partStats);
            ResultProducts.RemoveAll(x => SelectedParts.Any(y => y.HashedID == x.HashedID));
            base.CountResult();
            ResultProducts = new List<ProductPartStats>();
            ResultProducts.AddRange(SelectedParts);
        }

        public override List<InstructionPart> GetInstructions()
        {
            if(!ShowInDescription || SelectedParts.Count == 0)
            {
                return base.GetInstructions();
            }

            var instructions = new List<InstructionPart>();
            var discardPart = new InstructionPart
            {
                LocId = "desc_Discard",
                Suffixes = new[] {" "},
                SuffixesColors = new TextColor[1]
            };
            instructions.Add(discardPart);
            // Each HashedID is listed once, separated by ", ". Only the last entry ends with a
            // period and a line break.
            var products = SelectedParts.DistinctBy(x => x.HashedID).ToList();
            for (var i = 0; i < products.Count; i++)
            {
                discardPart = new InstructionPart
                {
                    LocId = "product_" + products[i].productID, 
                    ColorType = TextColor.Orange,
                    Suffixes = new[] {i == products.Count - 1 ? "." : ", "},
                    SuffixesColors = new TextColor[1],
                    AddNewLine = i == (products.Count - 1)
                };
                // A custom name id, when set, replaces the generic product localisation key.
                if(!string.IsNullOrEmpty(products[i].CustomNameID))
                {
                    discardPart.LocId = products[i].CustomNameID;
                }
                instructions.Add(discardPart);
            }
            return instructions;
        }

        public override float GetWorkLoad()
        {
            return base.GetWorkLoad();
        }

        public override float GetWorkTime(out float freeTime)
        {
            freeTime = 0;
            // 7 seconds plus 3 per selected part plus the 8 second base. Two parts give 7 + 6 + 8
            // = 21.
            var time = 7f;
            time += (3f * SelectedParts.Count);
            time += 8f;
            return time;
        }

        protected override void CheckForInconsistencies()
        {
            base.CheckForInconsistencies();
            if(SelectedParts == null)
            {
                SelectedParts = new List<ProductPartStats>();
            }
        }
    }
}
