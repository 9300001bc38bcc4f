/*
 * Routes incoming Data messages by their ID byte. A one-way message is decoded and passed to
 * HandleOneWayMessage; a two-way request is answered with a response built from
 * HandleTwoWayRequest and sent back on the sender's connection with the request's sequence number.
 * Any other ID, including an unmatched response, is ignored.
 */
using Lidgren.Network;

namespace Bririnia.Crude
{
    public delegate void HandleExampleOneWayMessageCallback(ExampleOneWayMessageData data);
    public delegate ExampleTwoWayResponseData HandleExampleTwoWayRequestCallback();

    public class ExampleNetHandler
    {
        public event HandleExampleOneWayMessageCallback HandleOneWayMessage;
        public event HandleExampleTwoWayRequestCallback HandleTwoWayRequest;

        public void HandleNetData(NetIncomingMessage msg, NetPeer peer)
        {
            // Peeking leaves the read position at the start, so Deserialize reads the ID and
            // sequence again.
            byte messageId = msg.PeekByte();
            byte sequenceNumber = msg.PeekBytes(2)[1];

            if (messageId == ExampleOneWayMessage.StaticMessageID)
            {
                ExampleOneWayMessage receivedMessage = new ExampleOneWayMessage(sequenceNumber);
                HandleOneWayMessage((ExampleOneWayMessageData)receivedMessage.Deserialize(msg));
            }
            else if (messageId == ExampleTwoWayRequest.StaticMessageID)
            {
                GenerateResponse(new ExampleTwoWayResponse(HandleTwoWayRequest(), sequenceNumber), msg, peer);
            }
        }

        void GenerateResponse(CrudeDataMessage response, NetIncomingMessage inMsg, NetPeer peer)
        {
            NetOutgoingMessage outMsg = peer.CreateMessage();
            response.Serialize(outMsg);
            // Always ReliableOrdered and flushed at once, regardless of the response's own
            // DeliveryMethod and Channel.
            peer.SendMessage(outMsg, inMsg.SenderConnection, NetDeliveryMethod.ReliableOrdered);
            peer.FlushSendQueue();
        }
    }
}
