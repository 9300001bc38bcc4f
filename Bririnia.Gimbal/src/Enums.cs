namespace Bririnia.Gimbal
{
    /// <summary>
    /// Which team a given player belongs to.
    /// </summary>
    public enum TeamNum
    {
        /// <summary>
        /// Member values are their positions, so None is zero, the default for an unset field, and
        /// Spectators comes after the six playing teams.
        /// </summary>
        None, One, Two, Three, Four, Five, Six, Spectators
    }

    /// <summary>
    /// Which attribute to use for sorting the browser's server list.
    /// </summary>
    public enum ServerListSortMode
    {
        /// <summary>
        /// Each attribute has an ascending member followed by a descending one, and Default is
        /// pinned to zero so an unset sort mode means Default.
        /// </summary>
        Default=0, NameAsc, NameDesc, PlayersAsc, PlayersDesc, HumansAsc, HumansDesc, CapAsc, CapDesc, MapAsc, MapDesc, IPAsc, IPDesc, PingAsc, PingDesc
    }

    /// <summary>
    /// Which attribute to use for coloring the player's current team.
    /// </summary>
    public enum TeamColorType
    {
        BaseColor,HUDColor,TrailStartColor,TrailEndColor,LightColor
    }

    /// <summary>
    /// How text on the UI should wrap
    /// </summary>
    public enum WrapMode
    {
        /// <summary>
        /// Text will stick to one line.
        /// </summary>
        Unbounded,
        /// <summary>
        /// Text will stick to one line and get truncated.
        /// </summary>
        WindowBound,
        /// <summary>
        /// Text will wrap onto multiple lines if it gets too wide.
        /// </summary>
        MultiLine
    }

    /// <summary>
    /// Status for soul creation/releases, vehicle spawning, and time passage.
    /// </summary>
    public enum SoulSynchState
    {
        /// <summary>
        /// Members are declared in the order the stages happen, and the letter prefixes keep that
        /// order when the names are sorted as text.
        /// </summary>
        A_NoSync, B_PlayerSyncedWithServer, C_VehicleSynced, D_PlayerSyncedWithEveryone, E_FullySynced
    }

    public enum TypeMaticMode
    {
        Ready, Holding, Turbo, Snubbed
    }

    public enum VehicleBehaviorState
    {
        /// <summary>
        /// Active is first and so is the default value of this state.
        /// </summary>
        Active, Spawning, Docking, Docked, Aligning, Hesitating, UnDocking
    }
}
