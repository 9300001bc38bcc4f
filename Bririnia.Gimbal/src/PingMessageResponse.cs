/*
 * Carries a server summary back for a ping, with message ID 6. SerializePayload writes the
 * PingMessageResponseData fields in a fixed order, and DeserializePayload reads them back in that
 * same order, then adds the round-trip time measured on the receiving connection. Player counts
 * travel as one byte each, and Cap and Version as two bytes each.
 */
using System;
using Bririnia.Crude;
using Lidgren.Network;
using Microsoft.Xna.Framework;

namespace Bririnia.Gimbal
{
    public class PingMessageResponse : CrudeDataMessage
    {
        #region static stuff
        public const byte StaticMessageID = 6;
        static byte SequenceCounter = 0;
        #endregion

        PingMessageResponseData mData;

        public PingMessageResponse(PingMessageResponseData data, byte seq) : base(seq) { mData = data; }
        /// <summary>
        /// Called from the request's GetResponseInstance; mData stays null until DeserializePayload
        /// creates it.
        /// </summary>
        public PingMessageResponse(byte seq) : base(seq) { }

        public override byte MessageID
        {
            get { return StaticMessageID; }
        }

        public override NetDeliveryMethod DeliveryMethod
        {
            get { return NetDeliveryMethod.ReliableOrdered; }
        }

        public override int Channel
        {
            get { return 0; }
        }

        protected override byte SequenceNumberCounter
        {
            get { return SequenceCounter; }
            set { SequenceCounter = value; }
        }

        public override CrudeDataMessage GetResponseInstance()
        {
            // Returns null: no further message is built in reply to a response.
            return null;
        }

        protected override void SerializePayload(NetOutgoingMessage msg)
        {
            msg.Write(mData.Name);
            msg.Write(mData.MapName);
            // Casts truncate, so a count of 300 goes out as 44; Cap and Version above 65535 wrap
            // the same way as ushort.
            msg.Write((byte)mData.Players);
            msg.Write((byte)mData.MaxPlayers);
            msg.Write((byte)mData.Humans);
            msg.Write((ushort)mData.Cap);
            msg.Write((ushort)mData.Version);
        }

        protected override object DeserializePayload(NetIncomingMessage msg)
        {
            mData = new PingMessageResponseData();
            mData.Name = msg.ReadString();
            mData.MapName = msg.ReadString();
            mData.Players = msg.ReadByte();
            mData.MaxPlayers = msg.ReadByte();
            mData.Humans = msg.ReadByte();
            mData.Cap = msg.ReadUInt16();
            mData.Version = msg.ReadUInt16();
            // AverageRoundtripTime is in seconds, so 0.0425 s becomes 42 ms; the result is then
            // clamped to 0..9999.
            mData.PingInMS = (int)(msg.SenderConnection.AverageRoundtripTime * 1000);
            mData.PingInMS = Utility.Clamp(mData.PingInMS, 0, 9999);
            return mData;
        }
    }

    public class PingMessageResponseData
    {
        public string Name;
        public string MapName;
        public int Players;
        public int Humans;
        /// <summary>
        /// Not sent on the wire; only the receiver fills it from its own connection.
        /// </summary>
        public int PingInMS;
        public int MaxPlayers;
        public int Cap;
        public int Version;
        public PingMessageResponseData() { }
        public PingMessageResponseData(string name, string mapName, int players, int maxPlayers, int humans, int cap, int version)
        {
            Name = name;
            MapName = mapName;
            Players = players;
            MaxPlayers = maxPlayers;
            Humans = humans;
            Cap = cap;
            Version = version;
        }
    }
}
