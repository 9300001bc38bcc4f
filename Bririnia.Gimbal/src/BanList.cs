/*
 * Keeps a process-wide list of bans, each keyed by IP address, serial number or both, and stores
 * it as XML in BanList.xml. Every public method takes mAccessLock and then calls CheckAndLoad. On
 * first use CheckAndLoad reads the file and prunes expired entries; after that the in-memory list
 * is the working copy. Each AddBan rewrites the whole file through Save. A ban with no ExpiresDate
 * never lapses.
 */
using System;
using System.Xml.Serialization;
using System.IO;
using System.Collections.Generic;

namespace Bririnia.Gimbal
{
    public sealed class BanList
    {
        /// <summary>
        /// Guards sBans and the file. CheckAndLoad and Save take no lock of their own, so they may
        /// only be called while this lock is held.
        /// </summary>
        static object mAccessLock = new object();
        public const string FileName = "BanList.xml";
        /// <summary>
        /// Null until CheckAndLoad succeeds for the first time; from then on it holds the loaded
        /// list.
        /// </summary>
        static List<Ban> sBans;

        /// <summary>
        /// string.Compare is case-sensitive here. An entry counts only if it has no expiry or
        /// expires after now. Entries that lapse after loading stay in the list but fail this test.
        /// </summary>
        public static bool IsBanned(string ip)
        {
            lock (mAccessLock)
            {
                CheckAndLoad();
                foreach (var b in sBans)
                {
                    if (string.Compare(ip, b.IP) == 0 && (!b.ExpiresDate.HasValue || b.ExpiresDate.Value > System.DateTime.Now))
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// A null id never matches. Entries whose SerialNumber is null, such as IP-only bans, are
        /// also skipped.
        /// </summary>
        public static bool IsBanned(uint? id)
        {
            lock (mAccessLock)
            {
                CheckAndLoad();
                foreach (var b in sBans)
                {
                    if (id.HasValue && b.SerialNumber.HasValue && id == b.SerialNumber && (!b.ExpiresDate.HasValue || b.ExpiresDate.Value > System.DateTime.Now))
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// The serial check runs first and then the IP check. Each takes the lock on its own, so
        /// the two checks are not one atomic step.
        /// </summary>
        public static bool IsBanned(Ban banParams)
        {
            return IsBanned(banParams.SerialNumber) || IsBanned(banParams.IP);
        }

        /// <summary>
        /// A missing file gives an empty list. Other read or XML errors escape and leave sBans
        /// null, so the next call tries again. The file is rewritten only when pruning removed at
        /// least one entry. For example, an entry that expired an hour ago is dropped and the file
        /// is saved.
        /// </summary>
        private static void CheckAndLoad()
        {

            if (sBans == null)
            {
                var mySerializer = new XmlSerializer(typeof(List<Ban>));
                TextReader r;
                try
                {
                    r = new StreamReader(FileName);
                    sBans = (List<Ban>)mySerializer.Deserialize(r);
                    r.Close();
                }
                catch (FileNotFoundException)
                {
                    sBans = new List<Ban>();
                }

                // Remove expired bans
                int removed = sBans.RemoveAll(item => item.ExpiresDate.HasValue ? item.ExpiresDate < System.DateTime.Now : false);
                if (removed > 0)
                    Save();
            }
        }

        /// <summary>
        /// Overwrites BanList.xml in the current working directory with the entire list.
        /// </summary>
        private static void Save()
        {
            var mySerializer = new XmlSerializer(typeof(List<Ban>));
            TextWriter w;
            w = new StreamWriter(FileName);
            mySerializer.Serialize(w, sBans);
            w.Close();
        }

        /// <summary>
        /// Drops every entry with the same IP first, so repeated bans of one address keep only the
        /// newest reason and expiry.
        /// </summary>
        public static void AddBan(string ip, string name, string reason, DateTime? expiresDate)
        {
            lock (mAccessLock)
            {
                CheckAndLoad();
                sBans.RemoveAll(delegate(Ban Item)
                {
                    return string.Compare(Item.IP, ip) == 0;
                });
                var newBan = new Ban();
                newBan.IP = ip;
                newBan.Name = name;
                newBan.Reason = reason;
                newBan.TimeStamp = System.DateTime.Now;
                newBan.ExpiresDate = expiresDate;
                sBans.Add(newBan);
                Save();
            }
        }


        public static void AddBan(uint? serialNumber, string name, string reason, DateTime? expiresDate)
        {
            lock (mAccessLock)
            {
                CheckAndLoad();
                sBans.RemoveAll(delegate(Ban Item)
                {
                    return Item.SerialNumber == serialNumber;
                });
                var newBan = new Ban();
                newBan.SerialNumber = serialNumber;
                newBan.Name = name;
                newBan.Reason = reason;
                newBan.TimeStamp = System.DateTime.Now;
                newBan.ExpiresDate = expiresDate;
                sBans.Add(newBan);
                Save();
            }
        }

        /// <summary>
        /// Stores the caller's own Ban object rather than building a new one. It first removes
        /// matches by serial and by IP. For example, banParams with serial 7 and IP "a" removes
        /// both an entry with serial 7 and a separate entry with IP "a".
        /// </summary>
        internal static void AddBan(Ban banParams)
        {
            lock (mAccessLock)
            {
                CheckAndLoad();
                sBans.RemoveAll(delegate(Ban Item)
                {
                    // Serial matching needs a value on both sides, so an entry without a serial is
                    // never removed by this pass.
                    if (Item.SerialNumber.HasValue && banParams.SerialNumber.HasValue)
                        return Item.SerialNumber == banParams.SerialNumber;
                    else
                        return false;
                });
                sBans.RemoveAll(delegate(Ban Item)
                {
                    return banParams.IP != null && string.Compare(Item.IP, banParams.IP) == 0;
                });
                // Any TimeStamp the caller set is replaced with the current time.
                banParams.TimeStamp = System.DateTime.Now;
                sBans.Add(banParams);
                Save();
            }
        }
    }
}
