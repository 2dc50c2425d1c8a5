/*
 * Two serializable pairings of a dish component with its quality weight: the first refers to the
 * component by integer ID, the second holds the component asset itself.
 */
namespace Recipes
{
    [System.Serializable]
    public class RecipeComponentJasonData 
    {
        public int componentID;
        public float componentQualityWeight = 1;

        public RecipeComponentJasonData()
        {
           
        }
    }
    [System.Serializable]
    public class RecipeComponentData
    {
        public DishComponentData componentData;
        public float componentQualityWeight = 1;

        public RecipeComponentData()
        {

        }
    }
}
