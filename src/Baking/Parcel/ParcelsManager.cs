/*
 * Holds the parcel save pack. After load it hands the saved parcel list to the current baking
 * service and registers each parcel for updates; the save and binary hooks do nothing.
 */
using System.Collections.Generic;
using Parcel;

namespace Baking.Parcel
{
    public class ParcelsManager
    {
        public class ParcelsManagerSave : ISavePack
        {
	        public List<ParcelData> parcels;
	        
            public void AfterLoad()
            {
                // If there is no baking service or its parcel store is null, the loaded parcels
                // are not applied.
                if (Game.CurrentBakingGameService?.Parcels == null)
                    return;

                Game.CurrentBakingGameService.Parcels.Parcels = parcels;
                foreach (var parcel in parcels)
	            {
		            parcel.RegisterSelfToUpdate();
	            }
            }
            public void BeforeSave() { }
	        /// <summary>
	        /// Returning false with id int.MinValue reports that there is no binary data.
	        /// </summary>
	        public bool BinaryData(out int id, out byte[] data) { data = null; id = int.MinValue; return false; }
	        public void DeserializeBinary(Dictionary<int, byte[]> data) { }
        }
    }
}
