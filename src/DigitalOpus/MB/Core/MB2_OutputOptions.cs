/*
 * Output targets for a bake; bakeIntoSceneObject is the zero value, so it is the default.
 */
namespace DigitalOpus.MB.Core {
    public enum MB2_OutputOptions
    {
        bakeIntoSceneObject,
        bakeMeshAssetsInPlace,
        bakeIntoPrefab
    }
}
