/*
 * Defines recipe description assets. A recipe holds named components made of instruction parts and
 * renders them as text, and a separate asset keeps one component's instructions along with a
 * cached text form. Every render appends each part's GenerateFormattedText in list order.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace RecipesComponentData
{
    [CreateAssetMenu(fileName = "RecipeDescription", menuName = "CS/Recipe Description/Base Recipe")]
    public class RecipeDescription : RecipeDescriptionBase
    {
        public List<RecipeComponent> RecipeComponents;

        /// <summary>
        /// Shared text colour table mapping each TextColor to a hex colour string.
        /// </summary>
        public static ColorSelectionDictionary Colors = new ColorSelectionDictionary
        {
            { TextColor.Normal, "D7D7D7FF" },
            { TextColor.Orange, "DB8919FF" },
            { TextColor.Green, "008000FF" },
            { TextColor.Grey, "BDBDBDFF" },
            { TextColor.ShelterOrange, "b35909" }
        };

        /// <summary>
        /// For each component, concatenates its localized name and its generated text, each
        /// followed by a dashed separator line.
        /// </summary>
        public override string ToString()
        {
            string result = "";
            foreach (var c in RecipeComponents)
            {
                result += Localization.Get(c.ComponentNameId);
                result += "\n---------------------------------------------------------------------\n";
                result += c.Generate();
                result += "\n---------------------------------------------------------------------\n";
            }
            return result;
        }

        /// <summary>
        /// Returns the serialized list itself, not a copy.
        /// </summary>
        public override IReadOnlyList<RecipeComponent> GetComponents()
        {
            return RecipeComponents;
        }
    }

    [Serializable]
    public class RecipeComponent
    {
        public string ComponentNameId;
        public int editorNameKey;
        public List<InstructionPart> Instructions;

        /// <summary>
        /// Appends each part's formatted text in order; unlike ComponentData's builder, it leaves
        /// the last part's AddNewLine as it is.
        /// </summary>
        public string Generate()
        {
            var result = new StringBuilder();
            Instructions.ForEach(i => result.Append(i.GenerateFormattedText()));
            return result.ToString();
        }
    }

    [CreateAssetMenu(fileName = "ComponentDescription", menuName = "CS/ComponentDescription", order = 99)]
    public class ComponentDescription : ScriptableObject
    {
        public string ComponentNameId;
        public List<InstructionPart> Instructions;
        [ReadOnly]
        public string TextInstruction;

        /// <summary>
        /// Refreshes the read-only TextInstruction from the current instructions; call it after
        /// editing Instructions.
        /// </summary>
        public void Reload()
        {
            var result = new StringBuilder();
            Instructions.ForEach(i => result.Append(i.GenerateFormattedText()));
            TextInstruction = result.ToString();
        }

        /// <summary>
        /// Copies the name and the instruction list reference, so both objects then share one list;
        /// editorNameKey is not copied. Reload then refreshes the text.
        /// </summary>
        public void PasteOldData(RecipeComponent rc)
        {
            ComponentNameId = rc.ComponentNameId;
            Instructions = rc.Instructions;
            Reload();
        }
    }

}
