/*
 * Implemented by components that expose the ISwitch they depend on.
 */
namespace CS.SwitchSpace {
    public interface ISwitchDependable {
        ISwitch SwitchComponent { get; }
    }
}
