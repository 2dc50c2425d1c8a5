/*
 * Models peeling one egg. CountResult ignores the earlier inputs and rebuilds both input and
 * result from a single egg, whose id is chosen by selectedType. The egg carries its product
 * group's standard quantity, and the result is a clone of it. GetInstructions, GetWorkLoad and
 * GetWorkTime return fixed values.
 */
using System.Collections.Generic;
using UnityEngine;
using Assets.Scripts.UI.Editor;

namespace RecipesComponentData
{
    public class PeelTheEggAction : Action
    {
        /// <summary>
        /// Fixed product ids passed to AdditionalEditorData.GetProductGroup, one per egg variant.
        /// </summary>
        private int eggID = 162;
        private int monsterEggID = 5062;
        private CrackTheEggAction.EggTypes selectedType;
        public override void CountResult()
        {
            // Input and result lists are replaced rather than appended to. After each call they
            // hold exactly one egg each, and the result is a separate clone.
            var product = AdditionalEditorData.GetProductGroup(GetEggID());
            var partStats = product.stats.CloneToPartStats(product.id, product.type, product.stats.quantity);
            InputProducts = new List<ProductPartStats>();
            ResultProducts = new List<ProductPartStats>();
            InputProducts.Add(partStats);
            ResultProducts.Add(partStats.Clone());
        }
        private int GetEggID()
        {
            // Normal and Monster map to their ids. Any other enum value falls through to the
            // normal egg id.
            switch (selectedType)
            {
                case CrackTheEggAction.EggTypes.Normal:
                    return eggID;
                case CrackTheEggAction.EggTypes.Monster:
                    return monsterEggID;
            }
            return eggID;
        }
        public override List<InstructionPart> GetInstructions()
        {
            List<InstructionPart> ret = new List<InstructionPart>();
            var peelPart = new InstructionPart
            {
                LocId = "desc_peel",
                Suffixes = new string[0],
                SuffixesColors = new TextColor[0],
                XValues = new string[0],
                XValuesColors = new TextColor[0]
            };
            ret.Add(peelPart);
            return ret;
        }
        public override float GetWorkLoad()
        {
            return 20;
        }

        public override float GetWorkTime(out float freeTime)
        {
            freeTime = 0;
            // Half a second of peeling plus the 8 second base that other actions also add.
            return 0.5f + 8f;
        }
    }
}
