/*
 * Save pack for a product's tempura state, keyed by the owning product part's GlobalId. On load,
 * AfterLoad finds the matching ProductPart in the kitchen object container and pushes the data
 * into its SushiProductTempura component. The binary hooks do nothing.
 */
using System.Collections.Generic;
using LanleTix;

namespace Sushi
{
    public class SushiProductTempuraSave : ISavePack
    {
        public int ownerProductGlobalId;
        public SushiProductTempuraData data;

        public SushiProductTempuraSave(int ownerProductGlobalId, SushiProductTempuraData data)
        {
            this.ownerProductGlobalId = ownerProductGlobalId;
            this.data = data;
        }

        public void AfterLoad()
        {
            // A missing service, a missing container, or no part with that id ends the load
            // without applying the data.
            var productPart = Game.KitchenServices?.ObjectContainer?.GetObject<ProductPart>(pp => pp.GlobalId == ownerProductGlobalId);
            if (productPart == null)
            {
                return;
            }

            // A part without a SushiProductTempura component is skipped.
            if (productPart.TryGetComponent(out SushiProductTempura tempura))
            {
                tempura.SetFromSave(data);
            }
        }

        public bool BinaryData(out int id, out byte[] data)
        {
            data = null;
            id = int.MinValue;
            return false;
        }

        public void DeserializeBinary(Dictionary<int, byte[]> data)
        {
        }

        public void BeforeSave()
        {
        }
    }
}
