/*
 * Provides a static lookup from utensil category to icon sprite through the most recently awoken
 * instance. Awake refills the category list with every enum value in declaration order, so
 * utensilsIcons must follow that same order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TypeIconsBank : MonoBehaviour
{
    #region Private Fields

    private static TypeIconsBank instance;

    public Sprite wutIcon;

    [SerializeField]
    private List<UtensilCategory> utensilsCategories;
    [SerializeField]
    private List<Sprite> utensilsIcons;

    #endregion // Private Fields

    void Awake()
    {
        utensilsCategories = Enum.GetValues(typeof(UtensilCategory)).OfType<UtensilCategory>().ToList();

        instance = this;
    }

    public static Sprite GetUtensilTypeSprite(UtensilCategory category)
    {
        if (instance)
        {
            int i = instance.utensilsCategories.IndexOf(category);

            // A category whose index is past the end of the icon list returns null instead of
            // indexing out of range.
            if (i >= instance.utensilsIcons.Count)
            {
                return null;
            }

            return instance.utensilsIcons[i];
        }
        return null;
    }
}
