/*
 * States of a faction quest: inactive, active or completed.
 */
namespace Shelter {
    public enum FactionQuestState {
        Inactive, Active, Completed
    }

}
