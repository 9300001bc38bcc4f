/*
 * Carries the resolved address and parsed port from IPPicker to OnFinished handlers.
 */
using System;

namespace Bririnia.Gimbal
{
	public sealed class IPPickerEventArgs : EventArgs
	{
		public readonly string IPAddress;
		public readonly int Port;

		public IPPickerEventArgs(string ipAddress, int port)
		{
			this.IPAddress = ipAddress;
			this.Port = port;
		}
	}
}
