/*
 * Base asset type for quest requirements; each subclass builds a runtime requirement for its
 * owning quest.
 */
using UnityEngine;
using Shelter;

namespace Configuration {

public abstract class QuestRequirementNode : ScriptableObject
{
    public abstract FactionQuestRequirement CreateRuntimeRequirement(FactionQuest owner);
}

}
