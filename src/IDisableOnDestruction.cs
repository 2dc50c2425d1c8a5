/*
 * Lock-and-switch-off and unlock calls, with events for switching on and off.
 */
using System;

public interface IDisableOnDestruction
{
    void Unlock();

    void LockAndSwitchOff();

    event Action OnSwitchOn;

    event Action OnSwitchOff;
}
