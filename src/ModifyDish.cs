/*
 * Applies a set of dish modifiers to the recipe assigned to this action. Initialize reads each F_
 * property by name, and Update finishes on the first call where the action is initialized,
 * unfinished and has a recipe. The constructor defaults the multipliers to 1 and the rest to 0,
 * but Initialize overwrites all eleven fields, so any property missing from the event data becomes
 * 0.
 */
using UnityEngine;

public class ModifyDish : BaseCsimEventAction
{
    public float F_profitModifier;

    public float F_scoreModifier;

    public float F_timeModifier;

    public float F_fameModifierS;

    public float F_fameModifierF;

    public float F_tipModifier;

    public float F_minQualityModifier;

    public float F_over;

    public float F_modComponents;

    public float F_modQualities;

    public Recipes.OrderType F_orderType;

    public ModifyDish()
    {
        F_profitModifier = 1f;
        F_scoreModifier = 1f;
        F_timeModifier = 1f;
        F_fameModifierS = 1f;
        F_fameModifierF = 1f;
        F_tipModifier = 1f;
        F_minQualityModifier = 0f;
        F_over = 1f;
        F_modQualities = 0f;
        F_modComponents = 0f;
        F_orderType = Recipes.OrderType.Standard;
        needsRecipe = true;
    }

    public override void Initialize(CsimEventAction cEvent)
    {
        base.Initialize(cEvent);
        F_profitModifier = cEvent.GetFloatPropertyValue("F_profitModifier");
        F_scoreModifier = cEvent.GetFloatPropertyValue("F_scoreModifier");
        F_timeModifier = cEvent.GetFloatPropertyValue("F_timeModifier");
        F_fameModifierS = cEvent.GetFloatPropertyValue("F_fameModifierS");
        F_fameModifierF = cEvent.GetFloatPropertyValue("F_fameModifierF");
        F_tipModifier = cEvent.GetFloatPropertyValue("F_tipModifier");
        F_minQualityModifier = cEvent.GetFloatPropertyValue("F_minQualityModifier");
        F_over = cEvent.GetFloatPropertyValue("F_over");
        F_modQualities = cEvent.GetFloatPropertyValue("F_modQualities");
        F_modComponents = cEvent.GetFloatPropertyValue("F_modComponents");
        // Enums are stored as floats in the property arrays; the int cast truncates, so 1.9
        // becomes order type value 1.
        F_orderType = (Recipes.OrderType)(int)cEvent.GetFloatPropertyValue("F_orderType");
    }

    public override void Update(float pTime)
    {
        if (initialized && !IsFinished && assignedRecipe != null)
        {
            EndAction();
        }
    }

    public override void EndAction()
    {
        // Float properties above 0 turn into flags: F_over 1 gives true, while 0 or a negative
        // value gives false.
        assignedRecipe.modifiers = new RecipeModifiers(F_profitModifier, F_scoreModifier, F_timeModifier, F_fameModifierS, F_fameModifierF, F_tipModifier, F_minQualityModifier, F_over > 0f, F_modComponents > 0f, F_modQualities > 0f, F_orderType);
        IsFinished = true;
        base.EndAction();
    }
}
