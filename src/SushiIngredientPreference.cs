/*
 * Serializable container holding a single text field, with no behaviour.
 */
using System;

[Serializable]
public class SushiIngredientPreference
{
    public string tmpIngredientText;
}
