/*
 * Mouse buttons with explicit indices 0, 1 and 2, matching Unity's mouse button numbering.
 */
namespace QuaraVan {
    public enum MouseButton
    {
        Left = 0,
        Right = 1,
        Middle = 2
    }
}
