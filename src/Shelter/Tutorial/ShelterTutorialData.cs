/*
 * Progress record for one tutorial: its ID plus shown and completed flags. Json.NET serializes the
 * private fields and ignores the public getters, and the parameterless constructor lets it create
 * instances when deserializing. Here the flags can only be set to true.
 */
namespace Shelter.Tutorial
{
    [System.Serializable]
    public class ShelterTutorialData
    {
        [Newtonsoft.Json.JsonProperty]
        private string id;
        [Newtonsoft.Json.JsonProperty]
        private bool showed;
        [Newtonsoft.Json.JsonProperty]
        private bool completed;

        [Newtonsoft.Json.JsonIgnore]
        public string ID => id;
        [Newtonsoft.Json.JsonIgnore]
        public bool Showed => showed;
        [Newtonsoft.Json.JsonIgnore]
        public bool Completed => completed;
        
        public ShelterTutorialData () { }

        public ShelterTutorialData(string id)
        {
            this.id = id;
        }

        public void SetAsShowed()
        {
            showed = true;
        }

        public void SetAsCompleted()
        {
            completed = true;
        }
    }
}
