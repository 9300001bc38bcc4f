/*
 * Packs a vehicle and its component tree into a Lidgren message and rebuilds a vehicle from it on
 * receipt. The writer emits a few vehicle-wide fields, then walks the tree depth first from the
 * core component; the reader consumes the same fields in the same order and rebuilds the tree
 * recursively. Component types travel as one-byte IDs from a type table and are recreated by
 * reflection, so both ends need the same table.
 */
using System;
using System.Reflection;
using Bririnia.Gimbal.Parts;
using Lidgren.Network;
using Lidgren.Network.Xna;
using Microsoft.Xna.Framework;

namespace Bririnia.Gimbal
{
    public static class NetworkVehicleSerializer
    {
        /// <summary>
        /// Maps each type in the Parts namespace to an integer ID; writer and reader both look
        /// types up here, so every peer must produce the same IDs for the same types.
        /// </summary>
        static TypeIndex ComponentTypesIndex = new TypeIndex("Bririnia.Gimbal.Parts");
        static Assembly ThisAssembly = Assembly.GetExecutingAssembly();


        public static void SerializeVehicle(Vehicle vehicle, NetOutgoingMessage msg)
        {
            msg.Write(vehicle.ClearedForClipping);
            // Byte-aligns the stream after the one-bit boolean; DeserializeVehicle skips pad bits
            // at the same point, otherwise every later field would be read off by bits.
            msg.WritePadBits();

            msg.Write((byte)vehicle.ClippingType);

            msg.Write(vehicle.TotalHitpoints);

            SerializeComponentRecursive(vehicle.CoreComponent, msg, 1);
        }
        public static Vehicle DeserializeVehicle(NetIncomingMessage msg, int id)
        {
            // The constructor arguments are placeholders: clipping type, hitpoints and the core
            // component are all replaced from the stream below.
            var vehicle = new Vehicle("Deserialized", null, ClippingType.ActiveVehicle);

            vehicle.ClearedForClipping = msg.ReadBoolean();
            msg.SkipPadBits();

            vehicle.ClippingType = (ClippingType)msg.ReadByte();

            vehicle.TotalHitpoints = msg.ReadFloat();

            vehicle.AssignCoreComponent(DeserializeComponentRecursive(msg, 1), false);
            vehicle.HUDOuterBounds = vehicle.CoreComponent.BoundingRectangle;
            return vehicle;
        }

        static void SerializeComponentRecursive(Component comp, NetOutgoingMessage msg, int depth)
        {
            // Record layout, in order: type ID, component ID, position, half-precision X and Y
            // velocity, angle, angular velocity, hitpoints, child count, then each child's full
            // record; the two IDs and the count are sent as bytes, so they must fit in 0–255.
            byte typeID = (byte)GetTypeIDFromComponent(comp);
            msg.Write(typeID);

            // Write ComponentID
            // We'll need this when we create composite vehicles later that may break cores (like weapons)
            msg.Write((byte)comp.ComponentID);

            // Position is reported from the center, so we must adjust it here and later
            // so that physics will always align with the other clients
            var truePos = comp.Physics.Position + comp.Physics.CoMAdjustment;
            DataJew.WriteAccuratePosition(msg, truePos);

            msg.WriteHalfPrecision(comp.Physics.Velocity.X);
            msg.WriteHalfPrecision(comp.Physics.Velocity.Y);

            msg.Write(comp.Physics.Angle);
            msg.Write(comp.Physics.AngularVelocity);
            msg.Write(comp.HitPoints);

            msg.Write((byte)comp.ChildAttachments.Count);
            foreach (Component child in comp.ChildAttachments)
            {
                SerializeComponentRecursive(child, msg, depth + 1);
            }
        }

        static Component DeserializeComponentRecursive(NetIncomingMessage msg, int depth)
        {
            byte componentTypeID = msg.ReadByte();
            var comp = GetComponentFromTypeID(componentTypeID);
            int componentID = msg.ReadByte();
            comp.Physics.Position = DataJew.ReadAccuratePosition(msg);
            comp.Physics.Velocity = new Vector2(msg.ReadHalfPrecisionSingle(), msg.ReadHalfPrecisionSingle());
            comp.Physics.Angle = msg.ReadFloat();
            comp.Physics.AngularVelocity = msg.ReadFloat();
            comp.HitPoints = msg.ReadFloat();
            byte num = msg.ReadByte();
            for (int x = 0; x < num; ++x)
            {
                var child = DeserializeComponentRecursive(msg, depth + 1);

                // Each child is read in full so the stream stays in step, but children of these
                // four types are then discarded instead of attached.
                if (!(child is TimedTurnOffer || child is SelfDestruct || child is Harmer || child is Flare))
                {
                    // One exception, due to several hacks elsewhere.
                    int keepsakeID = child.ComponentID;
                    comp.AddAttachmentToThis(child);
                    // Reapplied after attaching so the child ends up with the ID it was sent with.
                    child.ForceComponentID(keepsakeID);
                }
            }
            comp.ForceComponentID(componentID);
            return comp;

        }

        static Component GetComponentFromTypeID(int componentTypeID)
        {
            // Builds the instance from the type's full name in this assembly, using its
            // parameterless constructor.
            return (Component)ThisAssembly.CreateInstance(ComponentTypesIndex.GetType(componentTypeID).FullName);
        }

        static int GetTypeIDFromComponent(Component component)
        {
            return ComponentTypesIndex.GetID(component.StaticData.Type);
        }
    }
}
