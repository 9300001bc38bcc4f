using System.Collections.Generic;
using Microsoft.DirectX.DirectInput;
using Microsoft.Xna.Framework.Input;
using System;

namespace Rensatix.Xna.Input
{
    /// <summary>
    /// Snapshot of a joystick's buttons taken once at construction; the list is empty when the
    /// device is not attached or reading fails.
    /// </summary>
    public struct DirectInputButtons
    {
        // Member Variables
        public List<ButtonState> List;

        public DirectInputButtons(Device device)
        {
            List = new List<ButtonState>();

            // if disconnected, don't bother
            //  for Xbox360 X connected makes no difference, however must use Attatched
            //  for everything else Connected indicates actually present
            DeviceCaps caps = device.Caps;
            if (!caps.Attatched) { return; }

            // Try and Get the buttons
            try
            {
                // Retrieve Joystick state + buttons
                byte[] buttons = device.CurrentJoystickState.GetButtons();
                int nButtons = device.Caps.NumberButtons;

                // add to List
                for (int i = 0; i < nButtons; i++)
                {
                    // Any nonzero byte counts as pressed; the list index matches the DirectInput
                    // button number.
                    List.Add((buttons[i] == 0x00) ? ButtonState.Released : ButtonState.Pressed);
                }
            }
            catch (Exception)
            {
                // Reset so a partial read never leaves a shorter, misleading button list.
                List = new List<ButtonState>();

                // caught an exception - possibly been disconnected so try aquiring
                try
                {
                    // Reacquire failures are swallowed; the next construction simply tries again.
                    device.Acquire();
                }
                catch
                {
                }
            }
        }
    }
}
