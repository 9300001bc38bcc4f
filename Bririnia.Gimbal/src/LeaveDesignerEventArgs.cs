/*
 * Carries a Guid, a Vehicle and a changed flag as EventArgs data, held in readonly fields that
 * only the constructor sets, so handlers cannot alter them.
 */
using System;

namespace Bririnia.Gimbal
{
    public sealed class LeaveDesignerEventArgs : EventArgs
    {
        public readonly Guid DoneEditingVehicleGuid;
        public readonly Vehicle DoneEditingVehicleCopy;
        public readonly bool VehicleChanged;

        /// <summary>
        /// Stores each argument without checks, so a null Vehicle is kept as given and handlers
        /// should not assume it is set.
        /// </summary>
        public LeaveDesignerEventArgs(Guid doneEditingVehicleGuid, Vehicle doneEditingVehicleCopy, bool vehicleChanged)
        {
            this.DoneEditingVehicleGuid = doneEditingVehicleGuid;
            this.DoneEditingVehicleCopy = doneEditingVehicleCopy;
            this.VehicleChanged = vehicleChanged;
        }
    }
}
