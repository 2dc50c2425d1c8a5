/*
 * Immutable data for one container hover row. It holds the product group, the quantity, the parts
 * the row stands for, the mixture stats, a representative part, whether to show multiplicity, and
 * tempura data.
 */
using System.Collections.Generic;
using JetBrains.Annotations;

namespace Sushi.GUI.Hovers
{
    public class SushiContainerHoverRowData
    {
        public ProductGroup ProductGroup { get; }
        /// <summary>
        /// Set in GetRowDatas either from part masses or from a virtual quantity divided by 1000.
        /// </summary>
        public float QuantityInKg { get; }

        [CanBeNull] public List<ProductPart> Parts { get; }
        [CanBeNull] public ProductPartStats Mixture { get; }
        [CanBeNull] public ProductPart ProductPart { get; }
        public bool ShowMultiplicity { get; }
        [CanBeNull] public SushiProductTempuraData TempuraData { get; }


        public SushiContainerHoverRowData(
            ProductGroup productGroup,
            float quantityInKg,
            [CanBeNull] List<ProductPart> parts,
            [CanBeNull] ProductPartStats mixture,
            [CanBeNull] ProductPart productPart,
            bool showMultiplicity,
            [CanBeNull] SushiProductTempuraData tempuraData)
        {
            ProductGroup = productGroup;
            QuantityInKg = quantityInKg;
            Parts = parts;
            Mixture = mixture;
            ProductPart = productPart;
            ShowMultiplicity = showMultiplicity;
            TempuraData = tempuraData;
        }
        
        /// <summary>
        /// Shorthand for a row with only a group and a quantity. All optional fields are null and
        /// multiplicity is off.
        /// </summary>
        public SushiContainerHoverRowData(
            ProductGroup productGroup,
            float quantityInKg)
            : this(productGroup, quantityInKg, null, null, null, false, null)
        {
        }
    }
}
