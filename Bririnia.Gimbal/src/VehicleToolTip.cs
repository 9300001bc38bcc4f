/*
 * A tooltip tied to one component of one vehicle, identified by the vehicle's GUID and the
 * component's ID. The constructor uses the component's short display name when one is set and the
 * full display name otherwise, and wraps the input mapping in a new ToolTipCommon. Clear sends
 * that common part away and removes the entry from the tooltip database under the same key pair.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Bririnia.Gimbal
{
    public class VehicleToolTip
    {
        public Guid VehicleGuid;
        public int ComponentID;
        public string ComponentName;
        public ToolTipCommon Common;

        public VehicleToolTip(Component comp, InputMapping inputMapping)
        {
            // Reads comp.OwnerVehicle directly, so the component must already belong to a vehicle.
            VehicleGuid = comp.OwnerVehicle.VehicleGuid;
            ComponentID = comp.ComponentID;
            if (!string.IsNullOrEmpty(comp.StaticData.ShortDisplayName))
            {
                ComponentName = comp.StaticData.ShortDisplayName;
            }
            else
            {
                ComponentName = comp.StaticData.DisplayName;
            }

            Common = new ToolTipCommon();
            Common.InputMapping = inputMapping;
        }

        public void Clear()
        {
            Common.SendAway();
            // Uses the same GUID and ID captured at construction, so it removes the entry for the
            // same component.
            GimbalGameManager.ToolTipDatabase.ClearToolTip(VehicleGuid, ComponentID);
        }
    }
}
