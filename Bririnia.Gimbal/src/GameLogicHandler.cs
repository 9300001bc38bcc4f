using System;
using Microsoft.Xna.Framework;

namespace Bririnia.Gimbal {
	///<summary>A class controling things in the game, such as game state and round start and end.</summary>
	public sealed class GameLogicHandler {
		#region Static

		///<summary>How many frags a person gets for killing a player.  ("Hello frag!")</summary>
		public const int FragsForKill = 1;

		///<summary>How many frags a person gets for killing themselves.  ("Bye frag...")</summary>
		public const int FragsForSuicide = -1;

		///<summary>How many frags a person gets for teamkilling another player. ("You LIKE being an ass and fragging everyone?")</summary>
		public const int FragsForTK = -2;

		///<summary>Number of seconds the round end highlight will last.</summary>
		public const float EndOfRoundDurationInSeconds = 10.0f;

		///<summary>Number of seconds the end of game overlay will last, before beginning the next game.</summary>
		public const float EndOfGameDurationInSeconds = 25.0f;

		///<summary>Number of seconds after an end of round that the scoreboard is automatically shown.</summary>
		public const float EndOfGameScoreboardDelayInSeconds = 8.0f;

		public const int MoneyForWinnerOfRound = 100;
		public const int MoneyForWinRound = 20;
		public const int MoneyForWinGame = 50;
		
		///<summary>The multiplier to the damage you do to an NPC when calculating the kill award.</summary>
		public const float BotKillMoneyPenaltyMultiplier = 0.2f;
		public const int MoneyForKillBase = 10;
		
		///<summary>The amount of money you get for killing a player with 100% health.</summary>
		public const int MoneyForKillDynamic = 20;
		public const int MoneyForKillBonus = 100;

		public const int MoneyForRankAdvance = 100;

		public const int MoneyForShark = 100;

		public const int StartingMoneys = 1800;
		public const int MaxMoneys = 6000;
		public const int MaxMoneysDemo = 2000;
		public const int CommanderMoney = 2000;
		public const int CommodoreMoney = 3500;
		public const int CaptainMoney = 4500;
		#endregion

		#region Members

		GimbalGameInstance mGameInstance;
		TimeSpan mGameStateTimestamp;
		bool mNeedScoreboardInAFewSeconds;
		object mInstanceLock = new object();

		#endregion

		#region Methods

		#region Constructors

		public GameLogicHandler(GimbalGameInstance gameInstance) {
			mGameInstance = gameInstance;
			RoundTimeLeftInSeconds = mGameInstance.ServerOptions.RoundDurationInMinutes * 60.0f;
			GameTimeLeftInSeconds = mGameInstance.ServerOptions.GameDurationInMinutes * 60.0f;
		}

		#endregion

		#region Properties

		///<summary>The clock for how much game time is left in this game.</summary>
		public float GameTimeLeftInSeconds { get; set; }

		///<summary>The clock for how much round time is left in this round.</summary>
		public float RoundTimeLeftInSeconds { get; set; }

		///<summary>The amount of time that has passed in this game, in seconds.</summary>
		public float PlayedTimeInSeconds { get; set; }

		///<summary>The current state the game is in.</summary>
		public GameState GameState { get; set; }
		#endregion

		#region Actions

		//react to a kill having happened, and do something
		public void KillHappened(Player killer, Component victim, Component murderWeapon, bool isCollision) {
			// A null killer is rejected outright. A self kill is reported with the victim's owner
			// as the killer, never as null.
			if (killer == null) throw new ArgumentException("Recorded a kill with no specified killer. Self kills should be suicide ie Killer==victim.");

			// Kills outside combat are ignored, so nothing scores during the round end or game end
			// highlights.
			if (GameState != GameState.Combat) return;

			//Charge the victim for their death
			victim.OwnerPlayer.CreditDeathPoints(GameLogicHandler.FragsForKill);

			//if its a shark kill, its different
			if (victim is Parts.Shark) {
				// A shark kill pays a flat bounty and stops here. No frags or round logic apply,
				// though the victim's owner was already charged a death above.
				killer.PushMoney(GameLogicHandler.MoneyForShark);
				killer.PushSound("nice_shot", 1);
				killer.PushNotification(new Notification("SHARK BOUNTY", KillNoticeDuration));

				GimbalGameManager.GimbalInstance.ChatSay(new ChatMessage(killer, killer.Name + " destroyed a shark.", MessageType.TeamColoredNotice));
				return;
			}

			//Was it a mothership that died?  Then the game ends!
			if (victim.IsMotherShip) {
				// The round clock is drained and the state leaves Combat before anything else.
				// That keeps the timeout check in Update from ending the same round a second time.
				DrainRoundClock();
				GameState = GameState.EndOfRound;
				mGameStateTimestamp = Utility.TempGameTime.TotalGameTime;

				// The winner is always the team opposite the carrier's owner, whoever fired the
				// shot.
				Team winner = mGameInstance.World.GetOtherTeam(victim.OwnerPlayer.Team);
				Team loser = victim.OwnerPlayer.Team;

				//set the score and broadcast the roundEnd message
				winner.CreditPoints(1);
				// The point is credited before the broadcast, so the round end data goes out after
				// the score has changed.
				BroadcastRoundEnd(new RoundEndData(winner, victim.OwnerPlayer.Team));

				//check if self-killed else credit teamkills
				if (killer.Team == winner) {
					killer.CreditKillPoints(GameLogicHandler.FragsForKill);
					// Only a killer on the winning team gets the personal bonus on top of the team
					// payout.
					AwardMoneyForWinRound(winner, killer);

					GimbalGameManager.Console.Push(winner + " won the round.");
					GimbalGameManager.GimbalInstance.ChatSay(new ChatMessage(killer, killer.Name + " destroyed the enemy carrier for the win!", MessageType.TeamColoredNotice));
				} else if (killer.Team == loser) {
					// Destroying your own carrier costs team kill frags, but the enemy still gets
					// the round money.
					killer.CreditKillPoints(GameLogicHandler.FragsForTK);
					AwardMoneyForWinRound(winner);

					GimbalGameManager.Console.Push(winner + " won the round.");
					GimbalGameManager.GimbalInstance.ChatSay(new ChatMessage(killer, killer.Name + " destroyed " + WildNamer.GetGenderPronoun(killer.Gender) + " own carrier for the loss!", MessageType.TeamColoredNotice));
				} else {
					AwardMoneyForWinRound(winner);

					GimbalGameManager.Console.Push(winner + " won the round.");
					GimbalGameManager.GimbalInstance.ChatSay(new ChatMessage(victim.OwnerPlayer, victim.OwnerPlayer.Team.DisplayName + " carrier destroyed.", MessageType.TeamColoredNotice));
				}
			} else {
				//was it a player vehicle that was killed?  if so
				if (victim.OwnerPlayer.PrimaryVehicle != null && victim == victim.OwnerPlayer.PrimaryVehicle.CoreComponent && !victim.OwnerVehicle.IsInsertionVehicle && victim.OwnerPlayer.Type == PlayerType.Contestant) {
					// Only a contestant's core component on a primary vehicle that is not an
					// insertion vehicle counts. Other component kills only charge the death above.
					Team killerTeam = killer.Team;
					Team victimTeam = victim.OwnerPlayer.Team;

					//self
					if (killer == victim.OwnerPlayer) {
						// A self kill with no weapon gets the short "blew up" message.
						if (murderWeapon == null) {
							GimbalGameManager.GimbalInstance.ChatSay(new ChatMessage(killer, killer.Name + " blew up.", MessageType.TeamColoredNotice));
						} else {
							GimbalGameManager.GimbalInstance.ChatSay(new ChatMessage(killer, GetStandardKillMessage(killer, victim, murderWeapon, isCollision, out Player someNonExistentPlayerIDontCare), MessageType.TeamColoredNotice));
						}
						killer.CreditKillPoints(FragsForSuicide);
					}//teammate
					else if (killerTeam == victimTeam) {
						killer.CreditKillPoints(FragsForTK);
						killer.PushSound("murderer", 1.5f);
						killer.PushNotification(new Notification("You murdered your teammate, " + victim.OwnerPlayer.Name, KillNoticeDuration));
						victim.OwnerPlayer.PushNotification(new Notification("You were killed by your teammate, " + killer.Name, KillNoticeDuration));

						GimbalGameManager.GimbalInstance.ChatSay(new ChatMessage(killer, GetStandardKillMessage(killer, victim, murderWeapon, isCollision, out Player someNonExistentPlayerIDontCare), MessageType.TeamColoredNotice));
					}//enemy
					else {
						killer.CreditKillPoints(FragsForKill);
						// Money is paid only for enemy kills. Suicides and team kills earn
						// nothing.
						AwardMoneyKill(killer, victim.OwnerPlayer);
						killer.PushNotification(new Notification("You destroyed " + victim.OwnerPlayer.Name + "!", KillNoticeDuration));
						if (isCollision) {
							victim.OwnerPlayer.PushNotification(new Notification("You crashed.", KillNoticeDuration));
						} else {
							victim.OwnerPlayer.PushNotification(new Notification("You were killed by " + killer.Name, KillNoticeDuration));
						}

						// The chat line is credited to whoever GetStandardKillMessage picks, which
						// may be the victim rather than the killer.
						Player theRealKiller = null;
						string msg = GetStandardKillMessage(killer, victim, murderWeapon, isCollision, out theRealKiller);
						GimbalGameManager.GimbalInstance.ChatSay(new ChatMessage(theRealKiller, msg, MessageType.TeamColoredNotice));
					}
				}
			}
		}

		/// <summary>
		/// Builds the kill line and reports, through theRealKiller, which player the chat line
		/// should be credited to.
		/// </summary>
		string GetStandardKillMessage(Player killer, Component victim, Component murderWeapon, bool isCollision, out Player theRealKiller) {
			theRealKiller = killer;
			var mb = new System.Text.StringBuilder(killer.Name);
			string killString = " killed ";

			//Check to see if it's an aircraft carrier crash
			bool hasSetMessage = false;
			if(isCollision) {
			    // Being rammed by a huge object or a carrier reads as the victim crashing, with
			    // the victim credited instead of the killer.
			    if (killer.PrimaryVehicle.ClippingType == ClippingType.HugeObject || killer.PrimaryVehicle.IsMothership) 
				{
				    mb = new System.Text.StringBuilder(victim.OwnerPlayer.Name);
				    mb.Append(" crashed. ");
				    theRealKiller = victim.OwnerPlayer;
				    hasSetMessage = true;
			    }
            }
            //Regular crash or non-crash message
			if (!hasSetMessage) {
				if (killer == victim.OwnerPlayer) {
					//self kill!
					mb.Append(killString);
					mb.Append(WildNamer.GetGenderSelfNoun(killer.Gender));
				} else if (killer.Team == victim.OwnerPlayer.Team) {
					//team kill!
					killString = " murdered ";
					mb.Append(killString);
					mb.Append(victim.OwnerPlayer.Name);
				} else {
					mb.Append(killString);
					mb.Append(victim.OwnerPlayer.Name);

					// Kills by the anti-air player are credited to the victim in chat.
					if (killer == mGameInstance.World.AntiAirPlayer) theRealKiller = victim.OwnerPlayer;
				}
			}
			
			//add terms describing the type of kill
			if (isCollision) {
				// A crash already phrased as "crashed." gets no [Crash] tag.
				if(!hasSetMessage)
					mb.Append(" [Crash]");
			} else if (murderWeapon != null)
				mb.Append(" [" + murderWeapon.StaticData.DisplayName + "]");

			//team kill?
			if (killer.Team == victim.OwnerPlayer.Team && killer != victim.OwnerPlayer) {
				// The team kill tag is added for teammates only, never for a self kill.
				mb.Append(" (TEAM KILL)");
			}

            //Return the message
			return mb.ToString();
		}

		void AwardMoneyForWinGame(Team winner) {
			winner.WinMoney(GameLogicHandler.MoneyForWinGame);
		}

		void AwardMoneyForWinRound(Team winner) {
			winner.WinMoney(GameLogicHandler.MoneyForWinRound);
		}

		/// <summary>
		/// The team gets the round payout, and the carrier killer also gets a personal bonus.
		/// </summary>
		void AwardMoneyForWinRound(Team winner, Player killer) {
			winner.WinMoney(GameLogicHandler.MoneyForWinRound);
			killer.WinMoney(GameLogicHandler.MoneyForWinnerOfRound);
		}

		void AwardMoneyKill(Player killer, Player victim) {
			// A killer with no primary vehicle gets neither money nor the victim's vehicle.
			if(killer.PrimaryVehicle != null) {
				float unitMultiplier = 1;
				// Bot kills pay at the penalty multiplier, except when the bot is a carrier.
				if (victim.IsBot && !victim.PrimaryVehicle.IsMothership) {
					unitMultiplier = BotKillMoneyPenaltyMultiplier;
				}

				int winAmount = CalculateWinAmount(killer.VehicleProgress, victim.VehicleProgress, unitMultiplier);

				killer.WinMoney(winAmount);
				killer.WinVehicle(victim.PrimaryVehicle.VehicleGuid);
			}
        }

        /// <summary>
        /// Pays more for higher victim progress, plus a bonus when the victim is ahead of the
        /// killer. The gap is clamped to 0..1. Example: multiplier 1, killer 0.2, victim 0.5 gives
        /// 10 + 20*0.5 + 100*0.3 = 50. The result is truncated to an int.
        /// </summary>
        public static int CalculateWinAmount(float killerProgress, float victimProgress, float multiplier) {
			float handicapMultiplier = MathHelper.Clamp(victimProgress-killerProgress, 0, 1);
			return (int)(multiplier * (GameLogicHandler.EndOfRoundDurationInSeconds + GameLogicHandler.MoneyForKillDynamic * victimProgress + GameLogicHandler.MoneyForKillBonus * handicapMultiplier));
		}

		///<summary>True if this round is a final round.</summary>
		public bool IsFinalRound { get; set; }
		///<summary>The current round number, starting at 0.</summary>
		public int RoundNumber { get; set; }

		//sets the round timer to 0
		private void DrainRoundClock() {
			RoundTimeLeftInSeconds = 0;
		}

		#endregion

		#region Update

		///<summary>Update the logic for game ending, round ending and round starting.</summary>
		public void Update(GameTime gameTime) {

			//update the clocks unless the game is over.
			if (GameState == GameState.Combat) {
				// Clocks only run in Combat and are clamped at 0. That makes the exact == 0
				// timeout test below reliable.
				RoundTimeLeftInSeconds -= (float)gameTime.ElapsedGameTime.TotalSeconds;
				RoundTimeLeftInSeconds = MathHelper.Clamp(RoundTimeLeftInSeconds, 0, float.MaxValue);

				GameTimeLeftInSeconds -= (float)gameTime.ElapsedGameTime.TotalSeconds;
				GameTimeLeftInSeconds = MathHelper.Clamp(GameTimeLeftInSeconds, 0, float.MaxValue);

				PlayedTimeInSeconds += (float)gameTime.ElapsedGameTime.TotalSeconds;
				PlayedTimeInSeconds = MathHelper.Clamp(PlayedTimeInSeconds, 0, float.MaxValue);
			}

			//only the host may evaluate these end conditions.
			if (mGameInstance.IsGameHost) {


				// Warnings are dispatched every host frame, whatever the game state.
				foreach (Team team in mGameInstance.World.GetAllTeams()) {
					team.CheckAndDispatchMothershipWarning();

					foreach (Player player in team.Players) {
						player.PrimaryVehicle.CheckAndDispatchHealthWarning();
					}
				}


				//continue onto the next round if gameover
				if (GameState == GameState.EndOfRound) {
					TimeSpan now = gameTime.TotalGameTime;
					// After the highlight, either the game ends (final round) or a new round
					// starts with a fresh seed that is also broadcast.
					if (now.TotalSeconds > mGameStateTimestamp.TotalSeconds + EndOfRoundDurationInSeconds) {
						if (IsFinalRound) {
							GameState = GameState.EndOfGame;
							mGameStateTimestamp = gameTime.TotalGameTime;
							// The scoreboard is shown later, after
							// EndOfGameScoreboardDelayInSeconds.
							mNeedScoreboardInAFewSeconds = true;

							Team winner = null;
							Team loser = null;
							// Equal points leave winner null, which is reported as a game draw.
							if (mGameInstance.World.TeamA.Points != mGameInstance.World.TeamB.Points) {
								if (mGameInstance.World.TeamA.Points > mGameInstance.World.TeamB.Points) {
									winner = mGameInstance.World.TeamA;
									loser = mGameInstance.World.TeamB;
								} else {
									winner = mGameInstance.World.TeamB;
									loser = mGameInstance.World.TeamA;
								}
							}

							if (winner == null) {
								//draw
								var data = new GameEndData();
								data.Draw = true;
								BroadcastGameEnd(data);

								GimbalGameManager.Console.Push("Game draw.");
								GimbalGameManager.GimbalInstance.ChatSay(new ChatMessage(null, "Game draw.", MessageType.GameChat));
							} else {
								//winner
								var data = new GameEndData(winner.Num, loser.Num);
								BroadcastGameEnd(data);
								AwardMoneyForWinGame(winner);

								GimbalGameManager.Console.Push(winner.DisplayName + " won the game.");
								GimbalGameManager.GimbalInstance.ChatSay(new ChatMessage(null, winner.DisplayName + " won the game.", MessageType.GameChat));
							}
						} else {
						    // RestartRound sets the state back to Combat, so the Combat checks
						    // further down run in this same Update.
						    RestartRound(Utility.Random.Next_i(), true);
						}
					}
				}

				//finish the game and start the next game after allowing a few seconds for everyone to read the winner
				if (GameState == GameState.EndOfGame) {
					if (mNeedScoreboardInAFewSeconds) {
						TimeSpan now = gameTime.TotalGameTime;
						if (now.TotalSeconds > mGameStateTimestamp.TotalSeconds + GameLogicHandler.EndOfGameScoreboardDelayInSeconds) {
							// The scoreboard is not toggled if it is already on top, because the
							// toggle would hide it.
							if (!(GimbalGameManager.ScreenManager.TopScreen is ScoreboardScreen)) {
								mGameInstance.ToggleScoreboard_Callback(null, new EventArgs());
								mGameInstance.Broadcast(new ShowScoreboardMessage());
								mGameInstance.PrintScores();
							}
							// The flag is cleared either way, so the scoreboard is forced at most
							// once per game end.
							mNeedScoreboardInAFewSeconds = false;
						}
					}

					// Measured from the game end timestamp, so the next game starts 25 seconds
					// after the game end state began.
					if (gameTime.TotalGameTime.TotalSeconds - mGameStateTimestamp.TotalSeconds > GameLogicHandler.EndOfGameDurationInSeconds) {
						mGameInstance.StartNextGameWithLoadingScreen();
					}
				}

				//check kills, respond to eliminations and kills
				if (GameState == GameState.Combat) {
					// Leaving Combat here makes the timeout and final round checks below skip this
					// frame.
					if (mGameInstance.World.TeamA.CheckForElimated() || mGameInstance.World.TeamB.CheckForElimated()) {
						GameState = GameState.EndOfRound;
						mGameStateTimestamp = gameTime.TotalGameTime;
						DrainRoundClock();

						Team winner = null;
						Team loser = null;
						// If both teams are eliminated at once, no one wins and no points or money
						// are given.
						if (mGameInstance.World.TeamA.CheckForElimated() && mGameInstance.World.TeamB.CheckForElimated()) {
							//neither team has vehicles left DRAW
						} else {
							if (mGameInstance.World.TeamB.CheckForElimated()) {
								winner = mGameInstance.World.TeamA;
								loser = mGameInstance.World.TeamB;
							} else {
								winner = mGameInstance.World.TeamB;
								loser = mGameInstance.World.TeamA;
							}
						}

						if (winner == null) {
							var data = new RoundEndData();
							data.Draw = true;
							data.Elimination = true;
							BroadcastRoundEnd(data);

							GimbalGameManager.GimbalInstance.ChatSay(new ChatMessage(null, "Round draw.", MessageType.GameChat));
							GimbalGameManager.Console.Push("Round draw.");
						} else {
							var data = new RoundEndData(winner.Num, loser.Num);
							data.Elimination = true;
							BroadcastRoundEnd(data);
							AwardMoneyForWinRound(winner);
							winner.CreditPoints(1);

							GimbalGameManager.GimbalInstance.ChatSay(new ChatMessage(null, winner.DisplayName + " won the round by elimination.", MessageType.GameChat));
							GimbalGameManager.Console.Push(winner.DisplayName + " won the round.");
						}
					}
				}

                //check for timeout
				if (mGameInstance.ServerOptions.RoundDurationInMinutes > 0) {//only check for timeout if its set
					//value is non-zero


					if (GameState == GameState.Combat) {
						// A timeout is decided by round frags, not points. Equal frags make a
						// draw.
						if (RoundTimeLeftInSeconds == 0) {
							GameState = GameState.EndOfRound;
							mGameStateTimestamp = gameTime.TotalGameTime;

							Team winner = null;
							Team loser = null;
							if (mGameInstance.World.TeamA.RoundFrags != mGameInstance.World.TeamB.RoundFrags) {
								if (mGameInstance.World.TeamA.RoundFrags > mGameInstance.World.TeamB.RoundFrags) {
									winner = mGameInstance.World.TeamA;
									loser = mGameInstance.World.TeamB;
								} else {
									winner = mGameInstance.World.TeamB;
									loser = mGameInstance.World.TeamA;
								}
							}

							if (winner == null) {
								var data = new RoundEndData();
								data.Draw = true;
								data.WonByTimeout = true;
								BroadcastRoundEnd(data);

								GimbalGameManager.GimbalInstance.ChatSay(new ChatMessage(null, "Round draw.", MessageType.GameChat));
								GimbalGameManager.Console.Push("Round draw.");
							} else {
								var data = new RoundEndData(winner.Num, loser.Num);
								data.WonByTimeout = true;
								BroadcastRoundEnd(data);
								AwardMoneyForWinRound(winner);
								winner.CreditPoints(1);

								GimbalGameManager.GimbalInstance.ChatSay(new ChatMessage(null, winner.DisplayName + " won the round.", MessageType.GameChat));
								GimbalGameManager.Console.Push(winner.DisplayName + " won the round.");
							}
						}
					}
				}

				//check for the final round condition
				if (GameState == GameState.Combat) {
					// Running out of game time does not end the current round. It only marks it
					// final, so the game ends after this round's highlight.
					if (GameTimeLeftInSeconds <= 0 && IsFinalRound == false) {
						IsFinalRound = true;
						mGameStateTimestamp = gameTime.TotalGameTime;

						GimbalGameManager.Console.Push("This is the final round.");

						//this notification hides the end of round notification and confuses people, so the final round announcement is staggered with the round end highlight.
						if (PlayedTimeInSeconds > EndOfRoundDurationInSeconds) {
							mGameInstance.World.PushNotification(new Notification("This is the final round.", Utility.GetTimeSpanInSeconds(6.0f)));
						}
					}
				}
			}
		}

		/// <summary>
		/// The host also applies the round end to its own local player, since the broadcast only
		/// reaches the other machines.
		/// </summary>
		private void BroadcastRoundEnd(RoundEndData data) {
			if (mGameInstance.IsGameHost)
				mGameInstance.World.ClientPlayer.HandleRoundEnd(data);
			mGameInstance.Broadcast(new RoundEndMessage(data));
		}

		private void BroadcastGameEnd(GameEndData data) {
			if (mGameInstance.IsGameHost)
				mGameInstance.World.ClientPlayer.HandleGameEnd(data);
			mGameInstance.Broadcast(new GameEndMessage(data));
		}
		#endregion

		#region Round Restart

		///<summary>Restart the round.  You must use the same random seed as everyone else to restart the round.</summary>
		public void RestartRound(int randomSeed, bool broadcastToClients) {
			// Incremented first, so the first restart from RoundNumber 0 is announced as "Round
			// 1".
			RoundNumber += 1;

			mGameInstance.StopSounds();
			mGameInstance.World.ClearRoundAssets();

			//reset the random seed. This is just as random as a non-seeded method, but we have our own random seed so this shouldn't actually be important anymore.
			Gimbal.Utility.Random.ReSeed(randomSeed);

			//restart the new round
			mGameInstance.World.SetupRound();


			GimbalGameManager.ScreenManager.ClearNotifications();//Someone piked an end of round? This is used for clearing ticker notifications anywhere in the game.
			GimbalGameManager.ScreenManager.ClearMinorGameScreens();//Someone piked an end of round? This is used for clearing anything that the host gurantees cna be wiped like game/round ending scoreboards/messages.

			// Combat and a full round clock are set before vehicles spawn and respawns are
			// granted.
			GameState = GameState.Combat;
			RoundTimeLeftInSeconds = mGameInstance.ServerOptions.RoundDurationInMinutes * 60.0f;

			//spawn the new players
			if (mGameInstance.IsGameHost) {
				foreach (var team in mGameInstance.World.GetAllTeams()) {

					// Only the host resets teams and spawns everyone. Clients only respawn their
					// own player.
					team.Reset();


					foreach (var player in team.Players) {
						if (!player.PrimaryVehicle.IsMothership) {
							player.TempSpectate();//create a new vehicle for them, and start the insertion process
						}
					}
				}
			} else {
				//clients must create new vehicles for themselves
				mGameInstance.World.ClientPlayer.TempSpectate();
			}

			if (mGameInstance.World.ClientPlayer != null && mGameInstance.World.ClientPlayer.Team.Num == TeamNum.Spectators) {
				mGameInstance.World.SetupInitialCameraView();
			}

			// Respawns are granted after spawning, so players start the round with the full count.
			GrantRespawns();

			//set round frag count
			mGameInstance.World.TeamA.RoundFrags = 0;
			mGameInstance.World.TeamB.RoundFrags = 0;

			string roundText = "Round " + RoundNumber.ToString();
			if (mGameInstance.IsGameHost) {
				// Clients restarting on the host's message pass false, so only the host broadcasts
				// and shows the round notice.
				if (broadcastToClients) {
					mGameInstance.Broadcast(new RoundRestartMessage(new RoundRestartData(randomSeed)));
					mGameInstance.World.TeamA.PushNotification(new Notification(roundText));
					mGameInstance.World.TeamB.PushNotification(new Notification(roundText));
					mGameInstance.World.TeamSpectators.PushNotification(new Notification(roundText));
				}
			}

			GimbalGameManager.Console.Push(roundText + " Started.");
		}

		/// <summary>
		/// Carriers are skipped. Everyone else gets one more than NumRespawns, so 0 still gives one
		/// life.
		/// </summary>
		public void GrantRespawns() {
			foreach (Team team in mGameInstance.World.GetAllTeams()) {
				foreach (Player player in team.Players) {
					if (!player.PrimaryVehicle.IsMothership) {
						player.RespawnsLeft = mGameInstance.ServerOptions.NumRespawns + 1;
					}
				}
			}
		}
        #endregion

		#region TeamChange

		/// <summary>
		/// Clients only ask the host. The team actually changes when the host's broadcast comes
		/// back.
		/// </summary>
		internal void RequestTeamChange(Player player, Team newTeam) {
			if (mGameInstance.IsGameHost)
				ChangeTeam(player, newTeam);
			else
				mGameInstance.NetClient.SendMessage(new ChangeTeamMessage(new ChangeTeamData(player.PlayerID, newTeam.Num)));
		}

		internal void ChangeTeam(Player player, Team newTeam) {
			Team oldTeam = player.Team;
			// A change to the same team is a no-op, so there is no suicide or broadcast.
			if (player.Team == newTeam) return;

			//if item is a client player, switch to the new team's camera.
			if (player.IsClientPlayer && oldTeam.Num == TeamNum.Spectators && newTeam.Mothership != null) {
				mGameInstance.World.Camera.TweenToTarget(newTeam.Mothership.CoreComponent, 4.0f);
			}

			if (newTeam.Num != TeamNum.Spectators)
				player.Type = PlayerType.Contestant;

			// The host kills the player while they are still on the old team, before moving them.
			if (mGameInstance.IsGameHost)
				player.Suicide();

			// Membership and the Team field are updated together, and the respawn flags are
			// cleared for the new team.
			oldTeam.Remove(player);
			newTeam.Add(player);
			player.Team = newTeam;
			player.WaitingForRespawn = false;
			player.PlayerHasCheckedInForRespawn = false;

			if (mGameInstance.IsGameHost) {
				mGameInstance.ChatSay(new ChatMessage(player, player.Name + " changed to " + newTeam.DisplayName, MessageType.TeamColoredNotice));
				mGameInstance.Broadcast(new ChangeTeamMessage(new ChangeTeamData(player.PlayerID, newTeam.Num)));
			}
		}
		#endregion

		#region Rank Stuff

		/// <summary>
		/// Thresholds are checked from highest to lowest. Example: 3500 gives Commodore, 5999 gives
		/// Captain, and anything below 2000 gives Ensign.
		/// </summary>
		internal static PlayerRank GetRank(int money) {
			if (money >= GameLogicHandler.MaxMoneys)
				return PlayerRank.Admiral;
            else
				if (money >= GameLogicHandler.CaptainMoney)
					return PlayerRank.Captain;
				else if (money >= GameLogicHandler.CommodoreMoney)
					return PlayerRank.Commodore;
				else if (money >= GameLogicHandler.CommanderMoney)
					return PlayerRank.Commander;
				else
					return PlayerRank.Ensign;
		}

		/// <summary>
		/// Returns the money a rank starts at. Unknown ranks fall through to the Ensign starting
		/// amount of 1800.
		/// </summary>
		internal static int GetMoneyForRank(PlayerRank rank) {
			switch (rank) {
				default:
				case PlayerRank.Ensign: return GameLogicHandler.StartingMoneys;
				case PlayerRank.Commander: return GameLogicHandler.CommanderMoney;
				case PlayerRank.Commodore: return GameLogicHandler.CommodoreMoney;
				case PlayerRank.Captain: return GameLogicHandler.CaptainMoney;
				case PlayerRank.Admiral: return GameLogicHandler.MaxMoneys;
			}
		}

		internal static string GetRankDisplayName(PlayerRank rank) {
			var r = rank;
			switch (r) {
				case PlayerRank.Ensign: return "Rowdy Ensign";
				case PlayerRank.Commander: return "Righteous Commander";
				case PlayerRank.Commodore: return "Hella Commodore";
				case PlayerRank.Captain: return "Captain Of War";
				case PlayerRank.Admiral: return "Super Admiral";
				default: return "";
			}
		}

		internal static string GetRankDisplayNamePlural(PlayerRank rank) {
			var r = rank;
			switch (r) {
				case PlayerRank.Ensign: return "Rowdy Ensigns";
				case PlayerRank.Commander: return "Righteous Commanders";
				case PlayerRank.Commodore: return "Hella Commodores";
				case PlayerRank.Captain: return "Captains Of War";
				case PlayerRank.Admiral: return "Super Admirals";
				default: return "";
			}
		}
		#endregion

		#endregion
		public static TimeSpan KillNoticeDuration = Gimbal.Utility.GetTimeSpanInSeconds(6.0f);
	}
}
