/*
 * Wraps DirectInput joystick devices. The first read of Gamepads enumerates the attached game
 * controllers, sets each to the joystick data format, acquires it, and caches the list for all
 * later reads.
 */
using System.Collections.Generic;
using Microsoft.DirectX.DirectInput;

namespace Rensatix.Xna.Input
{
    /// <summary>
    /// A joystick read through DirectInput. Gamepads lists the game controllers attached when it
    /// is first read; each read of Buttons takes a fresh snapshot.
    /// </summary>
    public sealed class DirectInputGamepad
    {
        /// <summary>
        /// Null until Gamepads is first read; controllers attached after that do not appear.
        /// </summary>
        private static List<DirectInputGamepad> sGamepads;

        private Device mDevice;

        private DirectInputGamepad(Device device)
        {
            mDevice = device;
        }

        public static List<DirectInputGamepad> Gamepads
        {
            get
            {
                if (sGamepads == null)
                {
                    List<DirectInputGamepad> pads = new List<DirectInputGamepad>();
                    foreach (DeviceInstance instance in Manager.GetDevices(DeviceClass.GameControl, EnumDevicesFlags.AttachedOnly))
                    {
                        Device device = new Device(instance.InstanceGuid);
                        // DirectInput requires the data format to be set before Acquire.
                        device.SetDataFormat(DeviceDataFormat.Joystick);
                        device.Acquire();
                        pads.Add(new DirectInputGamepad(device));
                    }
                    sGamepads = pads;
                }
                return sGamepads;
            }
        }

        public DirectInputButtons Buttons
        {
            // A new DirectInputButtons is built from the acquired device on each read.
            get { return new DirectInputButtons(mDevice); }
        }
    }
}
