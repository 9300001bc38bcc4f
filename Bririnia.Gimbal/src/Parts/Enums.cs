/*
 * Enums for part commands: spin actions, AI flight path modes and carrier configurations.
 */
namespace Bririnia.Gimbal.Parts
{
    /// <summary>
    /// What to do with a spin command.
    /// </summary>
    public enum SpinAction
    {
        StopTurn, TurnCW, TurnCCW, Cheat
    }

    public enum AIFlightPath
    {
        Hold, SlowDown, Stop,
        Escort, ToTarget, ToOvershot, ToMothership, ToWaypoint
    }

    public enum CarrierConfig
    {
        /// <summary>
        /// Empty is first with value zero, so an unassigned CarrierConfig defaults to Empty.
        /// </summary>
        Empty, Auto38mm, TwinGun, Cannon120mm, Cannon50mm, HeavyLaser, LightLaser, LightMissile, LRMissile, Flak, Packet, Rail, Shredder, MiniGun, Torpedo
    }
}
