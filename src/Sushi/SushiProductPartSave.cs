/*
 * Save data for a sushi product part that also stores the products attached to it.
 */
using System.Collections.Generic;
using LanleTix;


namespace Sushi
{
    public class SushiProductPartSave : ProductPartSave
    {
        public List<SushiProductData> attachedProducts;

        public override MovableSave Set(IMovable movable)
        {
            base.Set(movable);

            // The attached products are copied into a new list for the save.
            attachedProducts = new List<SushiProductData>(((SushiProductPart)movable).AttachedProducts);

            return this;
        }

        public override IMovable AfterLoadMovable()
        {
            var movable = base.AfterLoadMovable();

            // Calls LoadArea(0) on each attached product's thermal goodness before handing the
            // list back to the part.
            attachedProducts.ForEach(x => { x.ProductPartStats.thermalGoodness.LoadArea(0); });
            ((SushiProductPart)movable).SetAttachedProducts(attachedProducts);

            return movable;
        }
    }
}
