/*
 * Keeps a per-type table of ComponentStaticData in memory and mirrors it to a BinaryFormatter
 * cache file. GetData loads the file the first time it finds no table, sets the entry's texture
 * from its BaseTextureName, and returns the entry or null. SetData stores an entry and rewrites
 * the whole file at once.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace Bririnia.Gimbal
{
    public sealed class StaticDataStore
    {
        private const string FilePath = "StaticData.cache";

        /// <summary>
        /// Static, so every instance in the process takes turns reading and writing the cache file.
        /// </summary>
        static private object FileLock = new object();

        private Dictionary<Type, ComponentStaticData> mData;

        public StaticDataStore()
        {

        }

        private void Load()
        {
            // Any failure, such as a missing or unreadable file, is dropped and leaves mData
            // unset, so GetData returns null and tries to load again on its next call.
            lock (FileLock)
            {
                try
                {
                    Deserialize(Utility.ReadBytesFromFile(FilePath));
                }
                catch (Exception)
                {
                }
            }
        }

        private void Save()
        {
            lock (FileLock)
            {
                try
                {
                    Utility.WriteBytesToFile(FilePath, Serialize());
                }
                catch (Exception E)
                {
                    E.ToString();
                }
            }
        }

        public byte[] Serialize()
        {
            MemoryStream mStream = null;
            byte[] data = null;
            try
            {
                mStream = new MemoryStream();
                BinaryFormatter binFormatter = new BinaryFormatter();
                binFormatter.Serialize(mStream, mData);
                data = mStream.ToArray();
            }
            catch (Exception E)
            {
                E.ToString();
            }
            finally
            {
                if (mStream != null)
                {
                    mStream.Close();
                }
            }
            return data;
        }

        public void Deserialize(byte[] dataBytes)
        {
            MemoryStream memoryStream = new MemoryStream(dataBytes);
            BinaryFormatter binaryFormatter = new BinaryFormatter();
            // The cast throws if the file holds another type, and Load catches that.
            Dictionary<Type, ComponentStaticData> deserializedData = (Dictionary<Type, ComponentStaticData>)binaryFormatter.Deserialize(memoryStream);
            if (deserializedData != null)
            {
                mData = deserializedData;
            }
            else
            {
                throw new Exception("Problem deserializing static data.");
            }
        }

        public void SetData(Type componentType, ComponentStaticData data)
        {
            // A store that has not loaded yet starts an empty table here, so the file Save writes
            // then holds only entries set since.
            if (mData == null)
            {
                mData = new Dictionary<Type, ComponentStaticData>();
            }
            mData[componentType] = data;
            Save();
        }

        public ComponentStaticData GetData(Type componentType)
        {
            if (mData == null)
            {
                Load();
            }
            if (mData != null && mData.ContainsKey(componentType))
            {
                // BaseTexture is reloaded from BaseTextureName on every call, and the stored
                // object itself is returned.
                mData[componentType].BaseTexture = Utility.LoadTexture(mData[componentType].BaseTextureName);
                return mData[componentType];
            }
            return null;
        }
    }
}
