namespace Bririnia.Gimbal
{
    /// <summary>
    /// Net channels the messages are sent on.
    /// </summary>
    public enum BririniaChannels
    {
        Main = 0,
    }
}
