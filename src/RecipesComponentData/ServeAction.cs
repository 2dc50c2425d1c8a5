/*
 * Final serving step: it picks one of four fixed serving-temperature texts and emits it as a
 * single instruction with a flat 9 second work time.
 */
using System.Collections.Generic;

namespace RecipesComponentData
{
    public class ServeAction : Action
    {
        /// <summary>
        /// The only accepted values for selectedID, in the order shown to the picker. Index 0 is
        /// the fallback.
        /// </summary>
        public static List<string> locIDs = new List<string>()
        {
            "desc_serve_01_cold",
            "desc_serve_02_cool",
            "desc_serve_03_hot",
            "desc_serve_04_warm"
        };

        /// <summary>
        /// The localisation key used directly as the instruction text.
        /// </summary>
        public string selectedID;

        public override List<InstructionPart> GetInstructions()
        {
            var ret = new List<InstructionPart>();
            var part = new InstructionPart
            {
                LocId = selectedID,
                Suffixes = new[] {"."},
                SuffixesColors = new TextColor[1],
                AddNewLine = true
            };
            ret.Add(part);
            return ret;
        }

        public override float GetWorkTime(out float freeTime)
        {
            freeTime = 0;
            return 8f + 1f;
        }

        protected override void CheckForInconsistencies()
        {
            // Any value not in the list, including null, is replaced with the first entry.
            if (!locIDs.Contains(selectedID))
            {
                selectedID = locIDs[0];
            }
        }
    }
}
