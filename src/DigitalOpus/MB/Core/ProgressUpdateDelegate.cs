/*
 * Progress callback that takes a message and a float progress and returns nothing.
 */
namespace DigitalOpus.MB.Core {
    public delegate void ProgressUpdateDelegate(string msg, float progress);
}
