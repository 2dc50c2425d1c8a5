/*
 * Phases of a sushi day: preparation, regular and cleanup.
 */
namespace Sushi {
    public enum SushiDayPhase {
        
        Preparation, Regular, Cleanup
    }
}
