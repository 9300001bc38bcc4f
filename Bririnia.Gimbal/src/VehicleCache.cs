/*
 * Keeps an in-memory map from vehicle GUID to Vehicle, filled by Refresh from the stock, hangar
 * and stolen sets that BitmapVehicleSerializer reads. One lock object guards every dictionary
 * access, and queries return fresh lists built under that lock. Saves and removals call the
 * serializer while the lock is held. A removal keeps the entry but flags it cached-only, which
 * hides it from flyable queries. MoveToStolen turns such a cached-only, non-stock vehicle back
 * into a flyable stolen design under a name no flyable vehicle uses.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using System.Xml.Serialization;

#pragma warning disable 1591

namespace Bririnia.Gimbal
{
    public class VehicleCache
    {
        private Dictionary<Guid, Vehicle> mData;
        /// <summary>
        /// C# lock is re-entrant, so methods holding it can call Exists, which locks again.
        /// </summary>
        private Object mInstanceLock = new Object();
        //--------------------------------------------
        //-- Constructors
        //--------------------------------------------
        public VehicleCache()
        {
            mData = new Dictionary<Guid, Vehicle>();
        }

        //--------------------------------------------
        //-- PUBLIC INTERFACE
        //--------------------------------------------
        public void Refresh()
        {
            lock (mInstanceLock)
            {
                // The map is emptied inside the lock, so no reader sees a half-filled cache.
                mData.Clear();

                List<Vehicle> vehicles = new List<Vehicle>();
                vehicles.AddRange(BitmapVehicleSerializer.ReadAllStockVehicles());
                vehicles.AddRange(BitmapVehicleSerializer.ReadAllHangarVehicles());
                vehicles.AddRange(BitmapVehicleSerializer.ReadAllStolenVehicles());

                foreach (Vehicle v in vehicles)
                {
                    // Later sources win on a shared GUID: stolen overrides hangar, and hangar
                    // overrides stock.
                    mData[v.VehicleGuid] = v;
                }
            }
        }
        
        // does not add image
        public void AddVehicle(Vehicle vehicle)
        {
            lock (mInstanceLock)
            {
                if (!Exists(vehicle.VehicleGuid))
                {
                    // An existing entry is never replaced here; use SaveVehicle to update one.
                    mData[vehicle.VehicleGuid] = vehicle;
                }
            }
        }

        // returns null if it doesn't exist
        public Vehicle GetVehicle(Guid id)
        {
            lock (mInstanceLock)
            {
                if (Exists(id))
                {
                    return mData[id];
                }
                return null;
            }
        }

        public Vehicle GetRandomVehicle()
        {
            // Draws from every entry, including cached-only ones; an empty cache returns null.
            List<Vehicle> flyables = GetAllVehicles();
            if (flyables.Count == 0)
                return null;
            int choice = Utility.Random.Next_i(0, flyables.Count - 1);

            return flyables[choice];
        }
        
        public List<Vehicle> GetAllVehicles()
        {
            lock (mInstanceLock)
            {
                List<Vehicle> vehicles = new List<Vehicle>();
                foreach (KeyValuePair<Guid, Vehicle> pair in mData)
                {
                    vehicles.Add(pair.Value);
                }
                return vehicles;
            }
        }

        public List<Vehicle> GetAllFlyableVehicles()
        {
            lock (mInstanceLock)
            {
                List<Vehicle> vehicles = new List<Vehicle>();
                foreach (KeyValuePair<Guid, Vehicle> pair in mData)
                {
                    // Cached-only entries, such as removed vehicles, are left out.
                    if (!pair.Value.IsCachedOnly)
                    {
                        vehicles.Add(pair.Value);
                    }
                }
                return vehicles;
            }
        }

        public bool Exists(Vehicle vehicle)
        {
            bool ret;
            lock (mInstanceLock)
            {
                ret = mData.ContainsKey(vehicle.VehicleGuid);
            }

            return ret;
        }
        public bool Exists(Guid id)
        {
            bool ret;
            lock (mInstanceLock)
            {
                ret = mData.ContainsKey(id);
            }

            return ret;
        }
        public bool ExistsFlyable(Guid id)
        {
            bool ret;

            lock (mInstanceLock)
            {
                // Checks for the key first so the indexer never throws; an unknown id reports
                // false.
                bool contains = mData.ContainsKey(id);
                if (!contains)
                    ret = false;
                else
                    ret = !mData[id].IsCachedOnly;
            }

            return ret;
        }

        public List<Guid> GetGuidList()
        {
            List<Guid> ids = new List<Guid>();

            lock (mInstanceLock)
            {
                foreach (KeyValuePair<Guid, Vehicle> pair in mData)
                {
                    ids.Add(pair.Key);
                }
            }

            return ids;
        }

        // saves vehicle, image, add to cache if not here
        public void SaveVehicle(Vehicle vehicle)
        {
            lock (mInstanceLock)
            {
                // exists, causes an update to vehicle
                if (Exists(vehicle))
                {
                    // duplicate, i.e. "SAVE AS"
                    mData[vehicle.VehicleGuid] = vehicle.DuplicateMeFromBluePrints(false);
                    Vehicle Saved = BitmapVehicleSerializer.SaveVehicle(vehicle, CreateImageFromRealBitmap: true);
                    mData[Saved.VehicleGuid] = Saved;
                }
                else // add to cache, hard save
                {
                    Vehicle Saved = BitmapVehicleSerializer.SaveVehicle(vehicle, CreateImageFromRealBitmap: true);
                    mData[Saved.VehicleGuid] = Saved;
                }
            }
        }

        // goodbye vehicle
        public void RemoveVehicle(Vehicle vehicle)
        {
            lock (mInstanceLock)
            {
                // exists
                if (Exists(vehicle))
                {
                    BitmapVehicleSerializer.RemoveVehicle(vehicle);
                    // The file is removed, but the object stays in the cache, flagged so that
                    // flyable queries skip it.
                    vehicle.IsCachedOnly = true;
                }
            }
        }

        internal void MoveToStolen(Guid vehicleGuid)
        {
            // GetVehicle returns the cached instance, so the flag and name changes below show up
            // in the cache. This method does not hold the lock across its steps.
            Vehicle sCopy = GetVehicle(vehicleGuid);

            // Unknown ids, stock designs and bot GUIDs are left alone.
            if (sCopy == null || sCopy.IsStockDesign || World.IsBotGuid(vehicleGuid))
            {
                return;
            }
            
            // Only cached-only entries, such as removed or never-saved vehicles, are turned into
            // stolen designs.
            if (!sCopy.IsCachedOnly)
            {
                return;
            }

            List<String> allFlyableVehicleNames = new List<string>();
            foreach (Vehicle v in GetAllFlyableVehicles())
            {
                allFlyableVehicleNames.Add(v.VehicleName);
            }

            // The name is made distinct from every flyable vehicle's name before the vehicle
            // itself becomes flyable.
            sCopy.VehicleName = Utility.DodgeName(sCopy.VehicleName, allFlyableVehicleNames);
            sCopy.IsStockDesign = false;
            sCopy.IsStolenDesign = true;
            sCopy.IsCachedOnly = false;

            BitmapVehicleSerializer.SaveVehicle(sCopy, CreateImageFromRealBitmap: false);
        }
    }
}
