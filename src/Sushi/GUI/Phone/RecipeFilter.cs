/*
 * Holds the ingredient ids chosen for recipe filtering; IsEmpty when none are chosen.
 */
namespace Sushi.GUI.Phone
{
    using System.Collections.Generic;

    public class RecipeFilter
    {
        public List<int> ingredients = new List<int>();

        public bool IsEmpty => ingredients.Count == 0;

        public void Clear()
        {
            ingredients.Clear();
        }
    }
}
