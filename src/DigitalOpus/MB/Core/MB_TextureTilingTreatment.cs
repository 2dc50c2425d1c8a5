/*
 * Texture tiling treatments; none is zero and unknown is the last member.
 */
namespace DigitalOpus.MB.Core {
    public enum MB_TextureTilingTreatment
    {
        none,
        considerUVs,
        edgeToEdgeX,
        edgeToEdgeY,
        edgeToEdgeXY,
        unknown
    }
}
