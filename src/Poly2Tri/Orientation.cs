/*
 * Orientation results CW, CCW or Collinear; CW is the zero value, so it is the default.
 */
namespace Poly2Tri {
    public enum Orientation
    {
        CW,
        CCW,
        Collinear
    }
}
