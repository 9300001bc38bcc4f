/*
 * Event data pairing a server entry with an IP and port, all fixed when the object is constructed.
 */
using System;

namespace Bririnia.Gimbal
{
    public sealed class JoinGameEventArgs : EventArgs
    {
        public readonly ServerEntry ServerEntry;
        public readonly string IP;
        public readonly int Port;

		/// <summary>
		/// Stores each argument as given, without checks.
		/// </summary>
		public JoinGameEventArgs( ServerEntry e, string ip, int port )
        {
            ServerEntry = e;
            IP = ip;
            Port = port;
        }
    }
}
