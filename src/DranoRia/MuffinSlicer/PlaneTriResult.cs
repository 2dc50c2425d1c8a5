/*
 * Where a triangle lies relative to a plane: front, back or split.
 */
namespace DranoRia.MuffinSlicer {
    public enum PlaneTriResult {
        PTR_FRONT,
        PTR_BACK,
        PTR_SPLIT
    }
}
