/*
 * Keeps running baking statistics in a singleton and saves them with the default save. The counter
 * registers with the save manager when the singleton initializes and unregisters when it is
 * destroyed. Its save pack takes the live statistics before saving and, after loading, copies the
 * loaded values field by field into the existing Data object instead of replacing it.
 */
using System.Collections.Generic;
using UnityEngine;
using LanleTix;

namespace Baking
{
    public class BakingStatisticCounter : TemporalSingleton<BakingStatisticCounter>, ISaveable
    {
        private BakingStatisticData data;
        /// <summary>
        /// Created lazily on first access, so Data never returns null, even when no save has been
        /// loaded yet.
        /// </summary>
        public BakingStatisticData Data
        {
            get
            {
                if (data == null)
                {
                    data = new BakingStatisticData();
                }
                return data;
            }
        }

        public int SavePriority => 6;

        public bool SaveInDefaultSave => true;

        protected override void Init()
        {
            base.Init();
            Game.SaveLoadManager.RegisterToSave(this);
        }

        protected override void OnSingletonDestroy()
        {
            base.OnSingletonDestroy();
            Game.SaveLoadManager.UnregisterFromSave(this);
        }

        public ISavePack SaveYourself()
        {
            return new BakingStatsSave();
        }

        public class BakingStatsSave : ISavePack
        {
            public BakingStatisticData Data;

            public void AfterLoad()
            {
                // Copying rather than assigning keeps any reference to Data held elsewhere valid
                // across a load.
                TemporalSingleton<BakingStatisticCounter>.Me.Data.FetchDataFrom(Data);
            }

            public void BeforeSave()
            {
                Data = TemporalSingleton<BakingStatisticCounter>.Me.Data;
            }

            public virtual bool BinaryData(out int id, out byte[] data)
            {
                id = int.MinValue;
                data = null;
                return false;
            }

            public void DeserializeBinary(Dictionary<int, byte[]> data)
            {
            }
        }
    }
}
