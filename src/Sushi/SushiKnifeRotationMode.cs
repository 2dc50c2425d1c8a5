/*
 * Knife rotation with signed values, Right -1, None 0 and Left 1, so the value can act as a sign.
 */
namespace Sushi {
    public enum SushiKnifeRotationMode {
        Right = -1,
        None = 0,
        Left = 1
    }
}
