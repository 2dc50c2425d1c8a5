/*
 * A container condition that passes when its product parts reach a thermal-goodness threshold for
 * one cooking type. Check takes the parts whose ID is in acceptedProducts, or every part if that
 * array is empty. It reads each part's average goodness for goodnessType and compares it strictly
 * above or below thermalGoodness. Under Any it passes on the first hit; otherwise every part must
 * pass.
 */
using System.Collections.Generic;
using System.Linq;

namespace CS.CookingSchool
{
    public class CSTFCProductPartsWithThermalGoodnessInContainer : CSTFCProductPartsInContainerBase
    {
        public GoodnesType goodnessType;

        public float thermalGoodness;

        public InequalityCondition temperatureCondition = InequalityCondition.GreaterThan;

        public RangeCondition howManyProductsCondition;

        public override bool Check(Container container)
        {
            // The filter result is built into a list once, so the count and the loop see the same
            // parts.
            List<ProductPart> list = acceptedProducts.Length == 0 ? container.Parts.ToList() : (from x in container.Parts
                                                                                                where acceptedProducts.Contains(x.ID)
                                                                                                select x).ToList();
            // An empty selection always fails, whatever the range rule.
            if (list.Count == 0)
            {
                return false;
            }
            foreach (ProductPart item in list)
            {
                float averageValue = item.stats.thermalGoodness.GetAverageValue(goodnessType);
                // The comparisons are strict, so an average equal to thermalGoodness fails in both
                // directions.
                bool meetsCondition = temperatureCondition == InequalityCondition.GreaterThan ? (averageValue > thermalGoodness) : (averageValue < thermalGoodness);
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
