/*
 * Panel that reports whether its rewards have been selected.
 */
namespace Pizza.GUI {
    public interface IRewardSelectionPanel
    {
        bool RewardsSelected { get; }
    }
}
