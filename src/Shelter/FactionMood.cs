/*
 * Three faction moods, ordered from bad through neutral to good.
 */
namespace Shelter {
    public enum FactionMood {
        Bad, Neutral, Good
    }
}
