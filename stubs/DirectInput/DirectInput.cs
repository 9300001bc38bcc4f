// Stand-in for Microsoft.DirectX.DirectInput (Managed DirectX): the game controller calls the game
// makes, with no joystick ever attached (no device is listed and a device reports Attatched false).
using System;
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.DirectX.DirectInput
{
    public enum DeviceClass
    {
        GameControl
    }

    public enum EnumDevicesFlags
    {
        AttachedOnly
    }

    public enum DeviceDataFormat
    {
        Joystick
    }

    public sealed class DeviceInstance
    {
        public Guid InstanceGuid { get; internal set; }
    }

    public sealed class DeviceList : IEnumerable<DeviceInstance>
    {
        private readonly List<DeviceInstance> mItems = new List<DeviceInstance>();

        public IEnumerator<DeviceInstance> GetEnumerator()
        {
            return mItems.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public static class Manager
    {
        /// <summary>No game controller is attached here, so the list is always empty.</summary>
        public static DeviceList GetDevices(DeviceClass deviceClass, EnumDevicesFlags flags)
        {
            return new DeviceList();
        }
    }

    public struct DeviceCaps
    {
        public bool Attatched;
        public int NumberButtons;
        public int NumberAxes;
    }

    public struct JoystickState
    {
        public int X;
        public int Y;
        public int Z;
        public int Rx;
        public int Ry;
        public int Rz;

        public byte[] GetButtons()
        {
            return new byte[0];
        }
    }

    public sealed class Device
    {
        public Device(Guid instanceGuid)
        {
        }

        /// <summary>Nothing is plugged in: not attached, no buttons, no axes.</summary>
        public DeviceCaps Caps
        {
            get { return new DeviceCaps(); }
        }

        public JoystickState CurrentJoystickState
        {
            get { return new JoystickState(); }
        }

        public void SetDataFormat(DeviceDataFormat format)
        {
        }

        public void Acquire()
        {
        }
    }
}
