/*
 * Callback type that takes no parameters and returns void, the same shape as EmptySplineHandler.
 */
namespace Dreamteck.Splines {
    public delegate void SplineReachHandler();
}
