/*
 * A network message that carries one Vector2, the mouse offset from the vehicle in world
 * coordinates, wrapped in MouseData. It is sent unreliable-sequenced on channel 5 with message ID
 * 35 and uses a static sequence counter shared by all instances. The payload is written and read
 * with the same position helper and the same argument 0, so both sides stay in step.
 */
using Lidgren.Network;
using Bririnia.Crude;
using Microsoft.Xna.Framework;

namespace Bririnia.Gimbal
{
    public class MouseMessage : CrudeDataMessage
    {
        public const byte StaticMessageID = 35;

        public MouseData mData;

        /// <summary>
        /// Because the counter is static, every MouseMessage draws from one sequence.
        /// </summary>
        private static byte SequenceCounter;

        public MouseMessage(MouseData data)
        {
            mData = data;
        }

        /// <summary>
        /// This is the receiving-side constructor: mData stays null until DeserializePayload fills
        /// it.
        /// </summary>
        public MouseMessage(byte seq) : base(seq)
        {
        }

        public override byte MessageID
        {
            get { return StaticMessageID; }
        }

        public override NetDeliveryMethod DeliveryMethod
        {
            get { return NetDeliveryMethod.UnreliableSequenced; }
        }

        public override int Channel
        {
            get { return 5; }
        }
       
        protected override byte SequenceNumberCounter
        {
            get
            {
                return MouseMessage.SequenceCounter;
            }
            set
            {
                MouseMessage.SequenceCounter = value;
            }
        }

        public override CrudeDataMessage GetResponseInstance()
        {
            // No reply message is produced for this type.
            return null;
        }

        protected override void SerializePayload(NetOutgoingMessage msg)
        {
            DataJew.WritePosition(msg, mData.MouseOffsetFromVehicleInWorldCoords, 0);
        }

        protected override object DeserializePayload(NetIncomingMessage msg)
        {
            mData = new MouseData(DataJew.ReadPosition(msg, 0));
            return mData;
        }
    }

    public class MouseData
    {
        public Vector2 MouseOffsetFromVehicleInWorldCoords;

        public MouseData()
        {

        }

        public MouseData(Vector2 mouseOffsetFromVehicleInWorldCoords)
        {
            MouseOffsetFromVehicleInWorldCoords = mouseOffsetFromVehicleInWorldCoords;
        }
    }
}
