using System;
using System.Collections.Generic;

namespace Bririnia.Gimbal
{
    /// <summary>
    /// One player's identity, team and loadout prototype as the sync and join messages carry it.
    /// KnownVehicles lists the prototypes the player already has cached.
    /// </summary>
    public class PlayerNetData
    {
        public uint SerialNumber;
        public string PlayerName;
        public Gender PlayerGender;
        public bool IsBot;
        public bool IsDemo;
        public bool Bojangles;
        public int PlayerID;
        public int Money;
        public int BonusCount;
        public TeamNum TeamNum;
        public Guid PrototypeGuid;
        public List<Guid> KnownVehicles = new List<Guid>();
    }
}
