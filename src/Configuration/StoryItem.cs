/*
 * Enumerates the six story items; Blueprint is the zero value, so it is the default.
 */
namespace Configuration {
    public enum StoryItem
    {
        Blueprint,
        RadioCable,
        PowerSupply,
        AudioHeadset,
        Monitor,
        Microphone
    }
}
