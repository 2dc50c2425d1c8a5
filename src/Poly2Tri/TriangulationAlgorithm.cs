/*
 * Triangulation algorithms; DTSweep is the only member.
 */
namespace Poly2Tri {
    public enum TriangulationAlgorithm
    {
        DTSweep
    }
}
