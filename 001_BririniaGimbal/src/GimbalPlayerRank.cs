namespace Bririnia.Gimbal
{
    /// <summary>
    /// Ranks by their display names (see GameLogicHandler.GetRankDisplayName).
    /// </summary>
    public static class GimbalPlayerRank
    {
        public const PlayerRank RowdyEnsign = PlayerRank.Ensign;
    }
}
