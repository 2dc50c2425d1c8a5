/*
 * Base product part for sushi pieces: it limits where the piece may be moved, ignores left clicks
 * while it sits on a plate container in checkout, and keeps a list of products attached on top
 * that is exposed read-only.
 */
using System.Collections.Generic;

namespace Sushi
{
    public class SushiProductPart : ProductPart
    {
        /// <summary>
        /// Shared by every instance; PossibleDestinations returns this same list object.
        /// </summary>
        private static readonly List<MovableDestination> MovableDestinations = new List<MovableDestination>
        {
            MovableDestination.Products,
            MovableDestination.SushiProduct
        };

        public override List<MovableDestination> PossibleDestinations => MovableDestinations;
        public IReadOnlyList<SushiProductData> AttachedProducts => attachedProducts;

        private readonly List<SushiProductData> attachedProducts = new List<SushiProductData>();
        
        public override ISavePack SaveYourself() => new SushiProductPartSave().Set(this);

        public override void OnLeftClick()
        {
            if (Owner is SushiPlateContainer container && container.containerInCheckout)
            {
                return;
            }

            base.OnLeftClick();
        }

        public void AddAttachedProduct(SushiProductData data)
        {
            attachedProducts.Add(data);
        }

        /// <summary>
        /// Replaces the whole list; an empty collection clears it.
        /// </summary>
        public void SetAttachedProducts(IReadOnlyList<SushiProductData> sushiProductDataCollection)
        {
            attachedProducts.Clear();
            attachedProducts.AddRange(sushiProductDataCollection);
        }
    }
}
