/*
 * Saved cake covering state: the covering definition instances held and the ids of unlocked
 * coverings. Instances may repeat, since adding does not check for duplicates, while unlock ids
 * are kept unique. Successful removals raise the static DefinitionInstanceRemoved event.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Baking.Data
{
    [System.Serializable]
    public class CakeCoveringGlobalData
    {
        [JsonProperty] private List<CakeCoveringDefinitionInstance> definitionInstanceCollection;
        [JsonProperty] private List<string> unlockedCoveringIDCollection;

        public static event Action<CakeCoveringDefinitionInstance> DefinitionInstanceRemoved;

        [JsonIgnore] public IReadOnlyList<CakeCoveringDefinitionInstance> DefinitionInstanceCollectionRead => definitionInstanceCollection;

        public CakeCoveringGlobalData()
        {
            definitionInstanceCollection = new List<CakeCoveringDefinitionInstance>();
            unlockedCoveringIDCollection = new List<string>();
        }

        public void AddCakeCoveringDefinitionInstance(CakeCoveringDefinitionInstance definitionInstance)
        {
            definitionInstanceCollection.Add(definitionInstance);
        }

        public void RemoveCakeCoveringDefinitionInstance(CakeCoveringDefinitionInstance definitionInstance)
        {
            // List.Remove drops only the first matching instance, and the event fires only when
            // something was removed.
            if (definitionInstanceCollection.Remove(definitionInstance))
            {
                DefinitionInstanceRemoved?.Invoke(definitionInstance);
            }
        }

        public bool ContainsCakeCoveringDefinitionInstance(CakeCoveringDefinitionInstance definitionInstance)
        {
            return definitionInstanceCollection.Contains(definitionInstance);
        }

        public bool IsCoveringUnlocked(string id)
        {
            return unlockedCoveringIDCollection.Contains(id);
        }

        public void UnlockCovering(string id)
        {
            // Unlocking the same id twice leaves a single entry.
            if (!unlockedCoveringIDCollection.Contains(id))
            {
                unlockedCoveringIDCollection.Add(id);
            }
        }

        public List<string> GetDefinitionInstanceNames()
        {
            var result = new List<string>();
            definitionInstanceCollection.ForEach(element => result.Add(element.UniqueName));
            return result;
        }
    }
}
