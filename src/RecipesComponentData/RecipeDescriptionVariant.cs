/*
 * Builds a recipe by copying a base recipe, either a RecipeDescription or another variant's
 * result, and applying a list of component overrides to that copy. GetModifiedRecipe drives
 * everything: GetBaseRecipe yields a fresh copy, whole-component overrides run first against the
 * original indices, and insertions and removals run afterwards, so override targets always refer
 * to base positions. Each component override can in turn rename its component and override, insert
 * or remove its instructions in the same two phases. GenerateText and GetComponents both rebuild
 * the result on every call.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System.Text;

namespace RecipesComponentData
{
    [CreateAssetMenu(fileName = "RecipeDescriptionVariant", menuName = "CS/Recipe Description/Variant")]
    public class RecipeDescriptionVariant : RecipeDescriptionBase
    {
        public enum OverrideType
        {
            InsertStart,
            InsertEnd,
            InsertAfter,
            Remove,
            Override
        }

        [System.Serializable]
        public class ComponentOverride
        {
            public int targetComponentIndex;
            public OverrideType type;
            public string componentName;
            public List<InstructionOverride> instructions;

            public ComponentOverride(OverrideType type)
            {
                this.type = type;
                instructions = new List<InstructionOverride>();
            }

            public ComponentOverride(OverrideType type, int targetComponent) : this(type)
            {
                targetComponentIndex = targetComponent;
            }

            /// <summary>
            /// Builds a new component and list on each call, but the list holds the override's own
            /// InstructionPart objects rather than copies.
            /// </summary>
            public RecipeComponent ToRecipeComponent()
            {
                RecipeComponent component = new RecipeComponent()
                {
                    ComponentNameId = componentName,
                    Instructions = new List<InstructionPart>(instructions.Select(x => x.instructionPart))
                };

                return component;
            }

            /// <summary>
            /// True only for an Override entry with no instructions, even if it sets a
            /// componentName; every other type returns false.
            /// </summary>
            public bool IsEmptyOverride()
            {
                if (type != OverrideType.Override)
                    return false;

                return instructions == null || instructions.Count == 0;
            }

            /// <summary>
            /// Returns the first Override-type entry for the index, or null when none exists.
            /// </summary>
            public InstructionOverride FindInstructionOverride(int targetIdx)
            {
                return instructions.FirstOrDefault(x => x.type == OverrideType.Override && x.targetInstructionIndex == targetIdx);
            }
        }

        [System.Serializable]
        public class InstructionOverride
        {
            public int targetInstructionIndex;
            public OverrideType type;
            public bool overrideOnlyVariables;
            public InstructionPart instructionPart;

            public InstructionOverride(OverrideType type)
            {
                this.type = type;
                instructionPart = new InstructionPart();
            }

            public InstructionOverride(OverrideType type, int targetInstruction) : this(type)
            {
                targetInstructionIndex = targetInstruction;
            }
        }

        [SerializeField]
        RecipeDescription recipeBase;
        [SerializeField]
        RecipeDescriptionVariant recipeVariantBase;

        public List<ComponentOverride> components;

        /// <summary>
        /// Mirrors GetBaseRecipe's choice: a variant naming itself as its variant base is not
        /// valid.
        /// </summary>
        public bool IsValid => recipeBase != null || (recipeVariantBase != null && recipeVariantBase != this);

        /// <summary>
        /// Rebuilds the modified recipe and writes each component as its localized name, a dashed
        /// rule, its generated body and another rule.
        /// </summary>
        public string GenerateText()
        {
            StringBuilder tagBuilder = new StringBuilder();

            foreach (RecipeComponent item in GetModifiedRecipe())
            {
                tagBuilder.AppendLine(Localization.Get(item.ComponentNameId));
                tagBuilder.Append("---------------------------------------------------------------------\n");
                tagBuilder.Append(item.Generate());
                tagBuilder.Append("\n---------------------------------------------------------------------\n");
            }
            return tagBuilder.ToString();
        }

        public override IReadOnlyList<RecipeComponent> GetComponents()
        {
            return GetModifiedRecipe();
        }

        public List<RecipeComponent> GetBaseRecipe()
        {
            List<RecipeComponent> baseRecipeCopy = null;

            // A direct recipe base wins over a variant base; with neither, the result is an empty
            // list, to which start and end insertions can still add components.
            if (recipeBase != null)
            {
                baseRecipeCopy = CopyBaseRecipe(recipeBase);
            }
            else if (recipeVariantBase != null && recipeVariantBase != this)
            {
                // A variant base is resolved with its own overrides first, so chains of variants
                // apply from the root outward.
                baseRecipeCopy = recipeVariantBase.GetModifiedRecipe();
            }
            else
            {
                return new List<RecipeComponent>();
            }


            return baseRecipeCopy;
        }

        public List<RecipeComponent> GetModifiedRecipe()
        {
            return CreateModifiedRecipe(GetBaseRecipe(), components);
        }

        /// <summary>
        /// Matches on the index only, so an insertion or removal entry with that index can be
        /// returned as well as an Override.
        /// </summary>
        public ComponentOverride FindOverride(int targetComponentIndex)
        {
            return components.FirstOrDefault(x => x.targetComponentIndex == targetComponentIndex);
        }

        static List<RecipeComponent> CreateModifiedRecipe(List<RecipeComponent> baseRecipeCopy, IReadOnlyList<ComponentOverride> componentOverrides)
        {
            // Overrides must run before insertions and removals, since both phases use indices
            // into the unchanged base list.
            ResolveOverrides(baseRecipeCopy, componentOverrides);
            ResolveInsertionsRemovals(baseRecipeCopy, componentOverrides);

            return baseRecipeCopy;
        }

        static void ResolveOverrides(List<RecipeComponent> baseRecipeCopy, IReadOnlyList<ComponentOverride> componentOverrides)
        {
            // Every Override entry targeting index i is applied in list order, so later entries
            // see earlier renames and edits.
            for (int i = 0; i < baseRecipeCopy.Count; i++)
            {
                RecipeComponent modifiedComponent = baseRecipeCopy[i];
                foreach (ComponentOverride componentOverride in componentOverrides)
                {
                    if (componentOverride.targetComponentIndex == i && componentOverride.type == OverrideType.Override)
                    {
                        ResolveOverride(modifiedComponent, componentOverride);
                    }
                }
            }
        }

        public static void ResolveOverride(RecipeComponent modifiedComponent, ComponentOverride overrides)
        {
            // An empty name keeps the base name. The component is changed in place; each entry of
            // the base copy is a new object, so the base asset's component stays as it was.
            if (!string.IsNullOrEmpty(overrides.componentName))
            {
                modifiedComponent.ComponentNameId = overrides.componentName;
            }

            ResolveOverrides(modifiedComponent.Instructions, overrides.instructions);
            ResolveInsertionsRemovals(modifiedComponent, overrides);
        }

        static void ResolveInsertionsRemovals(List<RecipeComponent> modifiedComponents, IReadOnlyList<ComponentOverride> componentOverrides)
        {
            //For each index, from end to start, insert after + remove, then after the loop insert start and at end
            for (int i = modifiedComponents.Count - 1; i >= 0; i--)
            {
                // Walking from the end keeps lower indices stable, and items inserted after i sit
                // above it, so RemoveAt(i) still hits the original item. Example: [A,B,C] with
                // InsertAfter 0 X and Remove 1: at i=1 B is removed, at i=0 X is inserted, giving
                // [A,X,C].
                modifiedComponents.InsertRange(i + 1, FilterComponents(componentOverrides, OverrideType.InsertAfter, i));

                // Several Remove entries for one index remove it only once.
                if (componentOverrides.Any(x => x.type == OverrideType.Remove && x.targetComponentIndex == i))
                {
                    modifiedComponents.RemoveAt(i);
                }
            }

            // InsertStart and InsertEnd ignore targetComponentIndex and add in list order at the
            // front and the back.
            modifiedComponents.InsertRange(0, FilterComponents(componentOverrides, OverrideType.InsertStart));
            modifiedComponents.AddRange(FilterComponents(componentOverrides, OverrideType.InsertEnd));
        }

        static void ResolveOverrides(List<InstructionPart> baseInstructionsCopy, IReadOnlyList<InstructionOverride> instructionOverrides)
        {
            for (int i = 0; i < baseInstructionsCopy.Count; i++)
            {
                InstructionPart modifiedInstruction = baseInstructionsCopy[i];
                foreach (InstructionOverride instructionOverride in instructionOverrides)
                {
                    if (instructionOverride.targetInstructionIndex == i)
                    {
                        if (instructionOverride.type == OverrideType.Override)
                        {
                            InstructionPart overridedInstruction = instructionOverride.instructionPart;
                            // Only XValues come from the override, while XValuesColors stay from
                            // the base. The base part is copied first because the copied list
                            // still shares InstructionPart objects with its source, so editing the
                            // part directly would change that source.
                            if (instructionOverride.overrideOnlyVariables)
                            {
                                InstructionPart copy = new InstructionPart(baseInstructionsCopy[i]);
                                copy.XValues = overridedInstruction.XValues;
                                baseInstructionsCopy[i] = copy;
                            } else
                            {
                                // Otherwise the override's own part object is placed in the list;
                                // when several Override entries share one index, the last one
                                // remains.
                                baseInstructionsCopy[i] = overridedInstruction;
                            }
                        }
                    }
                }
            }
        }

        static void ResolveInsertionsRemovals(RecipeComponent modifiedComponent, ComponentOverride componentOverride)
        {
            List<InstructionPart> modifiedInstructions = modifiedComponent.Instructions;
            List<InstructionOverride> instructionOverrides = componentOverride.instructions;

            //For each index, from end to start, insert after + remove, then after the loop insert start and at end
            for (int i = modifiedInstructions.Count - 1; i >= 0; i--)
            {
                // Same end-to-start pass as for components, applied to this component's
                // instruction list.
                modifiedInstructions.InsertRange(i + 1, FilterInstructions(componentOverride.instructions, OverrideType.InsertAfter, i));

                if (instructionOverrides.Any(x => x.type == OverrideType.Remove && x.targetInstructionIndex == i))
                {
                    modifiedInstructions.RemoveAt(i);
                }
            }

            modifiedInstructions.InsertRange(0, FilterInstructions(componentOverride.instructions, OverrideType.InsertStart));
            modifiedInstructions.AddRange(FilterInstructions(componentOverride.instructions, OverrideType.InsertEnd));
        }

        /// <summary>
        /// An idx of -1 means no index filter, which start and end insertions use; the result is
        /// lazy and builds new components only when enumerated.
        /// </summary>
        static IEnumerable<RecipeComponent> FilterComponents(IReadOnlyList<ComponentOverride> componentOverrides, OverrideType overrideType, int idx = -1)
        {
            IEnumerable<ComponentOverride> filteredComponents = null;
            if (idx == -1)
            {
                filteredComponents = componentOverrides.Where(x => x.type == overrideType);
            } else
            {
                filteredComponents = componentOverrides.Where(x => x.type == overrideType && x.targetComponentIndex == idx);
            }

            return filteredComponents.Select(x => x.ToRecipeComponent());
        }

        static IEnumerable<InstructionPart> FilterInstructions(IReadOnlyList<InstructionOverride> instructionOverrides, OverrideType overrideType, int idx = -1)
        {
            IEnumerable<InstructionOverride> filteredComponents = null;
            if (idx == -1)
            {
                filteredComponents = instructionOverrides.Where(x => x.type == overrideType);
            } else
            {
                filteredComponents = instructionOverrides.Where(x => x.type == overrideType && x.targetInstructionIndex == idx);
            }

            return filteredComponents.Select(x => x.instructionPart);
        }

        /// <summary>
        /// Copies the list and each component, but the InstructionPart objects stay shared with the
        /// source recipe.
        /// </summary>
        static List<RecipeComponent> CopyBaseRecipe(RecipeDescription recipeBase)
        {
            List<RecipeComponent> recipeCopy = new List<RecipeComponent>(recipeBase.RecipeComponents);

            for (int i = 0; i < recipeCopy.Count; i++)
            {
                RecipeComponent recipeComponent = recipeCopy[i];
                recipeCopy[i] = CopyComponent(recipeComponent);
            }

            return recipeCopy;
        }

        public static RecipeComponent CopyComponent(RecipeComponent baseComponent)
        {
            // Only the name, the editor key and a new instruction list are set on the copy.
            return new RecipeComponent()
            {
                ComponentNameId = baseComponent.ComponentNameId,
                editorNameKey = baseComponent.editorNameKey,
                Instructions = new List<InstructionPart>(baseComponent.Instructions)
            };
        }
    }
}
