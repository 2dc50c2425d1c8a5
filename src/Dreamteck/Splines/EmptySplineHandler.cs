/*
 * Callback type that takes no parameters and returns void.
 */
namespace Dreamteck.Splines {
    public delegate void EmptySplineHandler();
}
