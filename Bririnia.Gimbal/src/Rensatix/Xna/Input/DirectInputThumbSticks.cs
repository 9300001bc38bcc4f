/*
 * Takes a snapshot of up to three analog sticks from a DirectInput joystick, as normalized
 * vectors, when constructed. Each stick is read only if the device reports enough axes: at least
 * one for Left, more than two for Right and more than four for Third. The Has flags tell which
 * sticks were filled, and the others stay at zero.
 */
using System;

using Microsoft.DirectX.DirectInput;
using Microsoft.Xna.Framework;

namespace Rensatix.Xna.Input
{
    public struct DirectInputThumbSticks
    {
        /// <summary>
        /// Midpoint used to normalize raw axis values: (value - center) / center maps 0 to -1 and
        /// 65535 to +1.
        /// </summary>
        private const float center = 0x7fff + 0.5f;

        public Vector2 Left;
        public Vector2 Right;
        public Vector2 Third;
        public Boolean HasLeft, HasRight, HasThird;
        public DirectInputThumbSticks(Device device)
        {
            this.HasLeft = false;
            this.Left = Vector2.Zero;
            this.HasRight = false;
            this.Right = Vector2.Zero;
            this.HasThird = false;
            this.Third = Vector2.Zero;

            DeviceCaps deviceCaps = device.Caps;
            if (deviceCaps.Attatched)
            {
                try
                {
                    JoystickState state = device.CurrentJoystickState;
                    deviceCaps = device.Caps;
                    if (deviceCaps.NumberAxes > 0)
                    {
                        this.HasLeft = true;
                        this.Left = new Vector2((state.X - center) / center, (state.Y - center) / center);

                        deviceCaps = device.Caps;
                        if (deviceCaps.NumberAxes > 2)
                        {
                            this.HasRight = true;
                            // The right stick takes X from Rz and Y from Z.
                            this.Right = new Vector2((state.Rz - center) / center, (state.Z - center) / center);

                            if (device.Caps.NumberAxes > 4)
                            {
                                this.HasThird = true;
                                this.Third = new Vector2((state.Rx - center) / center, (state.Ry - center) / center);
                            }
                        }
                    }
                }
                catch (Exception)
                {

                    // If reading fails, the device is acquired again for later reads, and a
                    // failure there is ignored; the fields keep whatever was set before the
                    // exception.
                    try
                    {
                        device.Acquire();
                    }
                    catch
                    {
                    }
                }
            }
        }
    }
}
