/*
 * Progress callback that takes a message and a float progress and returns a bool, unlike
 * ProgressUpdateDelegate.
 */
namespace DigitalOpus.MB.Core {
    public delegate bool ProgressUpdateCancelableDelegate(string msg, float progress);
}
