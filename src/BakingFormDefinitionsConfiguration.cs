/*
 * Holds baking form definitions and exposes per-form values keyed by the pair of form type and ID.
 * Each getter resolves the form through GetFormDefinition. When no form matches, the getter
 * returns a fallback: an empty string for the tag, -1 for the cake ID, and 0 for width, depth, max
 * height, portion count and preferred time.
 */
using Baking;
using Configuration;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[PropertyInitializeDefaultType(typeof(BakingFormDefinitionConfigurationNode))]
public class BakingFormDefinitionsConfiguration
{
    [PropertyInitialize(InitializerType = typeof(ListAggregatePropertyInitializer))]
    private List<FormDefinition> FormDefinitions { get; set; } = new List<FormDefinition>();

    public FormDefinition GetFormDefinition(FormType type, int id)
    {
        // Both type and ID must match. The first matching form in list order is returned, or null
        // if none matches.
        return FormDefinitions.FirstOrDefault(form => form.FormType == type && form.ID == id);
    }

    internal string GetFormHashtag(FormType formType, int formID)
    {
        var formDefinition = GetFormDefinition(formType, formID);
        if (formDefinition != null)
            return formDefinition.FormTag;

        return "";
    }

    public float GetFormMaxHeight(FormType type, int id)
    {
        var formDefinition = GetFormDefinition(type, id);
        if (formDefinition != null)
            return formDefinition.FormMaxHeight;

        return 0;
    }

    public int GetCakeId(FormType type, int id)
    {
        var formDefinition = GetFormDefinition(type, id);
        if (formDefinition != null)
            return formDefinition.CakeID;

        // A missing form gives -1 here, not the 0 used by the size getters.
        return -1;
    }

    public float GetFormWidth(FormType type, int id)
    {
        var formDefinition = GetFormDefinition(type, id);
        if (formDefinition != null)
            return formDefinition.FormWidthInCentimeters;

        return 0;
    }

    public float GetFormDepth(FormType type, int id)
    {
        var formDefinition = GetFormDefinition(type, id);
        if (formDefinition != null)
            return formDefinition.FormDepthInCentimeters;

        return 0;
    }

    /// <summary>
    /// Portion count is returned as a float, and as 0 when the form is missing.
    /// </summary>
    public float GetFormMaxPortionCount(FormType type, int id)
    {
        var formDefinition = GetFormDefinition(type, id);
        if (formDefinition != null)
            return formDefinition.MaxPortionCount;

        return 0;
    }

    public float GetFormPreferredTime(FormType type, int id)
    {
        var formDefinition = GetFormDefinition(type, id);
        if (formDefinition != null)
            return formDefinition.FormPrefferedBaingTime;

        return 0;
    }
}
