/*
 * Shared enumerations, network callback delegates, small interfaces and a ban record used across
 * the game. Enum members without explicit values are numbered from 0 in order. An alias such as
 * NotReady = Off takes the same value, and numbering continues from it. Most callbacks receive a
 * payload plus the Lidgren NetConnection it came from, while request callbacks return reply data.
 */
namespace Bririnia.Gimbal {

    public enum SensorReturnClass {
        Me,
        Enemy,
        EnemyMissile,
        Friend,
        FriendlyMissile,
    }

    public enum Justification {
        UpperLeft,
        Center,
        InnerUpperLeft,
    }

    /// <summary>
    /// NotReady and Off are the same value, 0, so a switch cannot list both as cases and ToString
    /// may return either name; Opening follows as 1.
    /// </summary>
    public enum GameScreenState {
        Off,
        NotReady = Off,
        Opening,
        Playing,
        Closing
    }

    public enum LoadingScreenState {
        Off,
        Loading,
        Complete
    }

    /// <summary>
    /// Has the same parameters as the standard EventHandler: an object sender and plain EventArgs.
    /// </summary>
    public delegate void BasicEventCallback(object sender, System.EventArgs e);

    public enum DestructionType {
        Vanish,         //< no fx at all.  The simplest type of destruction.
        BlowUp,         //< Bubble and rubble.
        Detach,         //< A piece of the ship detaches and spins off, but does not fly. 
        DetachWithTrajectory, //< A piece of the ship detaches and spins off, and flies
    }

    /// <summary>
    /// None is 0, so a zero-initialized field means no gun sight.
    /// </summary>
    public enum GunSightType {
        None,
        Dots,
        Gnats,
        Diamonds,
        Circles
    }

    /// <summary>
    /// Insignificant is 0, so a value left at its default is Insignificant.
    /// </summary>
    public enum PlayerType {
        Insignificant,

        Contestant    // Takes part in game validity.
    }

    /// <summary>
    /// Default is an alias of Pointer (0), and Grabber continues at 1.
    /// </summary>
    public enum MouseCursorImage {
        Pointer,
        Default = Pointer,
        Grabber,
        Crosshair
    }

    /// <summary>
    /// Ready is 0, so a zero-initialized phase is Ready.
    /// </summary>
    public enum BurstFirePhase {
        Ready,   //< Burst fire can commence.
        FiringA, //< Burst Fire is firing the initial burst. 
        FiringB, //< Burst Fire is firing the secondary burst. 
        Cooling  //< Burst Fire is cooling down.   
    }

    /// <summary>
    /// Chilling is 0 and is the default state.
    /// </summary>
    public enum DesignerState {
        Chilling,
        InspectingPartsBinPart,
        InspectingVehiclePart,
        DraggingPart,
        PickingLink,
    }

    /// <summary>
    /// None and NotApplicable share 0, and Bullet38mm continues at 1 up to Bison at 17. Inserting a
    /// member shifts every later value, so any numeric value stored or sent elsewhere would change
    /// meaning.
    /// </summary>
    public enum AmmoType {
        None,
        NotApplicable = None,
        Bullet38mm,
        Bullet41mm,
        Flak,
        AirBurst,
        SmallBurst,
        PacketCharge,
        Shell120mm,
        Shell50mm,
        RailShot,
        Flare,
        EnergyCharge,
        LightMissile,
        LRMissile,
        Torpedo,
        Bomb,
        Mine,
        Bison,
    }

    [System.Serializable]
    public enum GameControlsToolTipID {
        ToggleDebugMode,
        ToggleConsole,
        ToggleScope,
        ZoomIn,
        ZoomOut,
        GameChat,
        TeamChat,
        AdminChat,
        ToggleScoreboard,
        CameraMatchPosition,
        CameraMatchAngle,
        CameraStationary,
        CameraMachinima,
        Suicide,
        ScreenShot
    }

    /// <summary>
    /// Combat is 0, the default.
    /// </summary>
    public enum GameState {
        Combat,
        EndOfRound,
        EndOfGame
    }

    /// <summary>
    /// Seven states, from Off at 0 to Done at 6.
    /// </summary>
    public enum CgarviLinScreenState {
        Off,
        Opening,
        RampUp,
        Hold,
        RampDown,
        Black,
        Done
    }

    public enum GimbalTitleScreenState {
        Off,
        Opening,
        Hold,
    }


    #region Broadcast Message Types.

    /// <summary>
    /// None is 0, so a default-valued message type is the invalid one.
    /// </summary>
    public enum MessageType {
        None, //< Intentionally invalid message.
        SystemMessage,
        GameChat,
        TeamChat,
        AdminChat,
        TeamColoredNotice,
    } //< Broadcast Message Types.

    /// <summary>
    /// Every handler in this region takes the Lidgren NetConnection the message came from as its
    /// last or only parameter, apart from a trailing seq where one is present.
    /// </summary>
    public delegate void HandleSoundMessageCallback(SoundData inData, Lidgren.Network.NetConnection sender);

    /// <summary>
    /// MatchPosition is 0, the default mode.
    /// </summary>
    public enum CameraMode {
        MatchPosition, //< For Demo mode
        MatchAngle, //< For Cannon Fodder mode
        Static, //< For Machinima mode.
    }

    public delegate void HandleNotificationMessageCallback(NotificationData inData, Lidgren.Network.NetConnection sender);

    public delegate void HandleGameStateMessageCallback(GameStateData inData, Lidgren.Network.NetConnection sender);

    public delegate void HandlePersonalUpdateMessageCallback(PersonalUpdateData inData, Lidgren.Network.NetConnection sender);

    public delegate void HandleClientPlayerSyncMessageCallback(PlayerNetData inData, Lidgren.Network.NetConnection sender);

    /// <summary>
    /// Returns reply data instead of void and also takes a byte sequence number.
    /// </summary>
    public delegate ServerPlayerSyncResponseData HandleServerPlayerSyncRequestCallback(PlayerNetData inData, Lidgren.Network.NetConnection sender, byte seq);

    /// <summary>
    /// Takes only the sender and returns a list of strings.
    /// </summary>
    public delegate System.Collections.Generic.List<string> HandlePlayerListRequstCallback(Lidgren.Network.NetConnection sender);

    /// <summary>
    /// Takes the sender and a sequence number and returns player data as a list.
    /// </summary>
    public delegate System.Collections.Generic.List<PlayerNetData> HandlePlayerJoinRequestCallback(Lidgren.Network.NetConnection sender, byte seq);

    public delegate void HandleWarningMessageCallback(WarningNetData inData, Lidgren.Network.NetConnection sender);

    public delegate void HandlePlayerDropMessageCallback(PlayerDropData inData, Lidgren.Network.NetConnection sender);

    /// <summary>
    /// Like the suicide, ping, server options, full-state and team-count callbacks, this one has no
    /// payload; the sender is the whole argument list.
    /// </summary>
    public delegate void HandleShowScoreboardMessageCallback(Lidgren.Network.NetConnection sender);

    /// <summary>
    /// Receives a whole list of scoreboard entries in one call.
    /// </summary>
    public delegate void HandleScoreboardMessageCallback(System.Collections.Generic.List<ScoreboardEntryData> inData, Lidgren.Network.NetConnection sender);

    public delegate void HandleWinVehicleMessageCallback(WinVehicleData inData, Lidgren.Network.NetConnection sender);

    public delegate void HandleRespawnMessageCallback(RespawnData inData, Lidgren.Network.NetConnection sender);

    public delegate void HandleSuicideMessageCallback(Lidgren.Network.NetConnection sender);

    public delegate void HandleDestructionMessageCallback(DestructionData inData, Lidgren.Network.NetConnection sender);

    public delegate void HandleMoneyMessageCallback(MoneyData inData, Lidgren.Network.NetConnection sender);

    public delegate void HandleInputMessageCallback(InputTrio inData, Lidgren.Network.NetConnection sender);

    public delegate void HandleVehicleDeltaMessageCallback(GameDeltaData inData, Lidgren.Network.NetConnection sender);

    public delegate AuthMessageResponseData HandleAuthMessageRequestCallback(AuthMessageRequestData inData, Lidgren.Network.NetConnection sender);

    public delegate PingMessageResponseData HandlePingMessageRequestCallback(Lidgren.Network.NetConnection sender);

    public delegate void HandleChatNetMessageCallback(ChatNetMessageData inData, Lidgren.Network.NetConnection sender);

    public delegate void HandleMouseMessageCallback(MouseData inData, Lidgren.Network.NetConnection sender);

    public delegate void HandleTargetMessageCallback(TargetData inData, Lidgren.Network.NetConnection sender);

    public delegate void HandleChangeVehicleMessageCallback(ChangeVehicleData inData, Lidgren.Network.NetConnection sender);

    public delegate void HandleChangeTeamMessageCallback(ChangeTeamData inData, Lidgren.Network.NetConnection sender);

    public delegate void HandleAntiAirMessageCallback(AntiAirData inData, Lidgren.Network.NetConnection sender);

    public delegate void HandleRoundEndMessageCallback(RoundEndData inData, Lidgren.Network.NetConnection sender);

    public delegate void HandleRoundRestartMessageCallback(RoundRestartData inData, Lidgren.Network.NetConnection sender);

    public delegate void HandleGameEndMessageCallback(GameEndData inData, Lidgren.Network.NetConnection sender);

    public delegate void HandleGameRestartMessageCallback(GameRestartData inData, Lidgren.Network.NetConnection sender);

    public delegate ServerOptions HandleServerOptionsRequstCallback(Lidgren.Network.NetConnection sender);

    public delegate void HandleMissileLaunchMessageCallback(MissileLaunchData inData, Lidgren.Network.NetConnection sender);

    public delegate void HandleResupplyMessageCallback(ResupplyData inData, Lidgren.Network.NetConnection sender);

    /// <summary>
    /// Receives a list of ammo changes in each call.
    /// </summary>
    public delegate void HandleAmmoChangeMessageCallback(System.Collections.Generic.List<AmmoChangeData> inData, Lidgren.Network.NetConnection sender);

    public delegate System.Collections.Generic.List<VehicleFullStateData> HandleVehicleFullStateRequestCallback(Lidgren.Network.NetConnection sender);

    /// <summary>
    /// Request side of the vehicle dissem exchange: it takes the request and its sequence number
    /// and returns the reply data.
    /// </summary>
    public delegate VehicleDissemReplyData HandleVehicleDissemMessageRequestCallback(VehicleDissemData inData, Lidgren.Network.NetConnection sender, byte seq);

    /// <summary>
    /// Receives that same reply type together with a byte sequence number.
    /// </summary>
    public delegate void HandleVehicleDissemMessageResponseCallback(VehicleDissemReplyData inData, Lidgren.Network.NetConnection sender, byte seq);

    /// <summary>
    /// Handles the ack payload, which has no sequence number.
    /// </summary>
    public delegate void HandleVehicleDissemAckCallback(VehicleDissemAckData inData, Lidgren.Network.NetConnection sender);

    public delegate TeamNumsMessageResponseData HandleTeamNumsMessageRequestCallback(Lidgren.Network.NetConnection sender);

    #endregion

    #region Miscellanea

    public enum NotificationState {
        Clear,
        Intro,
        Showing,
        Outro,
    }

    /// <summary>
    /// Five values, 0 to 4. Each name from Recruit onward is an alias of the rank in the same
    /// position; for example, Ace equals Commodore (2). ToString on an aliased value may return
    /// either name.
    /// </summary>
    public enum PlayerRank {
        Ensign, 
        Commander,
        Commodore,
        Captain,
        Admiral,
        Recruit = Ensign,
        Rookie = Commander,
        Ace = Commodore,
        Legend = Captain,
        Hero = Admiral
    }

    /// <summary>
    /// Powers of two, so buttons can be combined bitwise; for example, LeftClick | RightClick = 3.
    /// Without a Flags attribute, ToString on such a combination gives the number.
    /// </summary>
    public enum MouseButtons {
        None = 0,
        LeftClick = 1,
        RightClick = 2,
        MiddleClick = 4,
        X1 = 8,
        X2 = 16
    }

    /// <summary>
    /// Vehicle is an alias of ActiveVehicle (0), so HugeObject is 1 and Bullet is 7.
    /// </summary>
    public enum ClippingType {
        ActiveVehicle,
        Vehicle = ActiveVehicle,
        HugeObject,
        Mothership,
        NoClip,
        Flotsam,
        InsertionChassis,
        Missile,
        Bullet
    }

    /// <summary>
    /// Unknown is 0 and the default, and the rest count up in order to Fray at 17. Adding a map
    /// anywhere but the end renumbers every map after it.
    /// </summary>
    public enum Maps {
        Unknown,
        Empty,
        Debug,
        BoxArt,

        FlightTest,

        TheEdge,
        TheEdgeMini,
        Meridian,
        MeridianMini,
        Glacier,
        GlacierMini,
        Sol,
        SolMini,
        Biome,
        BiomeMini,
        Rift,
        RiftMini,

        Fray
    }

    /// <summary>
    /// Four quadrants, 0 to 3, in reading order.
    /// </summary>
    public enum ScreenQuadrant {
        UpperLeft,
        UpperRight,
        LowerLeft,
        LowerRight
    }




    /// <summary>
    /// None is 0, so an unset binding has no type.
    /// </summary>
    public enum BindingType {
        None,
        Key,
        GamepadButton,
        MouseButton,
    }


    public enum Gender {
        Male,
        Female,
        Trans,
        Unknown,
    }
    #endregion

    /// <summary>
    /// DoInput receives keyboard, BririniaPadState and mouse state together and returns a bool.
    /// Draw receives an upperLeftCorner position as well as the SpriteBatch.
    /// </summary>
    public interface IGUIControl {
        Microsoft.Xna.Framework.Vector2 Position { get; }
        bool WantsToHogInput { get; }
        bool Hovering { get; }
        bool Hide { get; set; }
        bool GreyOut { get; set; }
        void Update(Microsoft.Xna.Framework.GameTime gameTime);
        bool DoInput(Microsoft.Xna.Framework.GameTime gameTime, Microsoft.Xna.Framework.Input.KeyboardState keyboardState, Bririnia.Gimbal.BririniaPadState bririniaPadState, Microsoft.Xna.Framework.Input.MouseState mouseState);
        void Draw(Microsoft.Xna.Framework.GameTime gameTime, Microsoft.Xna.Framework.Graphics.SpriteBatch spriteBatch, Microsoft.Xna.Framework.Vector2 upperLeftCorner);
    }

    public interface IGameObject {
        void Update(Microsoft.Xna.Framework.GameTime gameTime);
        void Draw(Microsoft.Xna.Framework.GameTime gameTime, Microsoft.Xna.Framework.Graphics.SpriteBatch spriteBatch, int iteration, bool isGlowyDraw);
        int TextureHash { get; }
        bool Alive { get; }
    }

    /// <summary>
    /// A value type with public fields. SerialNumber and ExpiresDate are nullable, so either may be
    /// absent.
    /// </summary>
    public struct Ban {
        public string Name;
        public string Reason;
        public System.DateTime TimeStamp;
        public string IP;
        public System.Nullable<uint> SerialNumber;
        public System.Nullable<System.DateTime> ExpiresDate;
    }

    /// <summary>
    /// None is 0, the default.
    /// </summary>
    public enum BanSeverity {
        None,
        Soft,
        Hard
    }


    /// <summary>
    /// Pairs writing an object to a stream with reading it back from one.
    /// </summary>
    public interface IHandSerialized {
        void HandSerialize(System.IO.Stream s);
        void HandDeserialize(System.IO.Stream s);
    };


    /// <summary>
    /// Provides an interface to font rendering components.
    /// </summary>
    public interface ITextRenderer {
        /// <summary>
        /// Both methods return a Rectangle. Draw also takes a cursor position and a cursor string.
        /// </summary>
        Microsoft.Xna.Framework.Rectangle Draw(Microsoft.Xna.Framework.Graphics.SpriteBatch spriteBatch, string text, Microsoft.Xna.Framework.Vector2 pos, int cursorPos, string cursorString);
        Microsoft.Xna.Framework.Rectangle GetDims(string text, Microsoft.Xna.Framework.Vector2 pos);
        Microsoft.Xna.Framework.Graphics.Color Color { set; get; }
    }



    /// <summary>
    /// Integer and float draws, each with a parameterless overload and a min/max overload, plus
    /// reseeding with or without an explicit seed.
    /// </summary>
    public interface IRandom {
        int Next_i();
        int Next_i(int min, int max);
        float Next_f();
        float Next_f(float min, float max);
        void ReSeed(int seed);
        void ReSeed();
    }

    /// <summary>
    /// Groups loading hints (LoadAsynchronously, LoadingScreen, LoadIsComplete), display hints
    /// (ShowsThrough, ShowsMouse), per-frame input, update and draw, a music track name, and hooks
    /// for stopping sounds and crash shutdown.
    /// </summary>
    public interface IScreen {
        void ScreenLoadContent();
        bool LoadAsynchronously { get; }
        IScreen LoadingScreen { get; }
        bool LoadIsComplete { get; }
        bool ShowsThrough { get; }
        bool ShowsMouse { get; }
        void ScreenInput(Microsoft.Xna.Framework.GameTime gameTime, Microsoft.Xna.Framework.Input.KeyboardState keyboardState, Bririnia.Gimbal.BririniaPadState bririniaPadState, Microsoft.Xna.Framework.Input.MouseState mouseState);
        void ScreenUpdate(Microsoft.Xna.Framework.GameTime gameTime);
        void ScreenWakeUpDudeYoureOn(Microsoft.Xna.Framework.GameTime gameTime);
        void ScreenDraw(Microsoft.Xna.Framework.GameTime gameTime, Microsoft.Xna.Framework.Graphics.SpriteBatch spriteBatch);
        string MusicTrackName { get; }
        void StopSounds();
        void CrashCloseEverything();
    }

    /// <summary>
    /// Ten categories, from Airframes at 0 to Magazines at 9, in declared order.
    /// </summary>
    public enum PartsCategories {
        Airframes,
        Structure,
        Propulsion,
        Weapons,
        Sensors,
        Software,
        Turrets,
        Aero,
        Armor,
        Magazines,
    }

    /// <summary>
    /// NotDeadYet is 0, the default, and the remaining states count up in declared order to
    /// OutOfRespawns at 7.
    /// </summary>
    public enum RedeployMessageState {
        NotDeadYet,
        InitialDelay,
        CheckInIn,
        CheckInHold,
        CheckInOut,
        CountDownIn,
        CountDownHold,
        OutOfRespawns,
    }
}
