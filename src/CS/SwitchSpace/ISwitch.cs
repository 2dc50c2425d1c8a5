/*
 * A switch with an integer ID and a float mode value; it can be turned on or off and moved through
 * its modes, and OnModeChange reports a float.
 */
namespace CS.SwitchSpace {
    public interface ISwitch
    {
        int ID { get; }
        float ModeValue { get; }

        /// <summary>
        /// By default the call moves to the next mode; customModeIndex defaults to -1.
        /// </summary>
        void ChangeMode(bool next = true, int customModeIndex = -1);
        event System.Action<float> OnModeChange;
        void TurnOff();
        void TurnOn();
    }
}
