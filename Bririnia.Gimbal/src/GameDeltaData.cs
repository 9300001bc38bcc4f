/*
 * Plain data holders for one state delta: a game-level header with a list of vehicles, each
 * carrying its physics state and a list of per-component changes. VehicleDeltaMessage writes and
 * reads these objects field by field.
 */
namespace Bririnia.Gimbal
{
    using Microsoft.Xna.Framework;
    using System.Collections.Generic;

    public class GameDeltaData
    {
        public int DeltaMS;
        public int DeltaSequenceNumber;
        public bool IncludesAllVehicles;

        public List<VehicleDeltaData> Vehicles;
    }

    public class VehicleDeltaData
    {
        public int VehicleID;

        public bool Alive;
        public bool IsOnInsertionVehicle;
        public bool ClearedForClipping;

        public Vector2 Position;
        public Vector2 Velocity;
        public Vector2 Acceleration;
        public float Angle;
        public float AngularVelocity;

        public List<ComponentDeltaData> ComponentData;
    }

    public class ComponentDeltaData
    {
        public int ComponentID;

        public bool FunctionA;
        public bool FunctionB;
        /// <summary>
        /// Each Has flag marks whether its matching value below is present and sent.
        /// </summary>
        public bool HasAngle;
        public bool HasTargetAngle;
        public bool HasRandomCursor;
        public bool HasHitPoints;

        public float Angle;
        public float TargetAngle;
        public int RandomCursor;
        public float HitPoints;
    }
}
