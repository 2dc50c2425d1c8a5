/*
 * Log verbosity levels, ordered from none (0) up to trace (5).
 */
namespace DigitalOpus.MB.Core {
    public enum MB2_LogLevel
    {
        none,
        error,
        warn,
        info,
        debug,
        trace
    }
}
