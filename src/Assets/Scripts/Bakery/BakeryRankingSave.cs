/*
 * Copies each rival's name and points into plain cells kept in a JSON-marked list, so the ranking
 * can be saved without the live rival objects. Set must be called with the current rivals before
 * saving. The load and save hooks do nothing here, and the binary query reports no binary data:
 * false, a null array and Int32.MinValue as id.
 */
namespace Assets.Scripts.Bakery
{
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// Zapis punktów i nazw rywali z rankingu
    /// </summary>
    public class BakeryRankingSave : MonoBehaviour, ISavePack
    {
        [SerializeField]
        public class RivalBakerySaveCell
        {
            public string Name;
            public int Points;

            public void Set(RivalBakery rivalBakery)
            {
                Name = rivalBakery.Name;
                Points = rivalBakery.Points;
            }
        }
        [JsonProperty]
        public List<RivalBakerySaveCell> savedRivalBakery;

        /// <summary>
        /// Replaces any earlier list instead of appending, so calling it twice keeps only the
        /// second snapshot.
        /// </summary>
        public void Set(List<RivalBakery> toSave)
        {
            savedRivalBakery = new List<RivalBakerySaveCell>();
            toSave.ForEach((x) => {
                RivalBakerySaveCell cell = new RivalBakerySaveCell();
                cell.Set(x);
                savedRivalBakery.Add(cell);
            });
        }


        public void AfterLoad()
        {
        }

        public void BeforeSave()
        {
        }

        public bool BinaryData(out int id, out byte[] data)
        {
            data = null;
            id = Int32.MinValue;
            return false;
        }

        public void DeserializeBinary(Dictionary<int, byte[]> data)
        {
        }
    }
}
