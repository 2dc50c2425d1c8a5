/*
 * States of a faction order, from available and active to failed or completed.
 */
namespace Shelter {
    public enum FactionOrderState {
        Available, Active, Failed, Completed
    }
}
