/*
 * Describes one piece of recipe instruction text and renders it as rich text with color tags.
 * GenerateFormattedText builds the result in order: prefix, localized text with its [x...]
 * placeholders filled from XValues, an optional bracketed quantity for products, colored suffixes,
 * a trailing space and optional newline, then language-specific replacements. GetProductId and the
 * color tag helpers are private and serve only that method. The copy constructor lets callers
 * replace a part without editing the one it came from.
 */
using System;
using System.Text;
using UnityEngine;

namespace RecipesComponentData
{
    [Serializable]
    public class InstructionPart
    {
        public string LocId;
        public IdType editorLocType = IdType.None;
        public int editorLocKey = 0;
        public string Prefix;
        public string[] Suffixes;
        public bool AddNewLine;
        public TextColor ColorType;
        public TextColor[] SuffixesColors;
        public string[] XValues;
        public TextColor[] XValuesColors;
        public int quantity;
        public TextColor quantityColor;

        public InstructionPart()
        {
            Suffixes = new string[0];
            SuffixesColors = new TextColor[0];
            XValues = new string[0];
            XValuesColors = new TextColor[0];
        }

        /// <summary>
        /// Clones the suffix and color arrays, but XValues keeps the same array as the source.
        /// </summary>
        public InstructionPart(InstructionPart other)
        {
            LocId = other.LocId;
            editorLocType = other.editorLocType;
            editorLocKey = other.editorLocKey;
            Prefix = other.Prefix;
            Suffixes = (string[])other.Suffixes.Clone();
            AddNewLine = other.AddNewLine;
            ColorType = other.ColorType;
            SuffixesColors = (TextColor[])other.SuffixesColors.Clone();
            XValues = other.XValues;
            XValuesColors = (TextColor[])other.XValuesColors.Clone();
            quantity = other.quantity;
            quantityColor = other.quantityColor;
        }

        public string GenerateFormattedText()
        {
            StringBuilder tagBuilder = new StringBuilder();
            tagBuilder.Append(Prefix);
            string locText = Localization.Get(LocId);

            // The tag wraps only the localized text and is skipped when the lookup yields nothing,
            // so no empty color pair is written.
            if (ColorType != TextColor.None && locText.Length > 0)
            {
                OpenColorTag(tagBuilder, ColorType);
            }

            // Each pass searches from the start of the text filled so far, so values fill
            // placeholders left to right whatever digit follows x: in "Mix [x2] with [x1]",
            // XValues[0] goes to [x2]. Extra values end the loop once no placeholder remains.
            for (int i = 0; i < XValues.Length; i++)
            {
                int startVarIdx = locText.IndexOf("[x");
                if (startVarIdx == -1)
                    break; // no more vars...or something went terribly wrong (i.e. var was placed incorrectly

                int endVarIdx = locText.IndexOf(']', startVarIdx);
                if (endVarIdx == -1)
                    break; // this really should'nt happen...

                // A value may hold several space-separated keys; each is localized and rejoined
                // with single spaces inside one color tag, colored by XValuesColors at the same
                // index, so that array needs at least as many entries as XValues.
                string[] varTokens = XValues[i].Split();
                string word = $"<color=#{RecipeDescription.Colors[XValuesColors[i]]}>";

                for (int j = 0; j < varTokens.Length; j++)
                {
                    word += Localization.Get(varTokens[j]);

                    if (j != varTokens.Length - 1)
                        word += " ";
                }

                word += "</color>";

                locText = locText.Substring(0, startVarIdx) + word + locText.Substring(endVarIdx + 1);
            }

            tagBuilder.Append(locText);

            if (ColorType != TextColor.None && locText.Length > 0)
            {
                CloseColorTag(tagBuilder);
            }

            // Quantity is shown only for product parts; the unit defaults to g/kg and switches to
            // ml/l when configurations are loaded and the product whose id is parsed from LocId is
            // liquid, e.g. LocId "product_7" looks up id 7.
            if (editorLocType == IdType.Product && quantity > 0)
            {
                ProductQuantityType productQuantityType = ProductQuantityType.GKg;
                int productId = GetProductId();
                if (Game.Configurations != null)
                {
                    ProductGroup productGroup = Game.Configurations.Common.Products.GetProductByID(productId);
                    if (productGroup != null && productGroup.type == ProductType.Liquid)
                    {
                        productQuantityType = ProductQuantityType.MlL;
                    }
                }

                if (quantityColor != TextColor.None)
                {
                    OpenColorTag(tagBuilder, quantityColor);
                }

                tagBuilder.Append(" [");
                tagBuilder.Append(PresentationUtils.ProductQuantityToString(quantity, productQuantityType));
                tagBuilder.Append(']');

                if (quantityColor != TextColor.None)
                {
                    CloseColorTag(tagBuilder);
                }
            }

            // SuffixesColors is read at each suffix index, so it needs at least as many entries as
            // Suffixes.
            for (int i = 0; i < Suffixes.Length; i++)
            {
                TextColor suffixColor = SuffixesColors[i];

                if (suffixColor != TextColor.None)
                {
                    OpenColorTag(tagBuilder, suffixColor);
                }

                tagBuilder.Append(Suffixes[i]);

                if (suffixColor != TextColor.None)
                {
                    CloseColorTag(tagBuilder);
                }
            }

            tagBuilder.Append(" ");

            if (AddNewLine)
            {
                tagBuilder.Append("\n");
            }

            // Moves a tilde that precedes a bracket inside it, e.g. "~[200 g]" becomes "[~200 g]".
            tagBuilder.Replace("~[", "[~");

            if (Localization.language == "Russian")
            {
                tagBuilder.Replace("s]", "с]");
                tagBuilder.Replace("min]", "мин]");
                tagBuilder.Replace("kg]", "кг]");
                tagBuilder.Replace("g]", "г]");
                tagBuilder.Replace("ml]", "мл]");
                tagBuilder.Replace("l]", "л]");
            } else if (Localization.language == "Chinese")
            {
                tagBuilder.Replace(".", "。");
            }

            return tagBuilder.ToString();
        }

        /// <summary>
        /// Reads the digits after the last underscore in LocId: "item_12" gives 12, while no
        /// underscore or a non-numeric tail gives -1.
        /// </summary>
        private int GetProductId()
        {
            const int failValue = -1;
            int separatorIndex = LocId.LastIndexOf('_');
            if (separatorIndex == -1)
            {
                return separatorIndex;
            }

            if (int.TryParse(LocId.Substring(separatorIndex + 1), out int productId))
            {
                return productId;
            }
            else
            {
                return failValue;
            }
        }

        private static void OpenColorTag(StringBuilder builder, TextColor color)
        {
            builder.Append("<color=#");
            builder.Append(RecipeDescription.Colors[color]);
            builder.Append(">");
        }

        private static void CloseColorTag(StringBuilder builder)
        {
            builder.Append("</color>");
        }
    }
}
