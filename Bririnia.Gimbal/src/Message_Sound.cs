/*
 * Carries a request to play a named sound to the other side of the connection. SoundMessage writes
 * a SoundData as name, delay, a 3D flag and, only when that flag is set, a position, and it reads
 * them back in the same order. It uses message ID 34, goes reliable-unordered on channel 0, and
 * has no response.
 */
using System;
using Bririnia.Crude;
using Lidgren.Network;
using Lidgren.Network.Xna;
using Microsoft.Xna.Framework;

namespace Bririnia.Gimbal
{
    public class SoundMessage : CrudeDataMessage
    {
        public const byte StaticMessageID = 34;

        /// <summary>
        /// Set by the sending constructor; replaced with a new object in DeserializePayload.
        /// </summary>
        public SoundData mData;

        public SoundMessage(SoundData data)
        {
            mData = data;
        }

        public SoundMessage(byte seq)
            : base(seq)
        {
        }


        public override byte MessageID
        {
            get { return StaticMessageID; }
        }

        public override NetDeliveryMethod DeliveryMethod
        {
            // With reliable unordered delivery every request arrives, though not necessarily in
            // the order sent.
            get { return NetDeliveryMethod.ReliableUnordered; }
        }

        public override int Channel
        {
            get
            {
                return 0;
            }
        }

        protected override byte SequenceNumberCounter
        {
            get { return SequenceCounter; }
            set { SequenceCounter = value; }
        }

        private static byte SequenceCounter;

        public override CrudeDataMessage GetResponseInstance()
        {
            //no responses
            return null;
        }

        protected override void SerializePayload(NetOutgoingMessage msg)
        {
            msg.Write(mData.SoundName);
            // The delay is cast to UInt16, so values above 65535 ms wrap.
            msg.Write((UInt16)mData.DelayInMS);
            msg.Write(mData.Play3D);
            // Aligns to the next byte after the one-bit flag; SkipPadBits on the read side must
            // mirror it, or the position is read misaligned.
            msg.WritePadBits();
            if (mData.Play3D)
            {
                // The position is written only for 3D sounds, so the reader checks Play3D before
                // reading it.
                msg.WritePosition(mData.Position, 0);
            }
        }

        protected override object DeserializePayload(NetIncomingMessage msg)
        {
            mData = new SoundData();
            mData.SoundName = msg.ReadString();
            mData.DelayInMS = msg.ReadUInt16();
            mData.Play3D = msg.ReadBoolean();
            msg.SkipPadBits();
            if (mData.Play3D)
            {
                mData.Position = msg.ReadPosition(0);
            }
            return mData;
        }
    }

    public class SoundData
    {
        public string SoundName;
        public bool Play3D;
        public Vector2 Position;
        public int DelayInMS;

        public SoundData()
        {
        }

        /// <summary>
        /// 2D form: a delay but no position.
        /// </summary>
        public SoundData(string soundName, int delayInMS)
        {
            SoundName = soundName;
            DelayInMS = delayInMS;
            Play3D = false;
        }

        /// <summary>
        /// 3D form: no delay, played at the given position.
        /// </summary>
        public SoundData(string soundName, Vector2 position3D)
        {
            SoundName = soundName;
            DelayInMS = 0;
            Play3D = true;
            Position = position3D;
        }
    }
}
