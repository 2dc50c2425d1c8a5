/*
 * Root save data for baking, serialized with Newtonsoft.Json through its private fields. The
 * constructor creates empty covering and tutorial data, so a new instance has no null sections.
 */
using Newtonsoft.Json;

namespace Baking.Data
{
    [System.Serializable]
    public class BakingData
    {
        [JsonProperty] private CakeCoveringGlobalData cakeCoveringData;
        [JsonProperty] private BakingTutorialGlobalData bakingTutorialData;

        [JsonIgnore] public CakeCoveringGlobalData CakeCoveringData => cakeCoveringData;
        [JsonIgnore] public BakingTutorialGlobalData BakingTutorialData => bakingTutorialData;

        public BakingData()
        {
            cakeCoveringData = new CakeCoveringGlobalData();
            bakingTutorialData = new BakingTutorialGlobalData();
        }
    }
}
