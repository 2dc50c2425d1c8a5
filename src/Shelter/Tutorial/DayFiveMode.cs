/*
 * Modes for day five: Disabled, Day5 and Day5Plus, with Disabled as the zero default.
 */
namespace Shelter.Tutorial {
    public enum DayFiveMode {
        Disabled, Day5, Day5Plus
    }
}
