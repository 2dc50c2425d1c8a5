/*
 * Decides whether the product parts in a container pass a temperature test. Check takes the parts
 * whose ID is in acceptedProducts, or every part when that array is empty. It compares each part's
 * Temperature strictly against the threshold. With Any, one passing part is enough; otherwise
 * every part must pass.
 */
using System.Collections.Generic;
using System.Linq;

namespace CS.CookingSchool
{
    public class CSTFCProductPartsWithTemperatureInContainer : CSTFCProductPartsInContainerBase
    {
        public float temperature;

        public InequalityCondition temperatureCondition = InequalityCondition.GreaterThan;

        public RangeCondition howManyProductsCondition;

        public override bool Check(Container container)
        {
            IEnumerable<ProductPart> source;
            // An empty acceptedProducts array means no filtering, so every part in the container
            // counts.
            if (acceptedProducts.Length == 0)
            {
                source = container.Parts;
            }
            else
            {
                source = from x in container.Parts
                         where acceptedProducts.Contains(x.ID)
                         select x;
            }
            // An empty selection always fails, so an empty container fails even the every-part
            // rule.
            if (source.Count() == 0)
            {
                return false;
            }
            foreach (ProductPart item in source)
            {
                // The comparisons are strict, so a part exactly at the threshold fails in both
                // directions. Any condition other than GreaterThan is treated as less-than.
                bool meetsCondition = temperatureCondition == InequalityCondition.GreaterThan ? (item.Temperature > temperature) : (item.Temperature < temperature);
                // With Any, the first passing part returns true. Under the other rule, the first
                // failing part returns false.
                if (howManyProductsCondition == RangeCondition.Any)
                {
                    if (!meetsCondition)
                    {
                        continue;
                    }
                    return true;
                }
                if (!meetsCondition)
                {
                    return false;
                }
            }
            if (howManyProductsCondition == RangeCondition.Any)
            {
                return false;
            }
            return true;
        }
    }
}
