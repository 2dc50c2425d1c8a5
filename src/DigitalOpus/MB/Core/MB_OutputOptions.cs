/*
 * Bake output targets; in this enum bakeIntoPrefab is the zero value, so it is the default.
 */
namespace DigitalOpus.MB.Core {
    public enum MB_OutputOptions
    {
        bakeIntoPrefab,
        bakeMeshsInPlace,
        bakeTextureAtlasesOnly,
        bakeIntoSceneObject
    }
}
