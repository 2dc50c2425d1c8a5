/*
 * Reports a back or close press for shelter screens, using one handbook button on joystick.
 */
using Rewired;

namespace Shelter.GUI
{
    public static class ShelterInputUtils
    {
        public static bool BackOrClose()
        {
            if (Game.Input.JoystickControl)
            {
                return Game.Input.ShelterHandbookBack.GetButtonDown();
            }

            return Game.Input.UICancel.GetButtonDown() || Game.Input.RightClick.GetButtonDown();
        }
    }
}
