/*
 * A scene singleton that initializes the customer provider and every customer controller, and
 * saves and restores the controllers' state. Init runs the provider's Init before the controllers,
 * which then receive the provider together with the customer configuration. A save stores
 * controller ids and controller save data as two parallel arrays in list order. Loading waits for
 * the after-load-all hook and then matches entries back to controllers by id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LanleTix;

namespace Sushi
{
    public class SushiNPCManager : TemporalSingleton<SushiNPCManager>, ISaveable
    {
        [SerializeField]
        private SushiCustomersProvider customersProvider;
        [SerializeField]
        private List<SushiCustomersController> customersControllers;

        public IReadOnlyList<SushiCustomersController> CustomersControllers => customersControllers;
        
        /// <summary>
        /// The manager is registered as a unique save rather than as part of the default save.
        /// </summary>
        public bool SaveInDefaultSave => false;
        public int SavePriority => 0;

        protected override void Init()
        {
            customersProvider.Init();
            customersControllers.ForEach(x => x.Init(Game.Configurations.Sushi.Customers, customersProvider));
            Game.SaveLoadManager.RegisterToSaveAsUnique(this);
        }

        protected override void OnSingletonDestroy()
        {
            base.OnSingletonDestroy();
            // When the singleton goes away, the controllers are deinitialized and the manager is
            // removed from saving.
            customersControllers.ForEach(x => x.Deinit());
            Game.SaveLoadManager.UnregisterFromSave(this);
        }

        public ISavePack SaveYourself()
        {
            // Index i in both arrays belongs to the same controller.
            return new SaveData
            {
                controllersIds = customersControllers.Select(x => x.UniqueId).ToArray(),
                controllerSaveDataCollection = customersControllers.Select(x => x.Save()).ToArray()
            };
        }

        private void Load(SaveData saveData)
        {
            // Arrays of different lengths are logged, and only the common prefix is loaded. For
            // example, 3 ids and 2 data entries load two controllers.
            int minCount = Mathf.Min(saveData.controllersIds.Length, saveData.controllerSaveDataCollection.Length);
            int maxCount = Mathf.Max(saveData.controllersIds.Length, saveData.controllerSaveDataCollection.Length);

            if (minCount != maxCount)
            {
                Debug.LogError($"Error occurred during load of {nameof(SushiNPCManager)}. Save collections are"
                               + " of different size! Clamping to minimum size.");
            }

            for (int i = 0; i < minCount; i++)
            {
                int controllerId = saveData.controllersIds[i];
                ISushiCustomersControllerSaveData saveDataForController = saveData.controllerSaveDataCollection[i];
                // Lookup is by UniqueId rather than position, so reordering the serialized
                // controller list does not misassign saved data.
                var controller = customersControllers.Find(x => x.UniqueId == controllerId);

                if (controller != null)
                {
                    controller.Load(saveDataForController);
                }
                else
                {
                    // Data for an unknown controller is logged and skipped. Controllers with no
                    // saved entry stay as Init left them.
                    Debug.LogError($"Error occurred during load of {nameof(SushiNPCManager)}. "
                                   + $"Save contains data for controller of id {controllerId} but controller with given"
                                   + " id doesn't exists.");
                }
            }
        }

        private bool NoSpecialCustomersLeft()
        {
            foreach (var controller in CustomersControllers)
            {
                if (controller is not SushiSpecialCustomersController specialCustomersController)
                    continue;
                if (!specialCustomersController.AnyCustomerWaitingOrReacting())
                    return false;
            }
            return true;
        }

        [Serializable]
        private class SaveData : ISavePack, ILoadActionsHandler
        {
            public int[] controllersIds;
            public ISushiCustomersControllerSaveData[] controllerSaveDataCollection;

            /// <summary>
            /// There is no binary payload, so this returns false with a sentinel id and null data.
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

            public void AfterLoad()
            {
            }
            
            public void HandleAfterLoadAll()
            {
                // Loading goes to the current singleton instance from this after-load-all hook
                // rather than from AfterLoad.
                TemporalSingleton<SushiNPCManager>.Me.Load(this);
            }
        }
    }
}
