/*
 * Save pack holding the ids of unlocked tutorials. Set copies them from the service into a new
 * list before saving. AfterLoad hands this pack to the current game's tutorial service and does
 * nothing when either is absent.
 */
using System.Collections.Generic;
using System.Linq;

namespace Sushi.Tutorial
{
    /// <summary>
    /// Save snapshot of the unlocked tutorial videos.
    /// </summary>
    [System.Serializable]
    public class TutorialServiceSave : ISavePack
    {
        public List<int> unlockedTutorials = new List<int>();

        public ISavePack Set(TutorialService service)
        {
            unlockedTutorials = service.UnlockedTutorials.ToList();
            return this;
        }

        public void AfterLoad()
        {
            Game.CurrentSushiGameService?.Tutorial?.SetDataFromSave(this);
        }

        public void BeforeSave()
        {
        }

        /// <summary>
        /// There is no binary part: the method returns false with null data.
        /// </summary>
        public bool BinaryData(out int id, out byte[] data)
        {
            data = null;
            id = int.MinValue;
            return false;
        }

        public void DeserializeBinary(Dictionary<int, byte[]> data)
        {
        }
    }
}
