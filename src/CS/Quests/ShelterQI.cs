/*
 * Lets an item get and set the FactionQuestRequirement attached to it.
 */
using Shelter;

namespace CS.Quests {
    public interface ShelterQI
    {
        FactionQuestRequirement AttachedRequirement { get; set; }
    }
}
