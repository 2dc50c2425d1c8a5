/*
 * Save record for one SwitchCustomRotable, keyed by its ID and holding its rotation index. Save
 * captures both values. AfterLoad finds rotables with that ID in the kitchen object container and
 * reapplies the index only when exactly one matches, logging an error otherwise. The record
 * carries no binary payload.
 */
namespace CS.SwitchSpace
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;

    internal class CustomRotableSave : ISavePack
    {
        public int rotableID;
        public int index;

        public static ISavePack Save(SwitchCustomRotable switchComponent)
        {
            return new CustomRotableSave()
            {
                index = switchComponent.CurrentRotationIndex,
                rotableID = switchComponent.ID
            };
        }

        public void AfterLoad()
        {
            var rotablesCandidate = Game.KitchenServices?.ObjectContainer?.GetObjects<SwitchCustomRotable>(true)
                .Where((rotable) => rotable.ID == rotableID);

            // If the services or the container are absent, the chain yields null, which becomes an
            // empty list and ends in the not-found error.
            var rotables = rotablesCandidate == null ? new List<SwitchCustomRotable>(): rotablesCandidate;

            var rotablesCount = rotables.Count();
            switch (rotablesCount)
            {
                case 1:
                    rotables.First().ChangeMode(true, index);
                    break;

                default:
                    if (rotablesCount > 1)
                    {
                        Debug.LogErrorFormat("More than one {0} with id {1} was found", typeof(SwitchCustomRotable), rotableID);
                        break;
                    }

                    Debug.LogErrorFormat("No {0} with id {1} was found", typeof(SwitchCustomRotable), rotableID);
                    return;
            }
        }

        public void BeforeSave()
        {

        }

        public bool BinaryData(out int id, out byte[] data)
        {
            data = null;
            id = int.MinValue;
            // Reports no binary data by returning false, with a null array and int.MinValue as the
            // id.
            return false;
        }

        public void DeserializeBinary(Dictionary<int, byte[]> data)
        {

        }
    }
}
