/*
 * Serializable snapshot of the custom menu service's two flags. Set reads both from the service,
 * and AfterLoad writes them back through LoadSaveData when PizzaService is available.
 */
using System;
using System.Collections.Generic;

namespace Pizza
{
    [Serializable]
    public class PizzaCustomMenuServiceSave : ISavePack
    {
        public bool wasAlreadyIntroduced;
        public bool isMenuEnabled;
        public void AfterLoad()
        {
	        if ( Game.Services.TryGetService<PizzaService>( out var service ) ) 
				service.CustomMenuService.LoadSaveData( wasAlreadyIntroduced, isMenuEnabled );
        }

        public ISavePack Set(PizzaCustomMenuService menuService)
        {
	        isMenuEnabled = menuService.IsMenuEnabled;
	        wasAlreadyIntroduced = menuService.WasAlreadyIntroduced;
            return this;
        }
        /// <summary>
        /// Returns false with no payload; the two flags make up the whole save.
        /// </summary>
        public bool BinaryData(out int id, out byte[] data)
        {
            id = int.MinValue;
            data = null;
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
