/*
 * Depth of validation, from none (0) through quick to robust (2).
 */
namespace DigitalOpus.MB.Core {
    public enum MB2_ValidationLevel
    {
        none,
        quick,
        robust
    }
}
