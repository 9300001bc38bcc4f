/*
 * Tracks one participant's state during a match: the vehicle it currently flies, the prototype
 * used to rebuild that vehicle, the linked Soul through which notifications, sounds and money are
 * pushed, and score counters that also feed its Team. On the host, Update notices that the vehicle
 * has died and starts a respawn wait. The player then checks in, either by pressing a key or mouse
 * button in ApplyInputs or automatically when it has no Soul. Once the elapsed wait exceeds the
 * server's respawn duration, Update calls Respawn, which builds a new vehicle from the prototype,
 * introduces it to the world and broadcasts it. Round results, game results and money wins become
 * notifications and sounds, and a money win that raises the rank also triggers a promotion. Kill
 * and death credits are taken under a per-instance lock.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

#endregion

namespace Bririnia.Gimbal
{
    /// <summary>
    /// Many members reach the world, the game instance and the camera through PrimaryVehicle
    /// without a null check, so they expect a vehicle to have been assigned first through
    /// AssignPrimaryVehicle or Respawn.
    /// </summary>
    public sealed class Player
    {
        string mName;

        Vehicle mPrimaryVehicle;
        /// <summary>
        /// Blueprint that Respawn duplicates for every new vehicle; for bots its Price also decides
        /// Rank, so it must be set before either is used.
        /// </summary>
        Vehicle mRespawnPrototype;
        /// <summary>
        /// May be null; every push helper and Bojangles check for that, and on the host a soulless
        /// player is checked in for respawn automatically.
        /// </summary>
        Soul mSoul;

        /// <summary>
        /// Starts at 0 in both constructors and is decremented by each Respawn; check-in and
        /// automatic respawn require it to be above 0, and IsEliminated treats 0 or less as out of
        /// lives.
        /// </summary>
        int mRespawnsLeft;
        int mFrags;
        int mDeaths;
        int mMoney;


        Team mTeam;
        Gender mGender;


        PlayerType mPlayerType;

        /// <summary>
        /// Taken only by CreditKillPoints and CreditDeathPoints; the Frags and Deaths setters and
        /// ResetScore write the same fields without it.
        /// </summary>
        private object mInstanceLock = new object();
        /// <summary>
        /// Cleared by Update on the frame a death is first seen. ApplyInputs then ignores all input
        /// until a frame with no key or button down, so a key still held from combat cannot count
        /// as the respawn check-in straight away.
        /// </summary>
        private bool mReadyForInput = true;

        /// <summary>
        /// Links the soul in both directions through AssignSoul, which dereferences soul, so this
        /// overload needs a non-null soul; RespawnsLeft is left at its default of 0.
        /// </summary>
        public Player(Team team, Soul soul)
        {
            mName = WildNamer.GetRandomName();

            AssignSoul(soul);
            
            mTeam = team;
            mFrags = 0;
            mDeaths = 0;
            mMoney = 0;

            OutstandingVehicleTransfers = new List<VehicleTransfer>();
            
        }

        /// <summary>
        /// Leaves Soul null until LinkSoul, AssignSoul or the Soul setter supplies one; until then
        /// every Push helper silently does nothing.
        /// </summary>
        public Player(Team team)
        {
            mName = WildNamer.GetRandomName();
            mTeam = team;
            mFrags = 0;
            mDeaths = 0;
            mMoney = 0;

            OutstandingVehicleTransfers = new List<VehicleTransfer>();
        }

        /// <summary>
        /// The setter updates only this side of the link; LinkSoul and AssignSoul also point the
        /// soul back at this player.
        /// </summary>
        public Soul Soul
        {
            get { return mSoul; }
            set { mSoul = value; }
        }
        public bool IsBot { get; set; }

        public bool IsDemo { get; set; }

        public void LinkSoul(Soul soul)
        {
            mSoul = soul;
            mSoul.Player = this;
        }

        public Team Team
        {
            get { return mTeam; }
            set { mTeam = value; }
        }

        public Gender Gender
        {
            get { return mGender; }
            set { mGender = value; }
        }
        public int Frags
        {
            get { return mFrags; }
            set { mFrags = value; }
        }

        public int RespawnsLeft
        {
            get { return mRespawnsLeft; }
            set { mRespawnsLeft = value; }
        }

        public int Deaths
        {
            get { return mDeaths; }
            set { mDeaths = value; }
        }
        
        public float Condition { get; set; }

        public int BonusCount { get; set; }

        public int PingInMS { get; set; }
        /// <summary>
        /// True only for a Contestant whose vehicle exists and is dead, and who either has no
        /// respawns left or is in a game that is not in Combat. For example, a dead contestant with
        /// RespawnsLeft 2 is not eliminated during Combat but becomes eliminated once the state
        /// leaves Combat. A player with no vehicle is never eliminated.
        /// </summary>
        public bool IsEliminated
        {
            get 
            { 
                return (this.Type == PlayerType.Contestant && (this.PrimaryVehicle != null && !this.PrimaryVehicle.Alive && (this.RespawnsLeft <= 0 || !
                    (this.PrimaryVehicle.World.GimbalGameInstance.GameLogicHandler.GameState == GameState.Combat)))); 
            
            }
        }
        public bool IsSpectating
        {
            get 
            {
                return (this.Team.Num == TeamNum.Spectators || this.IsEliminated);
            }
        }
        public bool IsOnSpectatorTeam
        {
            get
            {
                return (this.Team.Num == TeamNum.Spectators);
            }
        }
        /// <summary>
        /// Any connection status other than Disconnected counts here, so a connection that is still
        /// being set up already passes this check.
        /// </summary>
        public bool ConnectionIsReady
        {
            get 
            {
                return (this.Soul != null && this.Soul.Connection != null && !(this.Soul.Connection.Status == Lidgren.Network.NetConnectionStatus.Disconnected)); 
            }
        }

        /// <summary>
        /// Stricter than ConnectionIsReady: the soul must be fully synced and the status exactly
        /// Connected; Respawn and WinVehicle use it before sending directly to this player's
        /// connection.
        /// </summary>
        public bool ConnectionIsReadyForStream
        {
            get
            {
                return (this.Soul != null && this.Soul.SyncState == SoulSynchState.E_FullySynced && this.Soul.Connection != null && this.Soul.Connection.Status == Lidgren.Network.NetConnectionStatus.Connected);
            }
        }


        public string Name
        {
            get { return mName; }
            set { mName = value; }
        }

        public int PlayerID { get; set; }

        public Vehicle PrimaryVehicle
        {
            get
            {
                return this.mPrimaryVehicle;
            }
        }
        public Vehicle RespawnPrototype
        {
            get { return mRespawnPrototype; }
            set { mRespawnPrototype = value; }
        }

        public Guid RespawnPrototypeGuid { get; set; }

        /// <summary>
        /// False while there is no vehicle or world, so camera, sound and tooltip work in Respawn,
        /// TempSpectate and WinMoney is skipped for a player without a vehicle.
        /// </summary>
        public bool IsClientPlayer
        {
            get
            {
                return (PrimaryVehicle != null && PrimaryVehicle.World != null && this == PrimaryVehicle.World.ClientPlayer);
            }
        }

        public PlayerType Type
        {
            get { return mPlayerType; }
            set { mPlayerType = value; }
        }

        public int Money
        {
            get { return mMoney; }
            set { mMoney = value; }
        }

        /// <summary>
        /// Rescales a money amount from the 1800 to 6000 range onto 0 to 1 through Utility.ReRange;
        /// MoneyProgress and VehicleProgress share it, so both use the same scale.
        /// </summary>
        public static float GetProgress(int money)
        {
            return Utility.ReRange(money, 1800, 6000, 0f, 1f);
        }

        public float MoneyProgress
        {
            get
            {
                return GetProgress(this.mMoney);
            }
        }

        /// <summary>
        /// Needs a non-null PrimaryVehicle, because it reads the vehicle's Price directly.
        /// </summary>
        public float VehicleProgress
        {
            get
            {
                return GetProgress(this.PrimaryVehicle.Price);
            }
        }
        /// <summary>
        /// Bots are ranked by the price of their respawn prototype and human players by their
        /// money, so the two kinds of player are measured on different figures.
        /// </summary>
        public PlayerRank Rank
        {
            get
            {
                if (this.IsBot)
                {
                    return GameLogicHandler.GetRank(this.mRespawnPrototype.Price);
                }
                else
                {
                    return GameLogicHandler.GetRank(this.Money);
                }
            }
        }

        /// <summary>
        /// Personal frags change by any amount, including a negative one. The team is credited only
        /// for Contestants and only for positive counts, so a call with -1 lowers this player's
        /// frags and leaves the team total unchanged.
        /// </summary>
        internal void CreditKillPoints(int numKills)
        {
            lock (mInstanceLock)
            {
                this.mFrags += numKills;

                if (mPlayerType == PlayerType.Contestant && numKills > 0)
                {
                    mTeam.CreditFrags(numKills);
                }
            }
        }
        internal void CreditDeathPoints(int numDeaths)
        {
            lock (mInstanceLock)
            {
                this.mDeaths += numDeaths;
            }
        }
        /// <summary>
        /// Dereferences soul to set its Player, so a null soul throws here.
        /// </summary>
        internal void AssignSoul(Soul soul)
        {
            this.Soul = soul;
            soul.Player = this;
        }


        public bool WaitingForRespawn {get;set;}
        public bool PlayerHasCheckedInForRespawn { get; set; }
        /// <summary>
        /// Despite the name this holds the time elapsed since the wait began, not a start time:
        /// Update resets it to zero on death and adds each frame's elapsed time while
        /// WaitingForRespawn is set.
        /// </summary>
        public TimeSpan RespawnWaitStartTimer { get; set; }
        /// <summary>
        /// Configured respawn duration minus elapsed wait. It goes negative while a player who has
        /// not checked in keeps waiting: with a 5 s duration and 7 s elapsed it returns -2 s. It is
        /// zero whenever no wait is running.
        /// </summary>
        public TimeSpan TimeTillRespawn
        {
            get
            {
                if (WaitingForRespawn)
                {
                    return (Utility.GetTimeSpanInSeconds(GimbalGameManager.GimbalInstance.ServerOptions.RespawnDurationInSeconds) - RespawnWaitStartTimer);
                }
                return new TimeSpan(0);
            }
        }

        public bool PlayerHasBeenIssuedBoundsWarning { get; set; }

        /// <summary>
        /// One-shot latch: the flag is set even when there is no Soul to warn, and only
        /// ResetBoundsWarning re-arms it, so repeated calls while staying in the area produce a
        /// single message and sound.
        /// </summary>
        public void CheckAndIssueBoundsWarning()
        {
            if (!PlayerHasBeenIssuedBoundsWarning)
            {
                PlayerHasBeenIssuedBoundsWarning = true;

                if (this.Soul != null)
                {
                    this.Soul.PushWarningNotification(new WarningMessage("Entering No-Fly Area", Utility.TempGameTime));
                    this.Soul.PushSound("entering_no_fly_area", 0);
                }
            }
        }

        public void ResetBoundsWarning()
        {
            this.PlayerHasBeenIssuedBoundsWarning = false;
        }
        /// <summary>
        /// Has two jobs: it forwards input to a living vehicle that is not riding an insertion
        /// vehicle, and on the host it turns any key or mouse-button press into the respawn
        /// check-in. While mReadyForInput is false, it only waits for every key to be released.
        /// </summary>
        public void ApplyInputs(KeyboardState keyboardState, BririniaPadState bririniaPadState, Vector2 mouseWorldPos, MouseState mouseState)
        {
            if (mReadyForInput)
            {
                if (this.mPrimaryVehicle != null && this.mPrimaryVehicle.Alive && !mPrimaryVehicle.IsOnInsertionVehicle)
                {
                    mPrimaryVehicle.ApplyInputs(keyboardState, bririniaPadState, mouseWorldPos, mouseState);
                }

                // This condition dereferences PrimaryVehicle and its World without a null check,
                // even though the block above guards against a null vehicle.
                if (this.PrimaryVehicle.World.GimbalGameInstance != null
                    && (this.PrimaryVehicle.World.GimbalGameInstance.IsGameHost
                    && this.RespawnsLeft > 0
                    && this.PrimaryVehicle.World.GimbalGameInstance.GameLogicHandler.GameState == GameState.Combat
                    && !this.IsSpectating
                    && this.WaitingForRespawn
                    && !this.PlayerHasCheckedInForRespawn
                    && !GimbalGameManager.ClientOptions.InputMappings.ToggleScoreboard.IsBeingTriggeredByInput(keyboardState, bririniaPadState, mouseState)
                    && (Utility.GetPressedKeys(keyboardState).Count > 0
                    || BririniaMouse.IsMouseButtonDown(mouseState, MouseButtons.LeftClick)
                    || BririniaMouse.IsMouseButtonDown(mouseState, MouseButtons.RightClick))))
                {
                    this.PlayerHasCheckedInForRespawn = true;
                }
            }
            else
            {
                // Re-arms input only on a frame where nothing at all is held down; see
                // mReadyForInput.
                if (Utility.IsNoDownKeysAtAll(keyboardState, mouseState))
                {
                    mReadyForInput = true;
                }
            }
        }
        /// <summary>
        /// On the host this runs a small respawn state machine: alive, then waiting and not checked
        /// in once death is seen, then checked in, then Respawn once the elapsed wait is strictly
        /// greater than the configured duration. The wait timer, chat and Condition update run on
        /// every instance, host or not.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            if (this.PrimaryVehicle.World.IsGameHost)
            {
                if (!this.PrimaryVehicle.Alive && !WaitingForRespawn)
                {
                    WaitingForRespawn = true;
                    // Restarting the timer here, before it is advanced further down, means the
                    // frame that detects death already counts that frame's elapsed time.
                    RespawnWaitStartTimer = new TimeSpan(0);

                    PlayerHasCheckedInForRespawn = false;
                    mReadyForInput = false;
                    // A player without a Soul has no one to press a key, so during Combat, when
                    // the vehicle is not a mothership and lives remain, the check-in is granted
                    // immediately.
                    if (mSoul == null && this.PrimaryVehicle.World.GimbalGameInstance.GameLogicHandler.GameState == GameState.Combat && !this.mPrimaryVehicle.IsMothership && RespawnsLeft > 0) // kind of a hack - if player soul is gone, respawn that sucker right away
                    {
                        PlayerHasCheckedInForRespawn = true;
                    }
                }
                else if (this.WaitingForRespawn && this.PlayerHasCheckedInForRespawn && this.RespawnWaitStartTimer > Utility.GetTimeSpanInSeconds(GimbalGameManager.GimbalInstance.ServerOptions.RespawnDurationInSeconds))
                {

                    // In a FlightTestWorld only the local client's player is respawned, so other
                    // players there stay dead.
                    if (this.PrimaryVehicle.World is FlightTestWorld)
                    {
                        if (this.IsClientPlayer)
                        {
                            Respawn();
                        }
                    }
                    else
                    {
                        Respawn();
                    }
                }

            }
            // Keeps counting after the duration has passed, which is why TimeTillRespawn can
            // become negative.
            if (this.WaitingForRespawn)
            {
                this.RespawnWaitStartTimer += gameTime.ElapsedGameTime;
            }

            if (Bojangles)
            {
                // The value passed to Chance scales with frame time as elapsed seconds divided by
                // 4, for example 1/240 at 60 frames per second, so the rate does not depend on
                // frame rate.
                if (Utility.Chance((float)(gameTime.ElapsedGameTime.TotalSeconds * 1f / 4f)))
                {
                    PrimaryVehicle.World.GimbalGameInstance.ChatSay(new ChatMessage(this, WildNamer.GetEmbarassingComment(), MessageType.GameChat));
                }
            }

            // Refreshed on every Update, so Condition lags the vehicle's real health by at most
            // one frame.
            Condition = PrimaryVehicle.GetHealthStatus();
        }

        /// <summary>
        /// Moves the vehicle to the origin, removes it through VanishVehicle and clears both
        /// respawn flags. For the local player it also resets the camera and fades in, then aims
        /// the camera at the team's mothership, or at the origin when the team has none.
        /// </summary>
        public void TempSpectate()
        {
            PrimaryVehicle.CoreComponent.Physics.Position = Vector2.Zero;
            PrimaryVehicle.World.VanishVehicle(PrimaryVehicle);
            WaitingForRespawn = false;
            PlayerHasCheckedInForRespawn = false;

            if (IsClientPlayer)
            {
                PrimaryVehicle.World.Camera.Target = null;
                PrimaryVehicle.World.Camera.ResetCam();
                PrimaryVehicle.World.Camera.ForceZoom(1.2f);

                PrimaryVehicle.World.GimbalGameInstance.InitiateOpeningFadeIn();

                if (this.Team.Mothership != null)
                {
                    PrimaryVehicle.World.Camera.Target = this.Team.Mothership.CoreComponent;
                }
                else
                {
                    PrimaryVehicle.World.Camera.Physics.Position = Vector2.Zero;
                   
                }
            }
        }

        /// <summary>
        /// The world is captured before mPrimaryVehicle is replaced, because everything after the
        /// swap that goes through PrimaryVehicle reaches the new vehicle instead. The new vehicle
        /// is made the primary vehicle before IntroduceNewVehicle, and IsClientPlayer is evaluated
        /// only after the introduction.
        /// </summary>
        public void Respawn()
        {
            // Decrements without a lower bound; the callers in Update and ApplyInputs are what
            // require RespawnsLeft to be above 0 beforehand.
            this.RespawnsLeft -= 1;
            World world = PrimaryVehicle.World;

            WaitingForRespawn = false;
            PlayerHasCheckedInForRespawn = false;

            Vehicle newVehicle = this.RespawnPrototype.DuplicateMeFromBluePrints(true);

            newVehicle.SolidifyRepairPrototype();

            newVehicle.OwnerPlayer = this;

            mPrimaryVehicle = newVehicle;

            world.IntroduceNewVehicle(newVehicle, true);

            if (IsClientPlayer)
            {
                world.Camera.Target = newVehicle.CoreComponent;
                world.Camera.ResetCam();
                world.Camera.ForceZoom(1.2f);
                world.Camera.SetMode(GimbalGameManager.ClientOptions.CameraMode);
                GimbalGameManager.GimbalInstance.ToolTipOverlay.RefreshToolTips(this.PrimaryVehicle);

                GimbalGameManager.GimbalInstance.InitiateOpeningFadeIn();
            }


            world.SetupPlayerVehicle(newVehicle);

            // Only the host announces the respawn. The broadcast carries the new vehicle's world
            // id, the player id and its position, velocity and angle, plus the carrier id when the
            // vehicle starts on an insertion vehicle. A stream-ready player also gets a personal
            // update with the cleared respawn flags and the new RespawnsLeft.
            if (newVehicle.World.GimbalGameInstance.IsGameHost)
            {
                RespawnData respawndata = new RespawnData();
                respawndata.VehicleID = newVehicle.VehicleWorldID;
                respawndata.PlayerID = this.PlayerID;
                respawndata.Position = newVehicle.CoreComponent.Physics.Position;
                respawndata.Velocity = newVehicle.CoreComponent.Physics.Velocity;
                respawndata.Angle = newVehicle.CoreComponent.Physics.Angle;
                respawndata.IsOnInsertionVehicle = newVehicle.IsOnInsertionVehicle;
                if (newVehicle.IsOnInsertionVehicle)
                {
                    respawndata.InsertionVehicleID = newVehicle.InsertionVehicleController.OwnerVehicle.VehicleWorldID;
                }
                respawndata.IsPlayer = true;

                newVehicle.World.GimbalGameInstance.Broadcast(new RespawnMessage(respawndata));
                if (this.ConnectionIsReadyForStream)
                {
                    newVehicle.World.GimbalGameInstance.NetServer.SendMessage(new PersonalUpdateMessage(new PersonalUpdateData(this.RespawnWaitStartTimer, this.PlayerHasCheckedInForRespawn, this.WaitingForRespawn, this.RespawnsLeft)), this.Soul.Connection);
                }
            }


        }

        /// <summary>
        /// Plays one clip per team 3.5 s later; Spectators, None and any other value fall through
        /// to the default and play nothing.
        /// </summary>
        internal void PlayTeamWinSound(TeamNum winner)
        {
            float delay = 3.5f;
            switch (winner)
            {
                case TeamNum.One:
                    GimbalGameManager.SoundManager.PlayLater("clan_madness_wins", delay);

                    break;

                case TeamNum.Two:
                    GimbalGameManager.SoundManager.PlayLater("terror_guild_wins", delay);
                    break;

                case TeamNum.Three:
                    GimbalGameManager.SoundManager.PlayLater("brutality_alliance_wins", delay);
                    break;

                case TeamNum.Four:
                    GimbalGameManager.SoundManager.PlayLater("cult_of_ro_wins", delay);
                    break;

                case TeamNum.Five:
                    GimbalGameManager.SoundManager.PlayLater("beast_axis_wins", delay);
                    break;

                case TeamNum.Six:
                    GimbalGameManager.SoundManager.PlayLater("stone_legion_wins", delay);
                    break;
                default:
                    // do nothing
                    break;        
            }
        }
        /// <summary>
        /// Each Push helper drops the item silently when there is no Soul, so soulless players
        /// never receive these.
        /// </summary>
        internal void PushNotification(Notification notification)
        {
            if (this.Soul != null)
            {
                Soul.PushNotification(notification);
            }
        }
        internal void PushWarningNotification(WarningMessage message)
        {
            if (this.Soul != null)
            {
                Soul.PushWarningNotification(message);
            }
        }
        internal void PushSound(string soundName, float delayInSeconds)
        {
            if (this.Soul != null)
            {
                this.Soul.PushSound(soundName, delayInSeconds);
            }
        }

        internal void PushMoney(int amount)
        {
            if (this.Soul != null)
            {
                this.Soul.PushMoney(amount);
            }
        }
        /// <summary>
        /// Draws return early with their own message and sound. When Winners is None nothing
        /// happens at all. Otherwise the message is chosen by the player's view (won, spectating or
        /// lost) and by the kind of win: frag count on timeout, elimination, or a destroyed
        /// carrier. Spectators get no objective sound, and everyone then hears the winning team's
        /// clip at 3.5 s after the 0.5 s objective sound.
        /// </summary>
        internal void HandleRoundEnd(RoundEndData data)
        {
            float delay = 0.5f;
            if (data.Draw)
            {
                PushNotification(new Notification("Round DRAW.  Immense failure achieved.", GameLogicHandler.KillNoticeDuration));
                GimbalGameManager.SoundManager.PlayLater("round_draw", delay);
                return;
            }
            if (data.Winners != TeamNum.None)
            {
                if (data.Winners == Team.Num)
                {
                    if (data.WonByTimeout)
                    {
                        this.PushNotification(new Notification("Objective Achieved:  Your team won the round by frag count!", GameLogicHandler.KillNoticeDuration));
                        GimbalGameManager.SoundManager.PlayLater("objective_achieved", delay);
                    }
                    else if (data.Elimination)
                    {
                        this.PushNotification(new Notification("Objective Achieved:  You eliminated the enemy!", GameLogicHandler.KillNoticeDuration));
                        GimbalGameManager.SoundManager.PlayLater("objective_achieved", delay);
                    }
                    else
                    {
                        this.PushNotification(new Notification("Objective Achieved:  Enemy Carrier Destroyed", GameLogicHandler.KillNoticeDuration));
                        GimbalGameManager.SoundManager.PlayLater("enemy_carrier_destroyed", delay);
                    }
                }
                else if (this.Team.Num == TeamNum.Spectators)
                {
                    if (data.WonByTimeout)
                    {
                        this.PushNotification(new Notification(Team.GetDisplayName(data.Winners) + " won the round by frag count!", GameLogicHandler.KillNoticeDuration));
                    }
                    else if (data.Elimination)
                    {
                        this.PushNotification(new Notification(Team.GetDisplayName(data.Winners) + " eliminated the enemy!", GameLogicHandler.KillNoticeDuration));
                    }
                    else
                    {
                        this.PushNotification(new Notification(Team.GetDisplayName(data.Winners) + " Achieved Objective:  Enemy Carrier Destroyed", GameLogicHandler.KillNoticeDuration));
                    }
                }
                else
                {
                    if (data.WonByTimeout)
                    {
                        this.PushNotification(new Notification("Objective Failed:  Your team lost the round by frag count.", GameLogicHandler.KillNoticeDuration));
                        GimbalGameManager.SoundManager.PlayLater("objective_failed", delay);
                    }
                    else if (data.Elimination)
                    {
                        this.PushNotification(new Notification("Objective Failed:  Your team was eliminated.", GameLogicHandler.KillNoticeDuration));
                        GimbalGameManager.SoundManager.PlayLater("objective_failed", delay);
                    }
                    else
                    {
                        this.PushNotification(new Notification("Objective Failed:  Carrier Lost.", GameLogicHandler.KillNoticeDuration));
                        GimbalGameManager.SoundManager.PlayLater("carrier_lost", delay);
                    }

                }
                this.PlayTeamWinSound(data.Winners);
            }
        }

        /// <summary>
        /// Follows the same branching as HandleRoundEnd with a 1 s delay, but without the win-type
        /// distinction; the "game" clip and the team clip play for every viewpoint, spectators
        /// included.
        /// </summary>
        internal void HandleGameEnd(GameEndData data)
        {
            float delay = 1;
            if (data.Draw)
            {
                PushNotification(new Notification("Game Outcome:  Draw", GameLogicHandler.KillNoticeDuration));
                GimbalGameManager.SoundManager.PlayLater("game_draw", delay);
                return;
            }
            if (data.Winners != TeamNum.None)
            {
                if (data.Winners == Team.Num)
                {
                    this.PushNotification(new Notification("You won the game!  May this fleet endure.", GameLogicHandler.KillNoticeDuration));
                }
                else if (this.Team.Num == TeamNum.Spectators)
                {
                    this.PushNotification(new Notification(Team.GetDisplayName(data.Winners) + " WON the game!", GameLogicHandler.KillNoticeDuration));
                }
                else
                {
                    this.PushNotification(new Notification("You lost the game.  Good luck in the next epic war...", GameLogicHandler.KillNoticeDuration));
                }
                GimbalGameManager.SoundManager.PlayLater("game", delay);
                this.PlayTeamWinSound(data.Winners);
            }
        }

        /// <summary>
        /// The local player's win is handled in place. A remote player is sent a message only when
        /// ConnectionIsReadyForStream is true, so a win for a player that is not yet synced is
        /// dropped.
        /// </summary>
        internal void WinVehicle(Guid vehicleGuid)
        {
            WinVehicleData data = new WinVehicleData(vehicleGuid);
            if (IsClientPlayer)
            {
                GimbalGameManager.GimbalInstance.HandleWinVehicle(data, null);
            }
            else
            {
                if (this.ConnectionIsReadyForStream)
                {
                    GimbalGameManager.GimbalInstance.NetServer.SendMessage(new WinVehicleMessage(data), this.Soul.Connection);
                }
            }
        }

        /// <summary>
        /// Money is clamped to 1800 to 2000 after the amount is added. For example, 1950 plus 100
        /// stores 2000 with a gain of 50, and a fresh player at 0 winning 100 jumps to 1800. Only
        /// the local player saves it to ClientOptions. On the host, a remote player's soul is sent
        /// the raw amount, not the clamped gain.
        /// </summary>
        internal void WinMoney(int amount)
        {
            if (this.PrimaryVehicle.World is FlightTestWorld)
            {
                return;
            }
            int preMoney = this.Money;
            PlayerRank preRank = GameLogicHandler.GetRank(preMoney);


            int newMoney = preMoney;
            newMoney += amount;
            newMoney = Utility.Clamp(newMoney, 1800, 2000);

            this.Money = newMoney;

            int plus = newMoney - preMoney;

            if (IsClientPlayer)
            {

                GimbalGameManager.SoundManager.Play("win");
                if (plus > 0)
                {
                    GimbalGameManager.GimbalInstance.PushMoneyNotification(new BonusMessage(plus, Utility.TempGameTime));
                    GimbalGameManager.ClientOptions.Money = newMoney;
                    ClientOptions.SaveAsync(GimbalGameManager.ClientOptions);
                    // Because a later win at the cap yields a gain of 0, this dialog appears only
                    // on the win that first reaches 2000.
                    if (newMoney == 2000)
                    {
                        GimbalGameManager.ScreenManager.PushScreen(new Dialog("You have reached the budget cap for the Demo version of Gimbal.\n\nFor jumboer ships, upgrade to full blown Gimbal."));
                    }
                }
            }

            PlayerRank postRank = GameLogicHandler.GetRank(newMoney);

            // Ranks are compared on money before and after the clamp. On the host a promotion
            // awards another 100 through a nested call, which runs the same comparison for that
            // extra 100 and, for a remote player, forwards it to the soul separately.
            if (postRank > preRank)
            {
                if (this.PrimaryVehicle.World.IsGameHost)
                {
                    this.WinMoney(100); // bonus inside a bonus            
                }
                
                if (IsClientPlayer)
                {
                    GimbalGameManager.SoundManager.Play("levelup");

                    switch (postRank)
                    {
                        case PlayerRank.Commander:
                            GimbalGameManager.SoundManager.PlayLater("congradulations_righteous_commander", 2.0f);
                            break;
                        case PlayerRank.Commodore:
                            GimbalGameManager.SoundManager.PlayLater("congradulations_hella_commodore", 2.0f);
                            break;
                        case PlayerRank.Captain:
                            GimbalGameManager.SoundManager.PlayLater("congradulations_captain_of_war", 2.0f);
                            break;
                        case PlayerRank.Admiral:
                            GimbalGameManager.SoundManager.PlayLater("congradulations_super_admiral", 2.0f);
                            break;
                        default:
                            // do nothing
                            break;
                    
                    }

                    GimbalGameManager.ScreenManager.PushNotification(new Notification
                    (
                        "You have advanced rank to " + GameLogicHandler.GetRankDisplayName(postRank) + "!",
                        Utility.GetTimeSpanInSeconds(10),
                        postRank
                    ));
                }
            }

            if (!IsClientPlayer && GimbalGameManager.GimbalInstance.IsGameHost && this.Soul != null)
            {
                this.Soul.PushMoney(amount);
            }
        }

        /// <summary>
        /// Applies float.MaxValue damage to the core component with this player as the source, so
        /// the death is credited to this player; it does nothing when the vehicle is already dead.
        /// </summary>
        internal void Suicide()
        {
            if (PrimaryVehicle.Alive)
            {
                PrimaryVehicle.CoreComponent.TryDoDamage(float.MaxValue, this, PrimaryVehicle.CoreComponent.AbsolutePosition, null, false);
            }
        }

        /// <summary>
        /// Sets the link in both directions, so the vehicle's OwnerPlayer and this player's
        /// PrimaryVehicle agree.
        /// </summary>
        internal void AssignPrimaryVehicle(Vehicle newVehicle)
        {
            mPrimaryVehicle = newVehicle;
            newVehicle.OwnerPlayer = this;
        }

        public override string ToString()
        {
            if (this.PrimaryVehicle != null)
            {
                return string.Format("{0} [{1}] [{2}]", this.Name, this.PlayerID, this.PrimaryVehicle.CoreComponent.DisplayName);
            }
            else
            {
                return string.Format("{0} [{1}] [No Vehicle]", this.Name, this.PlayerID);
            }
        }
        public List<VehicleTransfer> OutstandingVehicleTransfers{get;set;}

        /// <summary>
        /// Matches on both the source player and the vehicle guid and returns the first entry
        /// found, or the default value when none matches.
        /// </summary>
        public VehicleTransfer GetOutstandingTransfer(Player player, Guid vehicleGuid)
        {
            return OutstandingVehicleTransfers.Find(item => item.SourcePlayer == player && item.VehicleGuid == vehicleGuid);
        }

        public bool Bojangles
        {
            get
            {
                if (this.Soul == null)
                {
                    return false;
                }
                else
                {
                    return this.Soul.Bojangles;
                }
            }
        }

        public bool IsTyping { get; set; }

        public bool HasChattedRecently { get; set; }

        public bool IsBuilding{get;set;}

        /// <summary>
        /// Loads a star texture through Utility.LoadTexture on every call. Ensign and any unlisted
        /// rank both get the "empty" texture.
        /// </summary>
        public static Texture2D GetRankStarTexture(PlayerRank rank)
        {
             switch (rank)
                {
                    case PlayerRank.Ensign:
                        return Utility.LoadTexture("empty");

                    case PlayerRank.Commander:
                        return Utility.LoadTexture("star1s");

                    case PlayerRank.Commodore:
                        return Utility.LoadTexture("star2s");

                    case PlayerRank.Captain:
                        return Utility.LoadTexture("star3s");

                    case PlayerRank.Admiral:
                        return Utility.LoadTexture("star4s");
                    default:
                        return Utility.LoadTexture("empty");
                }
        }

        /// <summary>
        /// Clears only frags and deaths; money, respawns, the team's frag total and the respawn
        /// state are untouched, and the instance lock is not taken.
        /// </summary>
        public void ResetScore()
        {

            this.Frags = 0;
            this.Deaths = 0;

        }

    }
}
