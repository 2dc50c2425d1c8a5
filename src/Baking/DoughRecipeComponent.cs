using UnityEngine;

namespace Baking
{
    /// <summary>
    /// A dough recipe component that is impled by a certified cake shop recipe.
    /// </summary>
    [System.Serializable]
    [CreateAssetMenu( fileName = "DoughRecipeComponent", menuName = "CS/Baking/DoughRecipeComponent", order = 50 )]
    public class DoughRecipeComponent : BakingRecipeComponent
    {
    }
}
