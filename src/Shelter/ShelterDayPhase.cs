/*
 * Phases of a shelter day: regular, regular cleanup, overtime cleanup and endgame.
 */
namespace Shelter {
    public enum ShelterDayPhase {
        Regular, RegularCleanup, OvertimeCleanup, Endgame
    }
}
