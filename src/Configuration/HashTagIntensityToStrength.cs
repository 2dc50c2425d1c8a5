/*
 * Serializable mapping from a HashtagIntensityRange to an integer strength.
 */
namespace Configuration {
    [System.Serializable]
    public struct HashTagIntensityToStrength
    {
        public int Strength;
        public HashtagIntensityRange IntensityRange;
    }
}
