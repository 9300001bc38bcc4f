/*
 * Defines the network message that carries the match scoreboard. GameStateMessage wraps a
 * GameStateData and writes the state, four team counters and two timers in a fixed order, which
 * DeserializePayload reads back in the same order into a new GameStateData. It uses message ID 21,
 * goes unreliable-sequenced on channel 3, and has no response message.
 */
using System;
using Bririnia.Crude;
using Lidgren.Network;
using Lidgren.Network.Xna;

namespace Bririnia.Gimbal
{
    public class GameStateMessage : CrudeDataMessage
    {
        /// <summary>
        /// The id MessageID returns.
        /// </summary>
        public const byte StaticMessageID = 21;

        /// <summary>
        /// Set by the sending constructor; on receive, DeserializePayload replaces it with a new
        /// object.
        /// </summary>
        public GameStateData mData;

        public GameStateMessage(GameStateData data)
        {
            mData = data;
        }

        /// <summary>
        /// Receive-side constructor; mData stays null until DeserializePayload fills it.
        /// </summary>
        public GameStateMessage(byte seq)
            : base(seq)
        {
        }


        public override byte MessageID
        {
            get { return StaticMessageID; }
        }

        public override NetDeliveryMethod DeliveryMethod
        {
            // Under Lidgren's unreliable sequenced delivery, lost packets are not resent and
            // packets older than one already received are dropped.
            get { return NetDeliveryMethod.UnreliableSequenced; }
        }

        public override int Channel
        {
            get
            {
                return 3;
            }
        }

        protected override byte SequenceNumberCounter
        {
            get { return SequenceCounter; }
            set { SequenceCounter = value; }
        }

        /// <summary>
        /// Static, so every GameStateMessage shares one counter, separate from the counters other
        /// message types declare.
        /// </summary>
        private static byte SequenceCounter;

        public override CrudeDataMessage GetResponseInstance()
        {
            //no responses
            return null;
        }

        protected override void SerializePayload(NetOutgoingMessage msg)
        {
            msg.Write((byte)mData.GameState);
            // The counters are cast to UInt16, so values outside 0 to 65535 wrap; for example,
            // 70000 arrives as 4464 and -1 arrives as 65535.
            msg.Write((UInt16)mData.TeamAPoints);
            msg.Write((UInt16)mData.TeamBPoints);
            msg.Write((UInt16)mData.TeamAFrags);
            msg.Write((UInt16)mData.TeamBFrags);
            // Half precision keeps only 11 significant bits: 1000.3 seconds arrives as 1000.5.
            msg.WriteHalfPrecision(mData.RoundTimeLeftInSeconds);
            msg.WriteHalfPrecision(mData.GameTimeLeftInSeconds);
        }

        protected override object DeserializePayload(NetIncomingMessage msg)
        {
            mData = new GameStateData();
            // Each read must match the write order above, field for field; changing only one side
            // misreads every field after it.
            mData.GameState = (GameState)msg.ReadByte();
            mData.TeamAPoints = msg.ReadUInt16();
            mData.TeamBPoints = msg.ReadUInt16();
            mData.TeamAFrags = msg.ReadUInt16();
            mData.TeamBFrags = msg.ReadUInt16();
            mData.RoundTimeLeftInSeconds = msg.ReadHalfPrecisionSingle();
            mData.GameTimeLeftInSeconds = msg.ReadHalfPrecisionSingle();
            return mData;
        }
    }

    /// <summary>
    /// Holds one scoreboard snapshot; deserialization uses the empty constructor and then sets each
    /// field directly.
    /// </summary>
    public class GameStateData
    {
        public GameState GameState;
        public int TeamAPoints;
        public int TeamBPoints;
        public int TeamAFrags;
        public int TeamBFrags;
        public float RoundTimeLeftInSeconds;
        public float GameTimeLeftInSeconds;

        public GameStateData()
        {
        }

        public GameStateData(GameState gameState, int teamAPoints, int teamBPoints, int teamAFrags, int teamBFrags, float roundTimeLeft, float gameTimeLeft)
        {
            GameState = gameState;
            TeamAPoints = teamAPoints;
            TeamBPoints = teamBPoints;
            TeamAFrags = teamAFrags;
            TeamBFrags = teamBFrags;
            RoundTimeLeftInSeconds = roundTimeLeft;
            GameTimeLeftInSeconds = gameTimeLeft;
        }
    }
}
