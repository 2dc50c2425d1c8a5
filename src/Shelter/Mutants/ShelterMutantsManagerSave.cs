/*
 * Stores the manager's unlock table as a serializable list of type and flag pairs. Set copies each
 * dictionary entry into the list, and AfterLoad rebuilds a dictionary from the list and hands it
 * to the ShelterMutantsManager singleton. The pack has no binary part.
 */
using System.Collections.Generic;
using UnityEngine;
using LanleTix;

namespace Shelter.Mutants
{
    public class ShelterMutantsManagerSave : ISavePack
    {
        [System.Serializable]
        public class MutantUnlockedState
        {
            public MutantType mutantType;
            public bool isUnlocked;

            public MutantUnlockedState(MutantType mutantType, bool isUnlocked)
            {
                this.mutantType = mutantType;
                this.isUnlocked = isUnlocked;
            }
        }
        public List<MutantUnlockedState> mutantsUnlockedStates = new List<MutantUnlockedState>();
        
        public void BeforeSave()
        {
        }

        public bool BinaryData(out int id, out byte[] data)
        {
            // There is no binary payload, so this returns false with a null array and int.MinValue
            // as the id.
            id = int.MinValue;
            data = null;
            return false;
        }

        public void DeserializeBinary(Dictionary<int, byte[]> data)
        {
        }

        public void AfterLoad()
        {
            Dictionary<MutantType, bool> unlockedData = new Dictionary<MutantType, bool>();
            foreach (var unlockedState in mutantsUnlockedStates)
            {
                // A type that appears twice in the list makes Dictionary.Add throw.
                unlockedData.Add(unlockedState.mutantType, unlockedState.isUnlocked);
            }
            // Replaces the manager's whole table with the loaded pairs.
            TemporalSingleton<ShelterMutantsManager>.Me.LoadSavedData(unlockedData);
        }

        /// <summary>
        /// Initializing savepack with informations from some class
        /// </summary>
        /// <param name="mutantsManager">from where we take informations about saveble part</param>
        /// <returns>itself after setting all things to save</returns>
        public ISavePack Set(ShelterMutantsManager mutantsManager)
        {
            foreach (var keyValuePair in mutantsManager.UnlockedMutants)
            {
                MutantUnlockedState mutantUnlockedState = new MutantUnlockedState(keyValuePair.Key, keyValuePair.Value);
                mutantsUnlockedStates.Add(mutantUnlockedState);
            }
            return this;
        }

    }
}
