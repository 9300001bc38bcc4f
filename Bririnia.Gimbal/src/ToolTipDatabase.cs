/*
 * Tracks which tooltips the player has dismissed: game-control tips by ID, and vehicle tips by
 * vehicle GUID and then component ID. A key being present means the tip is cleared; the bool
 * values are never consulted and are always true after a read. Each clear, reactivate, reset or
 * cleanup calls Save, which serializes the data to a custom binary stream, compresses it and
 * writes tooltips.dat under a static lock. Load reverses those steps, and on any failure it starts
 * from empty data and saves that over the file.
 */
namespace Bririnia.Gimbal
{
    [System.Serializable()]
    public class ToolTipDatabase
    {
        public const string DefaultFilePath = "tooltips.dat";

        /// <summary>
        /// Written first by Write; Read throws on any other value, and Load then replaces the file
        /// with empty data.
        /// </summary>
        public const int FileVersion = 1;

        /// <summary>
        /// Only the keys matter: IsActive checks ContainsKey, and Write stores no values.
        /// </summary>
        public System.Xml.Serialization.SerializableDictionary<GameControlsToolTipID, bool> mClearedGameTips;

        public System.Xml.Serialization.SerializableDictionary<System.Guid, System.Xml.Serialization.SerializableDictionary<int,bool>>
            mClearedVehicleTips;


        /// <summary>
        /// Shared by Save and Load. Load calls Save from inside its own lock, which works because
        /// C# lock is reentrant on the same thread.
        /// </summary>
        public static object FileLock = new object();

        public ToolTipDatabase()
        {
            mClearedGameTips = new System.Xml.Serialization.SerializableDictionary<GameControlsToolTipID, bool>();

            mClearedVehicleTips = new System.Xml.Serialization.SerializableDictionary<System.Guid, System.Xml.Serialization.SerializableDictionary<int,bool>>();
        }

        public static void Save(ToolTipDatabase data)
        {
            byte[] bytes;

            lock (FileLock)
            {
                try
                {
                    using (System.IO.MemoryStream stream = new System.IO.MemoryStream())
                    {
                        ToolTipDatabase.Write(data, stream);
                        // GetBuffer returns the stream's whole internal array, which can hold
                        // unused bytes past the written length. Read is driven by the stored
                        // counts, so it stops before those bytes.
                        bytes = stream.GetBuffer();
                        stream.Close();
                    }

                    // Any exception from here on is caught below and ignored, so callers get no
                    // sign that a save failed.
                    byte[] compressedBytes = Utility.Compress(bytes);

                    Utility.WriteBytesToFile(DefaultFilePath, compressedBytes);

                    System.GC.Collect(); System.GC.Collect();
                }
                catch (System.Exception)
                {
                }
            }
        }

        public static ToolTipDatabase Load()
        {
            ToolTipDatabase data = new ToolTipDatabase();

            lock (FileLock)
            {
                try
                {
                    byte[] bytes;

                    // A missing file, a failed decompress or a version mismatch all throw and end
                    // in the catch block below.
                    bytes = Utility.ReadBytesFromFile(DefaultFilePath);

                    bytes = Utility.Decompress(bytes);

                    using (System.IO.MemoryStream stream = new System.IO.MemoryStream(bytes))
                    {

                        ToolTipDatabase.Read(data, stream);
                        stream.Close();
                    }

                    System.GC.Collect(); System.GC.Collect();
                }
                catch (System.Exception)
                {
                    // Replaces the data that may have been partly filled before the failure, and
                    // saves the empty data so the next Load finds a readable file.
                    data = new ToolTipDatabase();
                    ToolTipDatabase.Save(data);
                }

                return data;
            }
        }

        /// <summary>
        /// Layout: int version, int game tip count, one byte per game tip ID, int vehicle count,
        /// then for each vehicle its GUID, an int count and one int per component ID.
        /// </summary>
        public static void Write(ToolTipDatabase data, System.IO.Stream outStream)
        {
            Utility.StreamWrite(FileVersion, outStream);

            Utility.StreamWrite(data.mClearedGameTips.Count, outStream);
            foreach (System.Collections.Generic.KeyValuePair<GameControlsToolTipID,bool> pair in data.mClearedGameTips)
	        {
                Utility.StreamWrite((byte)pair.Key, outStream);
	        }

            Utility.StreamWrite(data.mClearedVehicleTips.Count, outStream);
            
            foreach (System.Collections.Generic.KeyValuePair<System.Guid, 
                System.Xml.Serialization.SerializableDictionary<int,bool>> pair in data.mClearedVehicleTips)
	        {
                Utility.StreamWrite(pair.Key, outStream);
                Utility.StreamWrite(pair.Value.Count, outStream);

                foreach (System.Collections.Generic.KeyValuePair<int,bool> innerPair in pair.Value)
                {
                    Utility.StreamWrite(innerPair.Key, outStream);
                }
	        }
        }

        public static void Read(ToolTipDatabase data, System.IO.Stream inStream)
        {
            int version = Utility.StreamReadInt(inStream);

            if (version != FileVersion)
                throw new System.Exception("Wrong version for component tooltip data file.");

            // The dictionaries are replaced rather than merged, so Read overwrites whatever data
            // held before.
            data.mClearedGameTips = new System.Xml.Serialization.SerializableDictionary<GameControlsToolTipID, bool>();

            int count = Utility.StreamReadInt(inStream);
            for (int i = 0; i < count; i++)
            {
                // Only keys were stored, so every entry read back gets true.
                data.mClearedGameTips[(GameControlsToolTipID)Utility.StreamReadByte(inStream)] = true;
            }

            data.mClearedVehicleTips = new System.Xml.Serialization.SerializableDictionary<System.Guid, 
                System.Xml.Serialization.SerializableDictionary<int,bool>>();

            count = Utility.StreamReadInt(inStream);

            for (int i = 0; i < count; i++)
            {
                System.Guid guid = Utility.StreamReadGuid(inStream);

                // A vehicle written with a count of zero still comes back as an empty entry.
                data.mClearedVehicleTips[guid] = new System.Xml.Serialization.SerializableDictionary<int,bool>();

                int innerCount = Utility.StreamReadInt(inStream);

                for (int j = 0; j < innerCount; j++)
                {
                    data.mClearedVehicleTips[guid][Utility.StreamReadInt(inStream)] = true;
                }
            }
        }

        public void ResetAll()
        {
            mClearedGameTips = new System.Xml.Serialization.SerializableDictionary<GameControlsToolTipID, bool>();

            mClearedVehicleTips = new System.Xml.Serialization.SerializableDictionary<System.Guid,
                 System.Xml.Serialization.SerializableDictionary<int, bool>>();
            
            ToolTipDatabase.Save(this);
        }

        /// <summary>
        /// Does nothing when tooltips are switched off in the client options or the tip is already
        /// cleared. Otherwise it creates the vehicle's entry on first use and saves.
        /// </summary>
        public void ClearToolTip(System.Guid shipGuid, int componentID)
        {
            if (GimbalGameManager.ClientOptions.ToolTips && IsActive(shipGuid, componentID))
            {
                System.Xml.Serialization.SerializableDictionary<int, bool> shipDic;

                if (!mClearedVehicleTips.TryGetValue(shipGuid, out shipDic))
                {
                    shipDic = new System.Xml.Serialization.SerializableDictionary<int, bool>();
                    mClearedVehicleTips[shipGuid] = shipDic;
                }

                shipDic[componentID] = true;

                ToolTipDatabase.Save(this);
            }
        }

        public void ClearToolTip(GameControlsToolTipID toolTipID)
        {
            if (GimbalGameManager.ClientOptions.ToolTips && IsActive(toolTipID))
            {
                this.mClearedGameTips[toolTipID] = true;
                ToolTipDatabase.Save(this);
            }
        }


        /// <summary>
        /// The tip can only be inactive if the vehicle has an entry, so the lookup finds it. A tip
        /// that is already active causes no save.
        /// </summary>
        public void ReactivateToolTip(System.Guid shipGuid, int componentID)
        {
            if (!IsActive(shipGuid, componentID))
            {
                System.Xml.Serialization.SerializableDictionary<int, bool> shipDic;

                if (mClearedVehicleTips.TryGetValue(shipGuid, out shipDic))
                {
                    shipDic.Remove(componentID);
                }

                ToolTipDatabase.Save(this);
            }
        }


        public void ReactivateToolTip(GameControlsToolTipID toolTipID)
        {
            if (!IsActive(toolTipID))
            {
                this.mClearedGameTips.Remove(toolTipID);

                ToolTipDatabase.Save(this);
            }
        }


        /// <summary>
        /// Clears the tip on the new GUID only if it was cleared on the old one, then reactivates
        /// it on the old one. With tooltips switched off, ClearToolTip does nothing, so a cleared
        /// tip ends up active on both GUIDs.
        /// </summary>
        public void MoveToolTip(System.Guid oldShipGuid, System.Guid newShipGuid, int componentID)
        {
            if (!this.IsActive(oldShipGuid, componentID))
                ClearToolTip(newShipGuid, componentID);

            ReactivateToolTip(oldShipGuid, componentID);
        }


        /// <summary>
        /// Moves one entry per component in the vehicle's flat list. Each move can save up to
        /// twice.
        /// </summary>
        public void MoveAllVehicleToolTips(System.Guid oldShipGuid, Vehicle vehicle)
        {
            System.Collections.Generic.List<Component> comps = new System.Collections.Generic.List<Component>();

            vehicle.CoreComponent.MakeFlatComponentList(comps);

            foreach (Component comp in comps)
            {
                MoveToolTip(oldShipGuid, vehicle.VehicleGuid, comp.ComponentID);
            }
        }


        /// <summary>
        /// Rebuilds the vehicle's entry from the components it has now. For example, a stored set
        /// of {3, 7} on a vehicle holding components 3 and 5 becomes {3}. Nothing happens when the
        /// vehicle has no core component.
        /// </summary>
        public void CleanupVehicleToolTips(Vehicle vehicle)
        {
            if (vehicle.CoreComponent != null)
            {
                System.Collections.Generic.List<Component> cleanupComps = new System.Collections.Generic.List<Component>();

                System.Collections.Generic.List<Component> comps = new System.Collections.Generic.List<Component>();

                vehicle.CoreComponent.MakeFlatComponentList(comps);

                foreach (Component comp in comps)
                {
                    // The lookup uses each component's own OwnerVehicle GUID, while the result
                    // below is stored under vehicle.VehicleGuid.
                    if (!this.IsActive(comp.OwnerVehicle.VehicleGuid, comp.ComponentID))
                        cleanupComps.Add(comp);
                }

                System.Xml.Serialization.SerializableDictionary<int,bool> dic = 
                    new System.Xml.Serialization.SerializableDictionary<int,bool>();

                foreach (Component comp in cleanupComps)
                {
                    dic[comp.ComponentID] = true;
                }

                mClearedVehicleTips[vehicle.VehicleGuid] = dic;

                ToolTipDatabase.Save(this);
            }
        }

        /// <summary>
        /// Active when the vehicle has no entry or its entry lacks the ID. An unknown GUID
        /// therefore counts as active.
        /// </summary>
        public bool IsActive(System.Guid shipGuid, int componentID)
        {
            System.Xml.Serialization.SerializableDictionary<int, bool> shipDic;

            return !mClearedVehicleTips.TryGetValue(shipGuid, out shipDic) ||
                 !shipDic.ContainsKey(componentID);
        }

        public bool IsActive(GameControlsToolTipID toolTipID)
        {
            return !this.mClearedGameTips.ContainsKey(toolTipID);
        }
    }
}
