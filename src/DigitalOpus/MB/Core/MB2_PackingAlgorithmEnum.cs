/*
 * Texture packing algorithms with explicit values from 0 to 4; UnitysPackTextures is the zero
 * value, so it is the default.
 */
namespace DigitalOpus.MB.Core {
    public enum MB2_PackingAlgorithmEnum
    {
        UnitysPackTextures = 0,
        MeshBakerTexturePacker = 1,
        MeshBakerTexturePacker_Fast = 2,
        MeshBakerTexturePacker_Horizontal = 3,
        MeshBakerTexturePacker_Vertical = 4
    }
}
