/*
 * Decodes each incoming Lidgren data message by its leading type byte and hands the payload and
 * the sender's connection to the matching public event. For request types it also sends the
 * event's return value back to the sender. HandleNetData is the only entry point: it peeks the
 * type and identifier bytes, walks an if/else chain to find the message class, deserializes
 * through that class, and raises the event. Request branches reply through GenerateResponse, which
 * serializes a response object into a new outgoing message and sends it to the sender alone.
 * Handlers must be attached before traffic arrives, because most events are raised without a null
 * check.
 */
using System;
using System.Collections.Generic;
using Lidgren.Network;
using Microsoft.Xna.Framework;
using Bririnia.Crude;
using Bririnia.Gimbal;

namespace Bririnia.Gimbal
{
    /// <summary>
    /// Keeps no state of its own beyond the event subscriptions. The NetPeer is passed in with
    /// every message, so one instance can serve whichever peer feeds it.
    /// </summary>
    public class GimbalNetHandler
    {
        /// <summary>
        /// Request-style events such as this one return the data that becomes the reply. If several
        /// handlers subscribe, C# delegate invocation returns only the last handler's value, so one
        /// subscriber per request event is the workable setup.
        /// </summary>
        public event HandlePingMessageRequestCallback HandlePingRequest;

        public event HandleServerOptionsRequstCallback HandleServerOptionsRequest;

        /// <summary>
        /// The returned response's Success flag decides whether the sender stays connected, and its
        /// Message becomes the disconnect reason.
        /// </summary>
        public event HandleAuthMessageRequestCallback HandleAuthRequest;

        public event HandleChatNetMessageCallback HandleChatNetMessage;

        public event HandlePlayerDropMessageCallback HandlePlayerDropMessage;

        public event HandleTeamNumsMessageRequestCallback HandleTeamNumsRequest;

        public event HandleInputMessageCallback HandleInputMessage;

        public event HandleScoreboardMessageCallback HandleScoreboardMessage;

        public event HandleVehicleDeltaMessageCallback HandleVehicleDeltaMessage;

        public event HandleGameStateMessageCallback HandleGameStateMessage;

        public event HandleChangeTeamMessageCallback HandleChangeTeamMessage;

        public event HandleSuicideMessageCallback HandleSuicideMessage;

        public event HandleMoneyMessageCallback HandleMoneyMessage;

        public event HandlePersonalUpdateMessageCallback HandlePersonalUpdateMessage;

        public event HandleVehicleFullStateRequestCallback HandleVehicleFullStateRequest;

        public event HandleDestructionMessageCallback HandleDestructionMessage;

        public event HandleResupplyMessageCallback HandleResupplyMessage;

        public event HandleRespawnMessageCallback HandleRespawnMessage;

        public event HandleAntiAirMessageCallback HandleAntiAirMessage;

        public event HandleAmmoChangeMessageCallback HandleAmmoChangeMessage;

        public event HandleSoundMessageCallback HandleSoundMessage;

        public event HandleMouseMessageCallback HandleMouseMessage;

        public event HandleNotificationMessageCallback HandleNotificationMessage;

        public event HandleWarningMessageCallback HandleWarningMessage;

        public event HandleRoundEndMessageCallback HandleRoundEndMessage;

        public event HandleGameEndMessageCallback HandleGameEndMessage;

        public event HandleWinVehicleMessageCallback HandleWinVehicleMessage;

        /// <summary>
        /// Receives the request identifier as well as the connection. Returning null suppresses the
        /// reply entirely.
        /// </summary>
        public event HandleVehicleDissemMessageRequestCallback HandleVehicleDissemRequest;

        /// <summary>
        /// The only event checked for null before it is raised. Leaving it unsubscribed simply
        /// discards incoming dissem responses instead of reaching the catch block.
        /// </summary>
        public event HandleVehicleDissemMessageResponseCallback HandleVehicleDissemResponse;

        public event HandleVehicleDissemAckCallback HandleVehicleDissmAck;

        public event HandleChangeVehicleMessageCallback HandleChangeVehicleMessage;

        public event HandleServerPlayerSyncRequestCallback HandleServerPlayerSyncRequest;

        public event HandlePlayerJoinRequestCallback HandlePlayerJoinRequest;

        public event HandleClientPlayerSyncMessageCallback HandleClientPlayerSyncMessage;

        public event HandleTargetMessageCallback HandleTargetMessage;

        public event HandleMissileLaunchMessageCallback HandleMissileLaunchMessage;

        public event HandlePlayerListRequstCallback HandlePlayerListRequest;

        public event HandleRoundRestartMessageCallback HandleRoundRestartMessage;

        public event HandleGameRestartMessageCallback HandleGameRestartMessage;

        public event HandleShowScoreboardMessageCallback HandleShowScoreboardMessage;
        /// <summary>
        /// Serializes response into a fresh message created by peer and sends it only to the
        /// connection that sent inMsg. ReliableOrdered makes it arrive once and in order with other
        /// reliable-ordered traffic on that channel.
        /// </summary>
        private void GenerateResponse(CrudeDataMessage response, NetIncomingMessage inMsg, NetPeer peer)
        {
            NetOutgoingMessage responseMsg = peer.CreateMessage();

            response.Serialize(responseMsg);

            peer.SendMessage(responseMsg, inMsg.SenderConnection, NetDeliveryMethod.ReliableOrdered);

            // Flushing pushes the reply out now instead of waiting for the peer's next send cycle.
            // The auth branch depends on this ordering, because it disconnects right after
            // replying.
            peer.FlushSendQueue();
        }
        /// <summary>
        /// The peeks below do not advance the read position, so each Deserialize call starts at the
        /// same position the type byte was read from.
        /// </summary>
        public void HandleNetData(NetIncomingMessage msg, NetPeer peer)
        {
            try
            {
                // The first byte selects the branch below. A type that matches none of the
                // StaticMessageID values falls through every branch, and the message is dropped
                // without a log entry.
                byte messageType = msg.PeekByte();
                // The second byte is an identifier passed into each message object and copied into
                // any reply, so a response carries the same identifier as its request. A message
                // shorter than two bytes makes this peek throw, and the catch block handles it.
                byte identifier = msg.PeekBytes(2)[1];
                NetConnection connection = msg.SenderConnection;

                // Branches are tested in order and the first equal StaticMessageID wins. If two
                // message classes shared an ID, only the earlier branch would ever run.
                if (messageType == PingMessageRequest.StaticMessageID)
                {
                    // No ping payload is read here; the handler's result alone forms the response.
                    GenerateResponse(new PingMessageResponse(HandlePingRequest(connection), identifier), msg, peer);
                }
                else if (messageType == ServerOptionsRequest.StaticMessageID)
                {
                    GenerateResponse(new ServerOptionsResponse(HandleServerOptionsRequest(connection), identifier), msg, peer);
                }
                else if (messageType == AuthMessageRequest.StaticMessageID)
                {
                    // Deserialize returns an object, so each branch casts it to the payload type
                    // that message class produces. A mismatched cast throws InvalidCastException,
                    // which the catch block logs.
                    AuthMessageRequestData data = (AuthMessageRequestData)new AuthMessageRequest(identifier).Deserialize(msg);

                    AuthMessageResponseData response = HandleAuthRequest(data, connection);

                    // The reply is sent and flushed before the disconnect below, so the response
                    // is already queued out when the connection closes.
                    GenerateResponse(new AuthMessageResponse(response, identifier), msg, peer);

                    if (!response.Success)
                    {
                        // A failed authentication closes the sender's connection, using the
                        // handler's message as the reason.
                        msg.SenderConnection.Disconnect(response.Message);
                    }
                }
                else if (messageType == ChatNetMessage.StaticMessageID)
                {
                    // Like most branches, this one raises the event with no null check. A missing
                    // subscriber throws NullReferenceException, which is caught and logged instead
                    // of propagating to the caller.
                    HandleChatNetMessage((ChatNetMessageData)new ChatNetMessage(identifier).Deserialize(msg), connection);
                }
                else if (messageType == PlayerDropMessage.StaticMessageID)
                {
                    PlayerDropMessage msg2 = new PlayerDropMessage(identifier);
                    HandlePlayerDropMessage((PlayerDropData)msg2.Deserialize(msg), connection);
                }
                else if (messageType == TeamNumsMessageRequest.StaticMessageID)
                {
                    GenerateResponse(new TeamNumsMessageResponse(HandleTeamNumsRequest(connection), identifier), msg, peer);
                }
                else if (messageType == InputMessage.StaticMessageID)
                {
                    InputMessage im = new InputMessage(identifier);
                    HandleInputMessage((InputTrio)im.Deserialize(msg), connection);
                }
                else if (messageType == ScoreboardMessage.StaticMessageID)
                {
                    ScoreboardMessage sm = new ScoreboardMessage(identifier);
                    HandleScoreboardMessage((List<ScoreboardEntryData>)sm.Deserialize(msg), connection);
                }
                else if (messageType == VehicleDeltaMessage.StaticMessageID)
                {
                    VehicleDeltaMessage vdm = new VehicleDeltaMessage(identifier);
                    HandleVehicleDeltaMessage((GameDeltaData)vdm.Deserialize(msg), connection);
                }
                else if (messageType == VehicleFullStateRequest.StaticMessageID)
                {
                    // No payload is read for a full-state request; only the connection tells the
                    // handler whom the response is for.
                    GenerateResponse(new VehicleFullStateResponse(HandleVehicleFullStateRequest(connection), identifier), msg, peer);
                }
                else if (messageType == GameStateMessage.StaticMessageID)
                {
                    GameStateMessage gsm = new GameStateMessage(identifier);
                    HandleGameStateMessage((GameStateData)gsm.Deserialize(msg), connection);
                }
                else if (messageType == ChangeTeamMessage.StaticMessageID)
                {
                    ChangeTeamMessage ctm = new ChangeTeamMessage(identifier);
                    HandleChangeTeamMessage((ChangeTeamData)ctm.Deserialize(msg), connection);
                }
                else if (messageType == SuicideMessage.StaticMessageID)
                {
                    // Suicide messages are acted on by type alone. No payload is deserialized and
                    // the identifier byte goes unused.
                    HandleSuicideMessage(connection);
                }
                else if (messageType == MoneyMessage.StaticMessageID)
                {
                    MoneyMessage mm = new MoneyMessage(identifier);

                    HandleMoneyMessage((MoneyData)mm.Deserialize(msg), connection);
                }
                else if (messageType == PersonalUpdateMessage.StaticMessageID)
                {
                    PersonalUpdateMessage pum = new PersonalUpdateMessage(identifier);

                    HandlePersonalUpdateMessage((PersonalUpdateData)pum.Deserialize(msg), connection);
                }
                else if (messageType == DestructionMessage.StaticMessageID)
                {
                    DestructionMessage dm = new DestructionMessage(identifier);

                    HandleDestructionMessage((DestructionData)dm.Deserialize(msg), connection);
                }
                else if (messageType == ResupplyMessage.StaticMessageID)
                {
                    ResupplyMessage rm = new ResupplyMessage(identifier);

                    HandleResupplyMessage((ResupplyData)rm.Deserialize(msg), connection);
                }
                else if (messageType == RespawnMessage.StaticMessageID)
                {
                    RespawnMessage rm = new RespawnMessage(identifier);
                    HandleRespawnMessage((RespawnData)rm.Deserialize(msg), connection);
                }
                else if (messageType == AntiAirMessage.StaticMessageID)
                {
                    AntiAirMessage aam = new AntiAirMessage(identifier);

                    HandleAntiAirMessage((AntiAirData)aam.Deserialize(msg), connection);
                }
                else if (messageType == AmmoChangeMessage.StaticMessageID)
                {
                    AmmoChangeMessage acm = new AmmoChangeMessage(identifier);

                    HandleAmmoChangeMessage((List<AmmoChangeData>)acm.Deserialize(msg), connection);
                }
                else if (messageType == SoundMessage.StaticMessageID)
                {
                    SoundMessage sm = new SoundMessage(identifier);

                    HandleSoundMessage((SoundData)sm.Deserialize(msg), connection);
                }
                else if (messageType == MouseMessage.StaticMessageID)
                {
                    MouseMessage mm = new MouseMessage(identifier);

                    HandleMouseMessage((MouseData)mm.Deserialize(msg), connection);
                }
                else if (messageType == NotificationMessage.StaticMessageID)
                {
                    NotificationMessage nm = new NotificationMessage(identifier);

                    HandleNotificationMessage((NotificationData)nm.Deserialize(msg), connection);
                }
                else if (messageType == WarningNetMessage.StaticMessageID)
                {
                    WarningNetMessage nm = new WarningNetMessage(identifier);

                    HandleWarningMessage((WarningNetData)nm.Deserialize(msg), connection);

                }
                else if (messageType == RoundEndMessage.StaticMessageID)
                {
                    RoundEndMessage rem = new RoundEndMessage(identifier);

                    HandleRoundEndMessage((RoundEndData)rem.Deserialize(msg), connection);
                }
                else if (messageType == GameEndMessage.StaticMessageID)
                {
                    GameEndMessage gem = new GameEndMessage(identifier);

                    HandleGameEndMessage((GameEndData)gem.Deserialize(msg), connection);
                }
                else if (messageType == WinVehicleMessage.StaticMessageID)
                {
                    WinVehicleMessage wvm = new WinVehicleMessage(identifier);

                    HandleWinVehicleMessage((WinVehicleData)wvm.Deserialize(msg), connection);
                }
                else if (messageType == VehicleDissemMessageRequest.StaticMessageID)
                {
                    // Unlike most branches, this one also passes the identifier to the handler
                    // along with the decoded request.
                    VehicleDissemData vdsm = (VehicleDissemData)new VehicleDissemMessageRequest(identifier).Deserialize(msg);

                    VehicleDissemReplyData reply = HandleVehicleDissemRequest(vdsm, connection, identifier);

                    // A null reply means no response is sent, so the sender gets nothing back for
                    // this request.
                    if (reply != null)
                    {
                        GenerateResponse(new VehicleDissemMessageResponse(reply, identifier), msg, peer);
                    }
                }
                else if (messageType == VehicleDissemMessageResponse.StaticMessageID)
                {
                    VehicleDissemReplyData reply = (VehicleDissemReplyData)new VehicleDissemMessageResponse(identifier).Deserialize(msg);

                    // A missing subscriber is tolerated here, but the payload has already been
                    // deserialized, so a malformed body still reaches the catch block.
                    if (HandleVehicleDissemResponse != null)
                    {
                        HandleVehicleDissemResponse(reply, connection, identifier);
                    }
                }
                else if (messageType == VehicleDissemAck.StaticMessageID)
                {
                    VehicleDissemAckData vdad = (VehicleDissemAckData)new VehicleDissemAck(identifier).Deserialize(msg);

                    HandleVehicleDissmAck(vdad, connection);
                }
                else if (messageType == ChangeVehicleMessage.StaticMessageID)
                {
                    ChangeVehicleMessage cvm = new ChangeVehicleMessage(identifier);
                    HandleChangeVehicleMessage((ChangeVehicleData)cvm.Deserialize(msg), connection);
                }
                else if (messageType == ServerPlayerSyncRequest.StaticMessageID)
                {
                    // The decoded player data goes to the handler together with the identifier. A
                    // null result suppresses the ServerPlayerSyncResponse.
                    PlayerNetData responce = (PlayerNetData)new ServerPlayerSyncRequest(identifier).Deserialize(msg);
                    ServerPlayerSyncResponseData reply = HandleServerPlayerSyncRequest(responce, connection, identifier);

                    if (reply != null)
                    {
                        GenerateResponse(new ServerPlayerSyncResponse(reply, identifier), msg, peer);
                    }
                }
                else if (messageType == PlayerJoinRequest.StaticMessageID)
                {
                    // No join payload is read. A non-null player list from the handler is returned
                    // to the joiner as a PlayerJoinResponse, and null sends nothing.
                    List<PlayerNetData> reply = HandlePlayerJoinRequest(connection, identifier);

                    if (reply != null)
                    {
                        GenerateResponse(new PlayerJoinResponse(reply, identifier), msg, peer);
                    }
                }
                else if (messageType == ClientPlayerSyncMessage.StaticMessageID)
                {
                    ClientPlayerSyncMessage mm = new ClientPlayerSyncMessage(identifier);
                    HandleClientPlayerSyncMessage((PlayerNetData)mm.Deserialize(msg), connection);
                }
                else if (messageType == TargetMessage.StaticMessageID)
                {
                    TargetMessage mm = new TargetMessage(identifier);
                    HandleTargetMessage((TargetData)mm.Deserialize(msg), connection);
                }
                else if (messageType == MissileLaunchMessage.StaticMessageID)
                {
                    MissileLaunchMessage mlm = new MissileLaunchMessage(identifier);
                    HandleMissileLaunchMessage((MissileLaunchData)mlm.Deserialize(msg), connection);
                }
                else if (messageType == PlayerListRequest.StaticMessageID)
                {
                    // The handler's result is wrapped directly in the response with no null check,
                    // so the response object receives whatever the handler returns.
                    GenerateResponse(new PlayerListResponse(HandlePlayerListRequest(connection), identifier), msg, peer);
                }
                else if (messageType == RoundRestartMessage.StaticMessageID)
                {
                    RoundRestartMessage rrm = new RoundRestartMessage(identifier);
                    HandleRoundRestartMessage((RoundRestartData)rrm.Deserialize(msg), connection);
                }
                else if (messageType == GameRestartMessage.StaticMessageID)
                {
                    GameRestartMessage grm = new GameRestartMessage(identifier);
                    HandleGameRestartMessage((GameRestartData)grm.Deserialize(msg), connection);
                }
                else if (messageType == ShowScoreboardMessage.StaticMessageID)
                {
                    // As with the suicide branch, only the sender's connection is passed on and
                    // the identifier is unused.
                    HandleShowScoreboardMessage(connection);
                }
            }catch(Exception e){
                // Any exception from peeking, casting, deserializing, a handler or sending is
                // reported with its type and message and then swallowed. The offending message
                // gets no reply, and HandleNetData returns normally.
                GimbalGameManager.Console.Push("Error on net read! " + e.GetType().ToString() + " " + e.Message);
            }
        }
    }
}
