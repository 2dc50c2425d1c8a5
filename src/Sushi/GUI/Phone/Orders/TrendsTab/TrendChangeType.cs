/*
 * How a trend changes: stable, growing or falling.
 */
namespace Sushi.GUI.Phone.Orders.TrendsTab {
    public enum TrendChangeType {
        Stable, Growing, Falling
    }
}
