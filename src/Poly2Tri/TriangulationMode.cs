/*
 * Triangulation modes; Unconstrained is the zero value, so it is the default.
 */
namespace Poly2Tri {
    public enum TriangulationMode
    {
        Unconstrained,
        Constrained,
        Polygon
    }
}
