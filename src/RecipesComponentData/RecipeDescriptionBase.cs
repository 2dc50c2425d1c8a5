/*
 * Abstract ScriptableObject base whose subclasses supply a recipe's components as a read-only
 * list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace RecipesComponentData
{
    public abstract class RecipeDescriptionBase : ScriptableObject
    {
        public abstract IReadOnlyList<RecipeComponent> GetComponents();
    }
}
