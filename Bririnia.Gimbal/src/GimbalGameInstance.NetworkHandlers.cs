/*
 * Moves vehicle designs between host and clients and applies incoming game messages to the players
 * and the world. A design change starts in RequestPrototypeChange and becomes a transfer that the
 * host resends to each ready player until that player acks through HandleVehicleDissemAckServer.
 * The requester then gets a reply and sends ChangeVehicleMessage, which HandleChangeVehicleMessage
 * accepts only once every streaming player knows the design. ComputeAndSendVehicleStateUpdate and
 * HandleVehicleDeltaMessage share mPhysicsSyncSequenceNumber, stepped with Utility.Wrap between 0
 * and 16. Every timeout reads Utility.TempGameTime.
 */
using System;
using Microsoft.Xna.Framework;
using Lidgren.Network;
using System.Collections.Generic;

using Bririnia.Crude;

namespace Bririnia.Gimbal
{
	public sealed partial class GimbalGameInstance : IScreen
	{
		/// <summary>
		/// Host-side pass, called repeatedly. Each master entry in OutstandingVehicleTransfers
		/// counts as delivered once no ready player's own OutstandingVehicleTransfers list still
		/// contains it. Each pass resends, completes or times out entries, then removes the
		/// finished ones.
		/// </summary>
		void ServiceAllOutstandingVehicleTransfers()
		{
            // Any exception logs and abandons the rest of this pass. The final RemoveAll is
            // skipped, so entries still in the list are looked at again on the next call.
            try
            {

                if (OutstandingVehicleTransfers.Count > 0)
                {
                    //Clear it out of any previous 
                    foreach (VehicleTransfer transfer in OutstandingVehicleTransfers)
                    {
                        // A source that lost its connection has its entries purged from every
                        // player's pending list, so no more resends go out on its behalf. The
                        // local player is excluded, so the host's own transfers survive this
                        // purge.
                        if (transfer.SourcePlayer.ConnectionIsReady == false &&
                            transfer.SourcePlayer != World.ClientPlayer)
                        {
                            foreach (Player processPlayer in Players)
                            {
                                processPlayer.OutstandingVehicleTransfers.RemoveAll((item) => item.SourcePlayer == transfer.SourcePlayer);
                            }
                        }
                    }

                    //clear null players off the list
                    OutstandingVehicleTransfers.RemoveAll((item) => item.SourcePlayer.ConnectionIsReady == false && item.SourcePlayer != World.ClientPlayer);

                    //handle destinations
                    foreach (VehicleTransfer checkTransfer in OutstandingVehicleTransfers)
                    {
                        // Starts true. Any ready player still holding this transfer clears it.
                        // Players that are not ready are skipped, so a destination that
                        // disconnected cannot block completion.
                        bool allDestinationsSynced = true;
                        foreach (Player player in Players)
                        {
                            if (player.ConnectionIsReady)
                            {
                                if (player.OutstandingVehicleTransfers.Contains(checkTransfer))
                                {
                                    //still have to send to this player
                                    allDestinationsSynced = false;

                                    //so let's do an attempt
                                    VehicleTransfer destinationTransfer = player.GetOutstandingTransfer(checkTransfer.SourcePlayer, checkTransfer.VehicleGuid);

                                    // Resends to one destination every 30 seconds. Example: a last
                                    // attempt at 100 s means the next send happens on the first
                                    // pass after 130 s, and that send resets the destination's
                                    // timestamp.
                                    if (Utility.TempGameTime.TotalGameTime.TotalSeconds >
                                        destinationTransfer.LastAttemptedTime.TotalSeconds + 30)
                                    {
                                        GimbalGameManager.Console.Push("Retrying player data to " + player.ToString());
                                        NetServer.SendMessage(destinationTransfer.RequestCopy, player.Soul.Connection);
                                        destinationTransfer.LastAttemptedTime = Utility.TempGameTime.TotalGameTime;
                                    }
                                }
                            }
                        }

                        // The else branch fails the whole transfer 20 seconds after
                        // checkTransfer.LastAttemptedTime. That deadline is separate from the
                        // 30-second per-destination resend timestamps.
                        if (allDestinationsSynced)
                        {
                            //if all syncs comployed
                            GimbalGameManager.Console.Push("Sync successful for " + checkTransfer.SourcePlayer.ToString());
                            // Successful here means finished. The failure branch sets it too, so
                            // the final RemoveAll drops both outcomes.
                            checkTransfer.Successful = true;

                            //build a vehicle list
                            List<Vehicle> vehicleList = new List<Vehicle>();
                            //add the prototype if this is the first vehicle
                            //put in respawn prototypes if we don't know about them.
                            if (checkTransfer.SourcePlayer.ConnectionIsReadyForStream == false)
                            {
                                foreach (Player player in Players)
                                {
                                    if (player != checkTransfer.SourcePlayer)
                                    {
                                        if (player.RespawnPrototype != null)
                                        {

                                            bool foundDup = false;
                                            foreach (Vehicle chkVeh in vehicleList)
                                            {
                                                if (player.RespawnPrototype.VehicleGuid == chkVeh.VehicleGuid)
                                                {
                                                    foundDup = true;
                                                    break;
                                                }
                                            }

                                            if (player.RespawnPrototype != null &&
                                                !checkTransfer.SourcePlayer.Soul.KnownVehicles.Contains(player.RespawnPrototype.VehicleGuid) &&
                                                !foundDup)
                                            {
                                                vehicleList.Add(player.RespawnPrototype);
                                            }
                                        }
                                    }
                                }
                            }

                            //Now it's ready for full fleet sync
                            if (checkTransfer.SourcePlayer.Soul.SyncState == SoulSynchState.B_PlayerSyncedWithServer)
                            {
                                // Only a source in state B advances to C. Any other state is left
                                // alone, so later transfers never move a player's sync state
                                // backwards.
                                checkTransfer.SourcePlayer.Soul.SyncState = SoulSynchState.C_VehicleSynced;
                            }


                            //send it
                            if (checkTransfer.SourcePlayer.ConnectionIsReady)
                            {
                                GimbalGameManager.Console.Push("Sending vehicle list [" + vehicleList.Count + " of " + Players.Count + " vehicles] to " + checkTransfer.SourcePlayer.ToString());
                                // The reply echoes checkTransfer.Seq so the requester can match
                                // it. After this, when the source is the host's own player, the
                                // change is applied directly through HandleChangeVehicleMessage
                                // with a null sender, which that method treats as local.
                                NetServer.SendMessage(new VehicleDissemMessageResponse(new VehicleDissemReplyData(true, vehicleList), checkTransfer.Seq), checkTransfer.SourcePlayer.Soul.Connection);
                            }

                            //if this is from the server
                            if (checkTransfer.SourcePlayer == World.ClientPlayer)
                            {
                                //need to change our prototype
                                HandleChangeVehicleMessage(new ChangeVehicleData(checkTransfer.SourcePlayer.PlayerID, checkTransfer.VehicleGuid), null);
                            }
                        }
                        else if (Utility.TempGameTime.TotalGameTime.TotalSeconds >
                            checkTransfer.LastAttemptedTime.TotalSeconds + 20)
                        {
                            // After the timeout, a negative reply with a null vehicle list goes
                            // out, but only if the source is still connected.
                            GimbalGameManager.Console.Push("Sync failed for " + checkTransfer.SourcePlayer.ToString());
                            checkTransfer.Successful = true;
                            if (checkTransfer.SourcePlayer.ConnectionIsReady)
                            {
                                NetServer.SendMessage(new VehicleDissemMessageResponse(new VehicleDissemReplyData(false, null), checkTransfer.Seq), checkTransfer.SourcePlayer.Soul.Connection);
                            }
                        }
                    }

                    //remove successful
                    OutstandingVehicleTransfers.RemoveAll((item) => item.Successful);
                }
            }
            catch (Exception exy)
            {
                GimbalGameManager.Console.Push("Error in ServiceAllOutstandingVehicleTransfers. Giving up. Reason: " + exy.Message + " " + exy.StackTrace);
            }
		}

		/// <summary>
		/// Client-side watchdog. It drops the pending change 20 seconds after it was started. A
		/// reply that arrives later is then ignored, because HandleVehicleDissemResponseClient
		/// needs a non-null pending change.
		/// </summary>
		void ServiceOutstandingVehicleChangeClient()
		{
			if (ClientOutstandingVehicleChange != null)
			{
				if (Utility.TempGameTime.TotalGameTime.TotalSeconds >
					ClientOutstandingVehicleChange.LastAttemptedTime.TotalSeconds + 20)
				{
					GimbalGameManager.Console.Push("We (client) failed to sync vehicle. Timed out: " + ClientOutstandingVehicleChange.Vehicle.ToString());
					ClientOutstandingVehicleChange = null;
				}
			}
		}

		/// <summary>
		/// Runs when a destination acknowledges a design. The guid is recorded in that player's
		/// Soul.KnownVehicles, which HandleChangeVehicleMessage and the prototype list check. The
		/// player's pending entries for that guid are removed regardless of their source, so the
		/// service pass now sees this destination as synced.
		/// </summary>
		void HandleVehicleDissemAckServer(VehicleDissemAckData inData, NetConnection sender)
		{
			Player player = GetPlayerByConnection(sender);
			if (player != null)
			{
				GimbalGameManager.Console.Push("Vehicle data ack received from " + player.ToString());
				player.Soul.MergeKnownVehicle(inData.VehicleGuid);
				player.OutstandingVehicleTransfers.RemoveAll((item) => item.VehicleGuid.Equals(inData.VehicleGuid));
			}
		}

		/// <summary>
		/// Adds a blueprint duplicate to the local VehicleCache only when the guid is absent. The
		/// flags are set on the caller's own vehicle object before duplicating, so the caller's
		/// instance changes as well.
		/// </summary>
		void CheckAddVehicleToCache(Vehicle vehicle)
		{
			//add it to our cache if it isn't there
			if (GimbalGameManager.VehicleCache.Exists(vehicle.VehicleGuid) == false)
			{
				vehicle.IsCachedOnly = true;
				vehicle.IsStolenDesign = false;
				vehicle.IsStockDesign = vehicle.IsStockDesign;
				GimbalGameManager.VehicleCache.AddVehicle(vehicle.DuplicateMeFromBluePrints(false));
				GimbalGameManager.Console.Push("Vehicle added to cache - " + vehicle.VehicleGuid);
			}
		}

		/// <summary>
		/// Client side of a host push: the design is cached, then acked with the same seq the host
		/// used. It returns null instead of reply data, because the ack travels as its own message.
		/// </summary>
		VehicleDissemReplyData HandleVehicleDissemRequestClient(VehicleDissemData inData, NetConnection sender, byte seq)
		{
			CheckAddVehicleToCache(inData.Vehicle);

			GimbalGameManager.Console.Push("Vehicle dissem received. Sending ack.");
			NetClient.SendMessage(new VehicleDissemAck(new VehicleDissemAckData(inData.Vehicle.VehicleGuid), seq));

			return null;
		}

		/// <summary>
		/// A reply counts only if it matches the pending change's Seq. On success the client asks
		/// for the actual switch. In both cases the pending change is cleared, so a failed reply
		/// simply ends the attempt.
		/// </summary>
		void HandleVehicleDissemResponseClient(VehicleDissemReplyData inData, NetConnection sender, byte seq)
		{
			if (ClientOutstandingVehicleChange != null &&
				ClientOutstandingVehicleChange.Seq == seq)
			{
				if (inData.Success)
				{
					NetClient.SendMessage(new ChangeVehicleMessage(new ChangeVehicleData(World.ClientPlayer.PlayerID, ClientOutstandingVehicleChange.Vehicle.VehicleGuid)));
				}

				ClientOutstandingVehicleChange = null;
			}
		}

		/// <summary>
		/// Entry point for changing the local player's ship. It caches the design first so
		/// VehicleCache.GetVehicle can resolve the guid later. It does nothing if the guid equals
		/// the current respawn prototype's, and it reads World.ClientPlayer.RespawnPrototype
		/// without a null check.
		/// </summary>
		internal void RequestPrototypeChange(Vehicle vehicle)
		{
			CheckAddVehicleToCache(vehicle);

			if (vehicle.VehicleGuid != World.ClientPlayer.RespawnPrototype.VehicleGuid)
			{
				//if we're host, handle it normally
				if (IsGameHost)
				{
					// The host queues the transfer itself with seq 0 and leaves the pending
					// change's Seq at its default. This path finishes through the service loop's
					// direct HandleChangeVehicleMessage call, not through a reply.
					CreateNewVehicleTransfer(World.ClientPlayer, vehicle, 0);

					ClientOutstandingVehicleChange = new VehicleChange();
					ClientOutstandingVehicleChange.Vehicle = vehicle;
					ClientOutstandingVehicleChange.LastAttemptedTime = Utility.TempGameTime.TotalGameTime;
				}
				else
				{
					//Not host - ask host
					VehicleDissemMessageRequest request = new VehicleDissemMessageRequest(new VehicleDissemData(vehicle));
					// The Seq is read from the request once it is built and stored, so
					// HandleVehicleDissemResponseClient can match the host's reply to it.
					NetClient.SendMessage(request);

					ClientOutstandingVehicleChange = new VehicleChange();
					ClientOutstandingVehicleChange.Vehicle = vehicle;
					ClientOutstandingVehicleChange.Seq = request.SequenceNumber;
					ClientOutstandingVehicleChange.LastAttemptedTime = Utility.TempGameTime.TotalGameTime;
				}
				GimbalGameManager.ScreenManager.PushNotification(new Notification("Sending ship changes to fleet..."));
			}
		}

		/// <summary>
		/// Decodes chat and may replace its text. It shows the message locally unless it is team
		/// chat from another team, and the host then relays it to the other players.
		/// </summary>
		void HandleChatNetMessage(ChatNetMessageData inData, NetConnection sender)
		{
			ChatMessage newMessage = DecodeChatData(inData);

			//process it
			if (newMessage.MessageType == MessageType.GameChat ||
				newMessage.MessageType == MessageType.TeamChat)
			{
				if (newMessage.SourcePlayer != null &&
					newMessage.SourcePlayer.Bojangles)
				{
					// For a source player whose Bojangles flag is set, each game or team chat line
					// has a 0.5 chance of replacement. Only the local copy changes: the relay
					// below sends inData, so other players get the original text.
					if (Utility.Chance(0.5f))
					{
						newMessage.Text = WildNamer.GetEmbarassingComment();
					}
				}
			}

			//speak it
            if (newMessage.MessageType != MessageType.TeamChat || 
                newMessage.SourcePlayer == null || 
                newMessage.SourcePlayer.Team == World.ClientPlayer.Team) //if teams chat make sure I'm on the same team
                mChat.Say(newMessage);

			//forward it
			if (IsGameHost)
			{
				foreach (Player player in Players)
				{
					if (player.ConnectionIsReadyForStream)
					{
                        // A chat line is not echoed back to the player it came from. Other message
                        // types go to every streaming player. The team filter repeats the local
                        // rule, checked against each recipient's team.
                        if ( (inData.MessageType != MessageType.GameChat && inData.MessageType != MessageType.TeamChat) || player.Soul.Player.PlayerID != inData.SourcePlayerID)
						{
							if (newMessage.MessageType != MessageType.TeamChat ||
								newMessage.SourcePlayer == null ||
								newMessage.SourcePlayer.Team == player.Soul.Player.Team) //if teams chat make sure I'm on the same team
							{
								mNetServer.SendMessage(new ChatNetMessage(inData), player.Soul.Connection);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Stores the latest input from a remote connection on that player's Soul. Unknown
		/// connections and players without a Soul are ignored.
		/// </summary>
		void HandleInputMessage(InputTrio inData, NetConnection sender)
		{
			Player player = GetPlayerByConnection(sender);
			if (player != null && player.Soul != null)
			{
				player.Soul.InputData = inData;
				player.IsTyping = inData.IsTyping;
				player.IsBuilding = inData.IsBuilding;
			}
		}

		void HandleMouseMessage(MouseData inData, NetConnection sender)
		{
			Player player = GetPlayerByConnection(sender);
			if (player != null && player.Soul != null)
			{
				player.Soul.MouseOffsetFromVehicleInWorldCoords = inData.MouseOffsetFromVehicleInWorldCoords;
			}
		}

		/// <summary>
		/// Sets the target both on the Soul and on the primary vehicle. If the named vehicle ID is
		/// not found, the previous target stays. PrimaryVehicle is used without a null check.
		/// </summary>
		void HandleTargetMessage(TargetData inData, NetConnection sender)
		{
			Player player = GetPlayerByConnection(sender);
			if (player != null && player.Soul != null)
			{
				player.Soul.TargetData = inData;
				if (!inData.IsNull)
				{
					Vehicle vehicle = GetVehicleByID(inData.VehicleID);
					if (vehicle != null)
					{
						player.PrimaryVehicle.CurrentBestTarget = vehicle.CoreComponent;
					}
				}
				else
				{
					player.PrimaryVehicle.CurrentBestTarget = null;
				}
			}
		}

		/// <summary>
		/// Applies each entry by player ID and skips unknown IDs. The local player's typing and
		/// building flags are not overwritten, since those come from local input.
		/// </summary>
		void HandleScoreboardMessage(List<ScoreboardEntryData> inData, NetConnection sender)
		{
			foreach (ScoreboardEntryData data in inData)
			{
				Player player = GetPlayerByIDFromPlayers(data.PlayerID);
				if (player != null)
				{
					player.Condition = data.Condition;
					player.Frags = data.Frags;
					player.Deaths = data.Deaths;
					player.Money = data.Money;
					player.BonusCount = data.BonusCount;
					player.PingInMS = data.PingInMS;
					if (!player.IsClientPlayer)
					{
						player.IsTyping = data.IsChatting;
						player.IsBuilding = data.IsBuilding;
					}
				}
			}
		}

		/// <summary>
		/// Host builds one delta frame. DeltaMS is the time since the previous frame, capped at
		/// 4000: 150 ms gives 150, 6 s gives 4000. The sequence number is written before it is
		/// incremented, which is the value the receiver expects next.
		/// </summary>
		void ComputeAndSendVehicleStateUpdate(GameTime gameTime, bool isFullUpdate)
		{
			GameDeltaData deltaData = new GameDeltaData();
			deltaData.IncludesAllVehicles = isFullUpdate;
			deltaData.DeltaSequenceNumber = mPhysicsSyncSequenceNumber;
			int maxDeltaTime = 4;
			if ((gameTime.TotalGameTime - mPhysicsSyncTimeStamp).TotalSeconds < maxDeltaTime)
			{
				deltaData.DeltaMS = (int)(gameTime.TotalGameTime - mPhysicsSyncTimeStamp).TotalMilliseconds;
			}
			else
			{
				deltaData.DeltaMS = maxDeltaTime * 1000;
			}
			mPhysicsSyncTimeStamp = gameTime.TotalGameTime;

            mPhysicsSyncSequenceNumber = Utility.Wrap(mPhysicsSyncSequenceNumber + 1, 0, 16);

			// Players.Count only sets the starting capacity; the list grows as vehicles are added.
			deltaData.Vehicles = new List<VehicleDeltaData>(Players.Count);
			foreach (Vehicle vehicle in World.Vehicles)
			{
				// A vehicle goes out when its tracking says it is due, or on a full update, and
				// never while desynched. Including it resets its tracking so it waits for the next
				// interval.
				if (vehicle.UpdateTracking.ReadyToSendUpdate || isFullUpdate)
				{
					if (!vehicle.DeSynchedFromNetwork)
					{
						VehicleDeltaData data = new VehicleDeltaData();
						data.VehicleID = vehicle.VehicleWorldID;

						data.Alive = vehicle.Alive;
						data.IsOnInsertionVehicle = vehicle.IsOnInsertionVehicle;
						data.ClearedForClipping = vehicle.ClearedForClipping;

						data.Position = vehicle.CoreComponent.Physics.Position;
						data.Velocity = vehicle.CoreComponent.Physics.Velocity;
						data.Angle = vehicle.CoreComponent.Physics.Angle;
						data.AngularVelocity = vehicle.CoreComponent.Physics.AngularVelocity;

						data.ComponentData = new List<ComponentDeltaData>();
						vehicle.CoreComponent.AddDeltaDataToList(data.ComponentData);

						deltaData.Vehicles.Add(data);
						vehicle.UpdateTracking.LastUpdate = Utility.TempGameTime.TotalGameTime;
						vehicle.UpdateTracking.Progress = 0f;
						vehicle.UpdateTracking.ReadyToSendUpdate = false;
					}
				}
			}

			VehicleDeltaMessage message = new VehicleDeltaMessage(deltaData);
			// Broadcast even when no vehicle qualified. The frame still carries the sequence
			// number and DeltaMS, which keeps receivers' counters and smoothing clocks in step.
			Broadcast(message);
		}

		/// <summary>
		/// Client side. A mismatch against the expected sequence logs a drop and marks every
		/// vehicle botched. The received number is then adopted and incremented: expecting 5 but
		/// getting 7 logs a drop and then expects 8.
		/// </summary>
		void HandleVehicleDeltaMessage(GameDeltaData inData, NetConnection sender)
		{
			TimeSpan now = Utility.TempGameTime.TotalGameTime;
			bool dropped = mPhysicsSyncSequenceNumber != inData.DeltaSequenceNumber;

			if (dropped)
			{
				GimbalGameManager.Console.Push("Dropped Vehicle Sync Frame");
			}

			mPhysicsSyncSequenceNumber = inData.DeltaSequenceNumber;

            mPhysicsSyncSequenceNumber = Utility.Wrap(mPhysicsSyncSequenceNumber + 1, 0, 16);

			foreach (Vehicle vehicle in World.Vehicles)
			{
				// Smoothing is created lazily, so a vehicle's first frame starts its clock at now.
				if (vehicle.Smoothing == null)
				{
					vehicle.Smoothing = new NetPhysSmoothing();
					vehicle.Smoothing.LastUpdate = now;
					vehicle.Smoothing.DiscrepancyT = new TimeSpan();
				}

				// Cleared for every vehicle, then set only for vehicles this frame mentions. The
				// passes below use it to tell the two groups apart.
				vehicle.UpdatedFromNetwork = false;

				if (dropped)
				{
					vehicle.Smoothing.IsBotched = true;
				}
			}

			foreach (VehicleDeltaData data in inData.Vehicles)
			{
				Vehicle vehicle = GetVehicleByID(data.VehicleID);
				if (vehicle != null)
				{
					if (vehicle.Smoothing.IsBotched)
					{
						// After a drop, timing restarts from now with zero discrepancy, so no
						// correction is built from a gap with unknown frames.
						vehicle.Smoothing.ServerDeltaT = new TimeSpan(0);
						vehicle.Smoothing.LocalDeltaT = new TimeSpan(0);
						vehicle.Smoothing.DiscrepancyT = new TimeSpan(0);
						vehicle.Smoothing.LastUpdate = now;
						vehicle.Smoothing.IsBotched = false;
					}
					else
					{
                        // ServerDeltaT holds the server time since this vehicle's last update,
                        // including frames that skipped it. LocalDeltaT is the matching local
                        // time. Their difference is the discrepancy: the server says 100 ms, 130
                        // ms passed locally, so the discrepancy is 30 ms. A local gap of 8 s or
                        // more forces it to zero.
                        vehicle.Smoothing.ServerDeltaT += Utility.GetTimeSpanInSeconds((float)inData.DeltaMS / 1000f);

						vehicle.Smoothing.LocalDeltaT = now - vehicle.Smoothing.LastUpdate;

						//if we just opened the game, don't smooth
						if (vehicle.Smoothing.LocalDeltaT.TotalSeconds < 8)
						{
							vehicle.Smoothing.DiscrepancyT = vehicle.Smoothing.LocalDeltaT - vehicle.Smoothing.ServerDeltaT;
						}
						else
						{
							vehicle.Smoothing.DiscrepancyT = new TimeSpan(0);
						}

						// LastUpdate is moved back by discrepancy times DeltaDamping, so only part
						// of the drift carries into the next measurement. ServerDeltaT then
						// restarts from zero.
						vehicle.Smoothing.LastUpdate = Utility.TempGameTime.TotalGameTime - Utility.GetTimeSpanInSeconds((float)vehicle.Smoothing.DiscrepancyT.TotalSeconds * DeltaDamping);
						vehicle.Smoothing.ServerDeltaT = new TimeSpan(0);
					}

					// With mUsePhysicsSmoothing off, the discrepancy is computed but 0 is passed.
					vehicle.UpdatePhysicsFromNetwork(data, mUsePhysicsSmoothing ? (float)vehicle.Smoothing.DiscrepancyT.TotalSeconds : 0f);
					vehicle.UpdatedFromNetwork = true;
				}
			}


			foreach (Vehicle vehicle in World.Vehicles)
			{
				// A full update is authoritative: any synced vehicle it does not mention is
				// vanished locally.
				if (inData.IncludesAllVehicles && !vehicle.UpdatedFromNetwork && !vehicle.DeSynchedFromNetwork)
				{
					World.VanishVehicle(vehicle);
				}

				if (!vehicle.UpdatedFromNetwork)
				{
                    // Vehicles missing from a partial frame keep accumulating server time.
                    // Example: skipped in one 100 ms frame and updated in the next gives a
                    // ServerDeltaT of 200 ms.
                    vehicle.Smoothing.ServerDeltaT += Utility.GetTimeSpanInSeconds((float)inData.DeltaMS / 1000f);
				}
			}
		}

		/// <summary>
		/// Host answer to a full-state request. It lists live, non-flotsam, synced vehicles with
		/// their owner and team. It needs each owner and its RespawnPrototype to be non-null. The
		/// logged count is every world vehicle, not only those served.
		/// </summary>
		List<VehicleFullStateData> HandleVehicleFullStateRequest(NetConnection sender)
		{
			//build full state update
			List<VehicleFullStateData> data = new List<VehicleFullStateData>();

			foreach (Vehicle vehicle in World.Vehicles)
			{
				if (vehicle.Alive && vehicle.ClippingType != ClippingType.Flotsam && !vehicle.DeSynchedFromNetwork)
				{
					VehicleFullStateData newData = new VehicleFullStateData();
					newData.PlayerID = vehicle.OwnerPlayer.PlayerID;
					newData.PlayerName = vehicle.OwnerPlayer.Name;
					newData.TeamNum = vehicle.OwnerPlayer.Team.Num;
					newData.VehicleID = vehicle.VehicleWorldID;
					newData.IsPrimaryVehicle = vehicle.IsPrimaryVehicle;
					newData.IsMothership = vehicle.IsMothership;
					newData.Vehicle = vehicle;

					// A vehicle built from something other than its owner's respawn prototype also
					// carries its RepairPrototype.
					if (vehicle.VehicleGuid != vehicle.OwnerPlayer.RespawnPrototype.VehicleGuid)
					{
						newData.PrototypeOverride = vehicle.RepairPrototype;
					}

					data.Add(newData);
				}
			}

			GimbalGameManager.Console.Push("Serving full state for " + World.Vehicles.Count + " vehicles. [" + sender.RemoteEndpoint.Address.ToString() + "]");
			return data;
		}

		/// <summary>
		/// Copies the host's round state directly; nothing is merged or validated.
		/// </summary>
		void HandleGameStateMessage(GameStateData inData, NetConnection sender)
		{
			GameLogicHandler.GameState = inData.GameState;
			World.TeamA.Points = inData.TeamAPoints;
			World.TeamB.Points = inData.TeamBPoints;
			World.TeamA.RoundFrags = inData.TeamAFrags;
			World.TeamB.RoundFrags = inData.TeamBFrags;
			GameLogicHandler.RoundTimeLeftInSeconds = inData.RoundTimeLeftInSeconds;
			GameLogicHandler.GameTimeLeftInSeconds = inData.GameTimeLeftInSeconds;
		}

		/// <summary>
		/// Ignored when the player ID or the team number does not resolve.
		/// </summary>
		void HandleChangeTeamMessage(ChangeTeamData inData, NetConnection sender)
		{
			Player player = GetPlayerByIDFromPlayers(inData.PlayerID);
			Team team = World.ResolveTeam(inData.TeamNum);

			if (player != null && team != null)
			{
				GameLogicHandler.ChangeTeam(player, team);
			}
		}

		/// <summary>
		/// The victim is found from the sending connection, so a sender can only kill its own
		/// player.
		/// </summary>
		void HandleSuicideMessage(NetConnection sender)
		{
			Player player = GetPlayerByConnection(sender);
			if (player != null)
			{
				player.Suicide();
			}
		}

		/// <summary>
		/// Always credits the local player; the sender is not checked.
		/// </summary>
		void HandleMoneyMessage(MoneyData inData, NetConnection sender)
		{
			World.ClientPlayer.WinMoney(inData.Amount);
		}

		void HandlePersonalUpdateMessage(PersonalUpdateData inData, NetConnection sender)
		{
			Player me = World.ClientPlayer;

			me.RespawnWaitStartTimer = inData.RespawnWaitStartTime;
			me.PlayerHasCheckedInForRespawn = inData.PlayerHasCheckedInForRespawn;
			me.WaitingForRespawn = inData.WaitingForRespawn;
			me.RespawnsLeft = inData.RespawnsLeft;
		}

		void HandlePlayerDropMessage(PlayerDropData inData, NetConnection sender)
		{
			Player player = GetPlayerByIDFromPlayers(inData.PlayerID);
			if (player != null)
			{
				DropPlayer(player);
			}
		}

		/// <summary>
		/// Resolves the component by ID anywhere in the vehicle's tree and applies one of four
		/// destruction types. Unknown vehicles, desynched vehicles and unresolved components are
		/// skipped.
		/// </summary>
		void HandleDestructionMessage(DestructionData inData, NetConnection sender)
		{
			Vehicle vehicle = GetVehicleByID(inData.VehicleID);
			Component comp = null;
			if (vehicle != null && !vehicle.DeSynchedFromNetwork)
			{
				comp = vehicle.CoreComponent.ResolveIDReferenceAll(inData.ComponentID);
				if (comp != null)
				{
					if (inData.DestructionType == DestructionType.Vanish)
					{
						comp.Discard();
						if (GimbalGameManager.ClientOptions.DebugMode)
						{
							GimbalGameManager.Console.Push("Vanish. " + comp.ToString() + " Dest Veh=" + inData.VehicleID + " Comp=" + inData.ComponentID);
						}
					}
					else if (inData.DestructionType == DestructionType.BlowUp)
					{
						comp.ReallyDestroy();
						if (GimbalGameManager.ClientOptions.DebugMode)
						{
							GimbalGameManager.Console.Push("BlowUp. " + comp.ToString() + " Dest Veh=" + inData.VehicleID + " Comp=" + inData.ComponentID);
						}
					}
					else if (inData.DestructionType == DestructionType.Detach)
					{
						comp.ReallyDetach();
						// After ReallyDetach, the component's OwnerVehicle takes the host's
						// TrajectoryNewVehicleID so later messages addressed to it resolve through
						// GetVehicleByID. The flush then removes vehicles that are no longer
						// alive.
						comp.OwnerVehicle.VehicleWorldID = inData.TrajectoryNewVehicleID;
						World.Vehicles.Flush((item) => !item.Alive);

						if (GimbalGameManager.ClientOptions.DebugMode)
						{
							GimbalGameManager.Console.Push("Detach. " + comp.ToString() + " Dest Veh=" + inData.VehicleID + " Comp=" + inData.ComponentID);
						}
					}
					else if (inData.DestructionType == DestructionType.DetachWithTrajectory)
					{
						comp.ReallyDetach();
						comp.OwnerVehicle.VehicleWorldID = inData.TrajectoryNewVehicleID;
						// Same as Detach, but the host's position, velocity, angle and spin are
						// also applied, so the piece continues from the host's state.
						comp.Physics.Position = inData.TrajectoryPosition;
						comp.Physics.Velocity = inData.TrajectoryVelocity;
						comp.Physics.Angle = inData.TrajectoryAngle;
						comp.Physics.AngularVelocity = inData.TrajectoryAngularVelocity;
						World.Vehicles.Flush((item) => !item.Alive);

						if (GimbalGameManager.ClientOptions.DebugMode)
						{
							GimbalGameManager.Console.Push("Vanish. " + comp.ToString() + " Dest Veh=" + inData.VehicleID + " Comp=" + inData.ComponentID + " NewVeh=" + inData.TrajectoryNewVehicleID);
						}
					}
				}
			}

			// This debug line is written even when nothing was applied. It then reports a null
			// resolve.
			if (GimbalGameManager.ClientOptions.DebugMode)
			{
				if (comp != null)
				{
					GimbalGameManager.Console.Push(inData.DestructionType.ToString() + " " + comp.ToString() + " Dest Veh=" + inData.VehicleID + " Comp=" + inData.ComponentID + " NewVeh=" + inData.TrajectoryNewVehicleID);
				}
				else
				{
					GimbalGameManager.Console.Push(inData.DestructionType.ToString() + " null resolve compDest Veh=" + inData.VehicleID + " Comp=" + inData.ComponentID + " NewVeh=" + inData.TrajectoryNewVehicleID);
				}
			}
		}

		/// <summary>
		/// A full resupply rebuilds and repairs before reloading. JustReloadWeapons skips straight
		/// to reload and refuel.
		/// </summary>
		void HandleResupplyMessage(ResupplyData inData, NetConnection sender)
		{
			Vehicle vehicle = GetVehicleByID(inData.VehicleID);
			if (vehicle != null)
			{
				if (!inData.JustReloadWeapons)
				{
					vehicle.Rebuild();
					vehicle.Repair();
				}
				vehicle.ReloadAndRefuel();
			}
		}

		/// <summary>
		/// A player respawn builds from the player's respawn prototype. The host's VehicleID and
		/// physics are assigned after IntroduceNewVehicle, so the host's values are the ones that
		/// stand. Only the local player's primary vehicle moves the camera.
		/// </summary>
		void HandleRespawnMessage(RespawnData inData, NetConnection sender)
		{
			if (inData.IsPlayer)
			{
				Player player = GetPlayerByIDFromPlayers(inData.PlayerID);
				if (player != null)
				{
					Vehicle vehicle = player.RespawnPrototype.DuplicateMeFromBluePrints(true);
					vehicle.SolidifyRepairPrototype();
					vehicle.OwnerPlayer = player;
					player.AssignPrimaryVehicle(vehicle);
					World.IntroduceNewVehicle(vehicle, true);
					if (vehicle.OwnerPlayer.IsClientPlayer && vehicle.IsPrimaryVehicle)
					{
						World.Camera.Target = vehicle.CoreComponent;
						World.Camera.ResetCam();
						World.Camera.ForceZoom(DefaultNonScopeZoom);
						World.Camera.SetMode(GimbalGameManager.ClientOptions.CameraMode);
						ToolTipOverlay.RefreshToolTips(vehicle);
						InitiateOpeningFadeIn();
					}

					vehicle.VehicleWorldID = inData.VehicleID;
					vehicle.CoreComponent.Physics.Position = inData.Position;
					vehicle.CoreComponent.Physics.Velocity = inData.Velocity;
					vehicle.CoreComponent.Physics.Angle = inData.Angle;
					vehicle.IsOnInsertionVehicle = inData.IsOnInsertionVehicle;
					if (vehicle.IsOnInsertionVehicle)
					{
						// The insertion ship gets its own ID from the host so later deltas can
						// address it.
						Vehicle insertionShip = World.PutOnInsertionChassis(player);
						insertionShip.VehicleWorldID = inData.InsertionVehicleID;
					}
				}
			}
			else
			{
				//oddball respawns
				Player player = GetPlayerByIDFromPlayers(inData.PlayerID);
				// Other respawns use the serialized vehicle as sent. The player lookup is not
				// null-checked here, so the owner can be null.
				Vehicle vehicle = inData.SerializedVehicle;
				vehicle.SolidifyRepairPrototype();
				vehicle.OwnerPlayer = player;
				World.IntroduceNewVehicle(vehicle, true);
				vehicle.VehicleWorldID = inData.VehicleID;
				vehicle.CoreComponent.Physics.Position = inData.Position;
				vehicle.CoreComponent.Physics.Velocity = inData.Velocity;
				vehicle.CoreComponent.Physics.Angle = inData.Angle;
			}
		}

		void HandleAntiAirMessage(AntiAirData inData, NetConnection sender)
		{
			Vehicle vehicle = GetVehicleByID(inData.VehicleID);
			if (vehicle != null)
			{
				World.FireAntiAirForReal(vehicle);
			}
		}

		void HandleAmmoChange(List<AmmoChangeData> inData, NetConnection sender)
		{
			World.ClientPlayer.PrimaryVehicle.UpdateAmmoFromNetwork(inData);
		}

		void HandleSound(SoundData inData, NetConnection sender)
		{
			if (inData.Play3D)
			{
                // A 3D sound is placed through the camera's listener. Otherwise DelayInMS becomes
                // seconds: 250 becomes 0.25.
                GimbalGameManager.SoundManager.Play3D(inData.SoundName, World.Camera.Sound3DListener, World.Camera.GetAdjustedSoundPosition(inData.Position));
			}
			else
			{
				if (inData.DelayInMS > 0)
				{
					GimbalGameManager.SoundManager.PlayLater(inData.SoundName, (float)inData.DelayInMS / 1000f);
				}
				else
				{
					GimbalGameManager.SoundManager.Play(inData.SoundName);
				}
			}
		}

		void HandleNotification(NotificationData inData, NetConnection sender)
		{
			Notification note = new Notification(inData.Message);
			// A positive duration is forced, so 3000 ms shows for exactly 3 s. Zero or less keeps
			// the notification's default.
			if (inData.DurationInMS > 0)
			{
				note.Duration = Utility.GetTimeSpanInSeconds(inData.DurationInMS / 1000f);
				note.ForceDuration = true;
			}
			note.IsRankChange = inData.IsRankChange;
			note.Rank = inData.Rank;

			GimbalGameManager.ScreenManager.PushNotification(note);
		}

		void HandleWarning(WarningNetData inData, NetConnection sender)
		{
			PushWarningNotification(new WarningMessage(inData.Message, Utility.TempGameTime));
		}

		void HandleRoundEnd(RoundEndData inData, NetConnection sender)
		{
			World.ClientPlayer.HandleRoundEnd(inData);
		}

		void HandleGameEnd(GameEndData inData, NetConnection sender)
		{
			World.ClientPlayer.HandleGameEnd(inData);
		}

		internal void HandleWinVehicle(WinVehicleData inData, NetConnection sender)
		{
			// Moves the won design within the local cache by guid.
			GimbalGameManager.VehicleCache.MoveToStolen(inData.VehicleGuid);
		}

		/// <summary>
		/// Applies a respawn-prototype switch. On a client it trusts the host. On the host, a
		/// remote sender must be the player named, while a null sender is the local call from the
		/// service pass. The switch also needs every streaming player to already know the guid.
		/// Otherwise it is dropped silently until the requester asks again.
		/// </summary>
		void HandleChangeVehicleMessage(ChangeVehicleData inData, NetConnection sender)
		{
			Player player = GetPlayerByIDFromPlayers(inData.PlayerID);
			Vehicle newPrototype = GimbalGameManager.VehicleCache.GetVehicle(inData.VehicleGuid);

			GimbalGameManager.Console.Push("Vehicle change request received from " + player);

			if (IsGameHost)
			{
				if (sender != null && GetPlayerByConnection(sender) != player)
				{
					player = null;
				}

				bool allowSwitch = true;

				foreach (Player checkPlayer in Players)
				{
					if (checkPlayer.ConnectionIsReadyForStream &&
						!checkPlayer.Soul.KnownVehicles.Contains(inData.VehicleGuid))
					{
						allowSwitch = false;
						break;
					}
				}


				if (player != null && newPrototype != null)
				{
					if (allowSwitch)
					{
						player.RespawnPrototype = newPrototype.DuplicateMeFromBluePrints(false);
						player.RespawnPrototypeGuid = newPrototype.VehicleGuid;
						// Accepted switches are broadcast so every client applies the same
						// prototype.
						Broadcast(new ChangeVehicleMessage(new ChangeVehicleData(player.PlayerID, newPrototype.VehicleGuid)));

						if (player.IsClientPlayer)
						{
							GimbalGameManager.ScreenManager.PushNotification(new Notification("New ship is READY!"));
							// The local player's choice is saved to the client options.
							GimbalGameManager.ClientOptions.VehicleID = newPrototype.VehicleGuid;
							ClientOptions.Save(GimbalGameManager.ClientOptions);
						}
					}
				}
			}
			else
			{
				if (player != null && newPrototype != null)
				{
					player.RespawnPrototype = newPrototype.DuplicateMeFromBluePrints(false);
					player.RespawnPrototypeGuid = newPrototype.VehicleGuid;
					if (player.IsClientPlayer)
					{
						GimbalGameManager.ScreenManager.PushNotification(new Notification("New ship is READY!"));
						GimbalGameManager.ClientOptions.VehicleID = newPrototype.VehicleGuid;
						ClientOptions.Save(GimbalGameManager.ClientOptions);
					}
				}
			}
		}

	}
}
