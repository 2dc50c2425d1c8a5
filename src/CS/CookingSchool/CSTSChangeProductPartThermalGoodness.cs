/*
 * A setup step that sets the average thermal goodness for one cooking type on every product part
 * with productId, passing areas along.
 */
using System.Linq;
using UnityEngine;

namespace CS.CookingSchool
{
    public class CSTSChangeProductPartThermalGoodness : MonoBehaviour, ICookSchoolTaskSetupElement
    {
        public int productId;

        public GoodnesType type;

        public float goodness;

        public int areas;

        public void Apply()
        {
            // Parts are found once, when Apply runs; parts created afterwards keep their own
            // values.
            ProductPart[] array = (from x in Object.FindObjectsOfType<ProductPart>()
                                   where x.ID == productId
                                   select x).ToArray();
            foreach (ProductPart productPart in array)
            {
                productPart.stats.thermalGoodness.SetAverageValue(type, goodness, areas);
            }
        }
    }
}
