using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework; //GameTime
using Bririnia.Crude;

namespace Bririnia.Gimbal
{
    public sealed class Team
    {
        /// <summary>
        /// The angle on the superformation circle that corresponds to the player, set based on the
        /// location of the carrier when Update is called.
        /// </summary>
        /// <remarks>Hack: must be made public for map editor</remarks>
        public float InsertionAngle { get; set; }
        /// <summary>
        /// This ship's orientation toward "north" of the level
        /// </summary>
        public float NorthAngle
        {
            get { return mNorthAngle; }
        }

        /// <summary>
        /// Gets the projector color for the team specified
        /// </summary>
        public Color GetColor(TeamColorType type)
        {
            // Uses this team's own number to look up the colour in the static table.
            return GetColor(Num, type);
        }

        /// <summary>
        /// Gets a string representation of this item for debugging purposes
        /// </summary>
        /// <returns>The display name of the team</returns>
        public override string ToString()
        {
            return DisplayName;
        }

        /// <summary>
        /// Gets the projector color for the team specified
        /// </summary>
        public static Color GetColor(TeamNum num, TeamColorType type)
        {
            // A team number with no entry here gets white for every colour type.
            switch (num)
            {
                case TeamNum.One:
                    switch (type)
                    {
                        
                        // Each team's colour set repeats the same five uses. Any type not listed
                        // falls back to white.
                        case TeamColorType.BaseColor: // for asteroids, projectiles, labels, cursors
                            return new Color(33, 255, 252);
                        case TeamColorType.HUDColor: // hud text and map indicators
                            return new Color(63, 255, 253);
                        case TeamColorType.TrailStartColor: // engine trail start color, usually lighter than
                            return new Color(90, 210, 255);
                        case TeamColorType.TrailEndColor: // engine trail end color
                            return new Color(  0,  20, 255);
                        case TeamColorType.LightColor: // vehicle spotlight color, usually lighter than 
                            return new Color(145, 192, 255);

                        default:
                            return Color.White;
                    }
                case TeamNum.Two:
                    switch (type)
                    {
                        case TeamColorType.BaseColor: // for asteroids, projectiles, labels, cursors, destination marker
                            return new Color(255, 80, 0);
                        case TeamColorType.HUDColor: // hud text and map indicators
                            return new Color(255, 144, 77);
                        case TeamColorType.TrailStartColor: // engine trail start color, usually lighter than
                            return new Color(255, 210, 0);
                        case TeamColorType.TrailEndColor: // engine trail end color
                            return new Color(255, 80, 0);
                        case TeamColorType.LightColor:// vehicle spotlight color, usually lighter than 
                            return new Color(255, 231, 147);
                        default:
                            return Color.White;
                    }
                case TeamNum.Three:
                    switch (type)
                    {

                        case TeamColorType.BaseColor: // for asteroids, projectiles, labels, cursors
                            return new Color(80, 255, 0);
                        case TeamColorType.HUDColor: // hud text and map indicators
                            return new Color(126, 255, 63);
                        case TeamColorType.TrailStartColor: // engine trail start color, usually lighter than
                            return new Color(230, 255, 90);
                        case TeamColorType.TrailEndColor: // engine trail end color
                            return new Color(80, 255, 0);
                        case TeamColorType.LightColor:// vehicle spotlight color, usually lighter than 
                            return new Color(210, 255, 145);
                        default:
                            return Color.White;
                    }
                case TeamNum.Four:
                    switch (type)
                    {

                        case TeamColorType.BaseColor: // for asteroids, projectiles, labels, cursors
                            return new Color(204, 49, 255);
                        case TeamColorType.HUDColor: // hud text and map indicators
                            return new Color(243, 145, 255);
                        case TeamColorType.TrailStartColor: // engine trail start color, usually lighter than
                            return new Color(242, 103, 255);
                        case TeamColorType.TrailEndColor: // engine trail end color
                            return new Color(165, 7, 255);
                        case TeamColorType.LightColor:
                            return new Color(243, 145, 255);
                        default:
                            return Color.White;
                    }
                case TeamNum.Five:
                    switch (type)
                    {

                        case TeamColorType.BaseColor: // for asteroids, projectiles, labels, cursors
                            return new Color(255, 1, 49);
                        case TeamColorType.HUDColor: // hud text and map indicators
                            return new Color(255, 77, 94);
                        case TeamColorType.TrailStartColor: // engine trail start color, usually lighter than
                            return new Color(255, 119, 167);
                        case TeamColorType.TrailEndColor: // engine trail end color
                            return new Color(255, 1, 49);
                        case TeamColorType.LightColor:
                            return new Color(255, 145, 150);
                        default:
                            return Color.White;
                    }
                case TeamNum.Six:
                    switch (type)
                    {

                        case TeamColorType.BaseColor: // for asteroids, projectiles, labels, cursors
                            return new Color(255, 252, 1);
                        case TeamColorType.HUDColor: // hud text and map indicators
                            return new Color(255, 252, 1);
                        case TeamColorType.TrailStartColor: // engine trail start color, usually lighter than
                            return new Color(255, 255, 229);
                        case TeamColorType.TrailEndColor: // engine trail end color
                            return new Color(255, 252, 1);
                        case TeamColorType.LightColor:
                            return new Color(255, 251, 145);
                        default:
                            return Color.White;
                    }
                case TeamNum.Spectators:
                    switch (type)
                    {

                        case TeamColorType.BaseColor: // for asteroids, projectiles, labels, cursors
                            return new Color(160, 160, 160);
                        case TeamColorType.HUDColor: // hud text and map indicators
                            return new Color(200, 200, 200);
                        case TeamColorType.TrailStartColor: // engine trail start color, usually lighter than
                            return new Color(220, 220, 220);
                        case TeamColorType.TrailEndColor: // engine trail end color
                            return new Color(70, 70, 70);
                        case TeamColorType.LightColor:
                            return new Color(220, 220, 220);

                        default:
                            return Color.White;
                    }
                default:
                    return Color.White;
            }
        }
        /// <summary>
        /// Numbers without a name map to "Unknown Team" rather than throwing.
        /// </summary>
        public static string GetDisplayName(TeamNum num)
        {
            switch (num)
            {
                case TeamNum.One:
                    return "Clan Madness";
                case TeamNum.Two:
                    return "Terror Guild";
                case TeamNum.Three:        
                    return "Brutality Alliance";
                case TeamNum.Four:
                    return "Cult of Ro";
                case TeamNum.Five:
                    return "Beast Axis";
                case TeamNum.Six:
                    return "Stone Legion";
                case TeamNum.Spectators:
                    return "Spectators";
                default:
                    return "Unknown Team";
            }
        }

        /// <summary>
        /// Every entry pairs two different numbered teams, and Spectators never appear. Any value
        /// outside the listed cases falls back to One against Two.
        /// </summary>
        internal static void GetRandomTeamMatchup(out TeamNum teamA, out TeamNum teamB)
        {
            switch (Utility.Random.Next_i(1, 10))
            {
                case 1:
                    teamA = TeamNum.One;
                    teamB = TeamNum.Two;
                    break;
                case 2:
                    teamA = TeamNum.One;
                    teamB = TeamNum.Three;
                    break;
                case 3:
                    teamA = TeamNum.One;
                    teamB = TeamNum.Four;
                    break;
                case 4:
                    teamA = TeamNum.One;
                    teamB = TeamNum.Five;
                    break;
                case 5:
                    teamA = TeamNum.One;
                    teamB = TeamNum.Six;
                    break;
                case 6:
                    teamA = TeamNum.Two;
                    teamB = TeamNum.Three;
                    break;
                case 7:
                    teamA = TeamNum.Two;
                    teamB = TeamNum.Four;
                    break;
                case 8:
                    teamA = TeamNum.Three;
                    teamB = TeamNum.Four;
                    break;
                case 9:
                    teamA = TeamNum.Three;
                    teamB = TeamNum.Five;
                    break;
                case 10:
                    teamA = TeamNum.Four;
                    teamB = TeamNum.Six;
                    break;
                default:
                    teamA = TeamNum.One;
                    teamB = TeamNum.Two;
                    break;
            }

            // Swapping with even odds lets either team of a pair end up as teamA.
            if (Utility.Chance(0.5f))
            {
                TeamNum temp = teamA;
                teamA = teamB;
                teamB = temp;
            }
        }

        public string DisplayName
        {
            get
            {
                // The name is looked up from the team number every time it is read, so it always
                // follows mNum.
                return GetDisplayName(mNum);
            }
        }

        public Team(TeamNum num)
        {
            mPoints = 0;
            mNum = num;
            mPlayers = new SafeList<Player>();
            mSensorData = new SensorData();
            // The random tilt is at most ±0.19634955 radians, about ±11.25 degrees, away from the
            // level's north. It is fixed when the team is created.
            mNorthAngle = Utility.Random.Next_f(-0.19634955f, 0.19634955f);
            CarrierFlightZone = new Polygon();
        }
        public Vehicle Mothership
        {
            get
            {
                return mMothership;
            }
            set
            {
                mMothership = value;
            }
        }
        /// <summary>
        /// Adds a player to the team
        /// </summary>
        /// <param name="player">The player</param>
        public void Add(Player player)
        {
            // Adding a player who is already present does nothing, so the list never holds
            // duplicates.
            if (!mPlayers.Contains(player))
            {
                mPlayers.SafeAdd(player);
            }
        }
        /// <summary>
        /// Removes a player from the team
        /// </summary>
        internal void Remove(Player player)
        {
            // Removing a player who is not on the team is a no-op.
            if (mPlayers.Contains(player))
            {
                mPlayers.Remove(player);
            }
        }
        /// <summary>
        /// Removes the mothership from the team
        /// </summary>
        internal void ClearMothership()
        {
            // Only the owning player is taken off the team. The mMothership reference itself stays
            // set.
            if (mMothership != null)
            {
                // Remove is called directly, without the Contains check that Remove(Player)
                // performs.
                mPlayers.Remove(mMothership.OwnerPlayer);
            }
        }
        public TeamNum Num
        {
            get
            {
                return mNum;
            }
        }
        /// <summary>
        /// The number of points the team has remaining
        /// </summary>
        public int Points
        {
            get
            {
                return mPoints;
            }
            set
            {
                mPoints = value;
            }
        }
        /// <summary>
        /// The total number of frags this team has collected during this round
        /// </summary>
        public int RoundFrags
        {
            get
            {
                return mRoundFrags;
            }
            set
            {
                mRoundFrags = value;
            }
        }
        /// <summary>
        /// Determines if this team has been eliminated, that is they have no players left,
        /// including the mothership, and if applicable, no reinforcements left
        /// </summary>
        public bool CheckForElimated()
        {
            // A team with no players other than the carrier's owner counts as not eliminated.
            if (!CheckHasPlayers()) { return false; }

            // loop over all players, if any still have lives, they are not eliminated
            foreach (Player p in mPlayers)
            {
                // The carrier's owner is skipped, so the carrier staying alive never keeps the
                // team in the game.
                if (p.PrimaryVehicle != Mothership) // exclude mothership
                {
                    // A player only counts as out when their vehicle is dead and they have no
                    // respawns left.
                    if (p.PrimaryVehicle.Alive || p.RespawnsLeft > 0)
                    {
                        return false;
                    }
                }
            }
            return true;
        }
        public bool CheckHasPlayers()
        {
            //loop through all players looking for one that is not the mothership
            foreach (Player p in mPlayers)
            {
                // Players are compared through their primary vehicle, so any player whose vehicle
                // is the current Mothership is ignored.
                if (p.PrimaryVehicle != Mothership)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// The total amount of money the team has
        /// </summary>
        public int TotalMoney
        {
            get
            {
                return mTotalMoney;
            }
            set
            {
                mTotalMoney = value;
            }
        }
        /// <summary>
        /// All the players that belong to this team, including those that are out of the game
        /// </summary>
        public SafeList<Player> Players
        {
            get
            {
                return mPlayers;
            }
            set
            {
                mPlayers = value;
            }
        }
        /// <summary>
        /// Gets rid of players no longer in the game
        /// </summary>
        public void Flush()
        {
            mPlayers.Flush();
        }
        
        /// <summary>
        /// The sensor data of the entire team (merged, possibly aged data)
        /// </summary>
        public SensorData SensorData
        {
            get
            {
                return mSensorData;
            }
        }

        internal Polygon CarrierFlightZone
        { 
            get; 
            set;
        }

        #region Member Methods

        #region Internal Methods

        /// <summary>
        /// Rebuilds the team picture from scratch each call. The team lock is taken first, then
        /// each vehicle's lock in turn, so any other code holding both must take them in the same
        /// order. Data from dead or vehicle-less players is dropped rather than kept, because the
        /// merge starts from a cleared set.
        /// </summary>
        internal void ShareSensorData()
        {
            // one thread at a a time, please
            lock (mSensorData.InstanceLock)
            {
                mSensorData.Clear();
                foreach (Player p in mPlayers)
                {
                    if (p.PrimaryVehicle != null && p.PrimaryVehicle.Alive)
                    {
                        // one at a time, please
                        lock (p.PrimaryVehicle.SensorData.InstanceLock)
                        {
                            // Ship data is merged as friendly data into the shared set. The flags
                            // passed here are the same for every ship.
                            mSensorData.FriendMerge(p.PrimaryVehicle.SensorData, true, true);
                        }
                    }
                }
            }
        }
        internal void Update(GameTime gameTime)
        {
            //get our angle to the carrier so players can enter near 
            if (Mothership != null)
            {
                // we consider the angle in kind of a funny way here: the initial angle
                // represents where the carrier is APPROACHING from, but we are looking
                // for the angle where the player's primary vehicle will INSERT. The is 
                // the direction the respawn vector is pointing, which is exactly the
                // opposite direction of the given angle. 
                InsertionAngle = Utility.GetAngle(-Mothership.CoreComponent.AbsolutePosition);
            }

            // Spectators keep no money total and no shared sensor data. They are still flushed
            // below.
            if (mNum != TeamNum.Spectators)
            {
                // The total is rebuilt from the players' own money every update, so a value put in
                // through TotalMoney lasts only until the next Update for a non-spectator team.
                mTotalMoney = 0;

                foreach (Player player in mPlayers)
                {
                    mTotalMoney += player.Money;
                    // Each player's money is summed before that player's Update runs. The total
                    // therefore reflects the money as it stood at the start of this frame.
                    player.Update(gameTime);
                }

                // Sensor sharing runs after every player has updated, so it merges this frame's
                // vehicle data.
                ShareSensorData();
            }

            // Flush runs only after all the loops over mPlayers have finished.
            Flush();
        }
        /// <summary>
        /// Zero and negative amounts are ignored, so points can only go up through this method. The
        /// Points setter writes to mPoints without taking the lock.
        /// </summary>
        internal void CreditPoints(int numPoints)
        {
            lock (mInstanceLock)
            {
                if (numPoints > 0)
                {
                    mPoints += numPoints;
                }
            }
        }
        /// <summary>
        /// Follows the same rule as CreditPoints: only positive frag counts are added, and they are
        /// added under the instance lock.
        /// </summary>
        internal void CreditFrags(int numFrags)
        {
            lock (mInstanceLock)
            {
                if (numFrags > 0)
                {
                    mRoundFrags += numFrags;
                }
            }
        }
        internal void PushNotification(Notification notification)
        {
            foreach (Player p in mPlayers)
            {
                p.PushNotification(notification);
            }
        }
        /// <summary>
        /// The same message object is handed to every player.
        /// </summary>
        internal void PushWarningNotification(WarningMessage message)
        {
            foreach (Player p in mPlayers)
            {
                p.PushWarningNotification(message);
            }
        }
        internal void PushSound(string name, float delayTimeInSeconds)
        {
            foreach (Player p in mPlayers)
            {
                p.PushSound(name, delayTimeInSeconds);
            }
        }
        /// <summary>
        /// Every listed player receives the full amount. The money is not split between them.
        /// </summary>
        internal void WinMoney(int amount)
        {
            foreach (Player p in Players)
            {
                p.WinMoney(amount);
            }
        }
        /// <summary>
        /// Fires at most once until Reset clears the flag. A carrier that stays at critical health
        /// does not repeat the warning every frame.
        /// </summary>
        internal void CheckAndDispatchMothershipWarning()
        {
            if (Mothership != null && !mHaveDispatchedMothershipWarning
                && Mothership.IsCriticalHealth)
            {
                mHaveDispatchedMothershipWarning = true;
                PushWarningNotification(new WarningMessage("Carrier Damaged", Utility.TempGameTime));

                // Only one of the two voice lines plays, chosen with even odds. Both are delayed
                // by 1 second.
                if (Utility.Chance(0.5f))
                {
                    PushSound("carrier_condition_critical", 1.0f);
                }
                else
                {
                    PushSound("carrier_severely_damaged", 1.0f);
                }
            }
        }
        /// <summary>
        /// Re-arms the carrier warning. The points, frags and players are left as they are.
        /// </summary>
        internal void Reset()
        {
            mHaveDispatchedMothershipWarning = false;
        }

        internal int CountPlayers()
        {
            int numPlayers = 0;
            foreach (Player p in Players)
            {
                // This check uses IsMothership rather than comparing against Mothership, so it
                // also skips carrier owners that are not this team's current Mothership.
                if (!p.PrimaryVehicle.IsMothership)
                    numPlayers++;
            }
            return numPlayers;
        }
        #endregion
        #endregion Member Methods

        #region Member Variables

        #region Immediate (Non-Serialized) Variables

        int mPoints, mRoundFrags, mTotalMoney;
        /// <summary>
        /// Guards the point and frag counters only. Sensor data has its own lock.
        /// </summary>
        object mInstanceLock = new object();
        SafeList<Player> mPlayers;
        TeamNum mNum;
        SensorData mSensorData;
        float mNorthAngle;
        Vehicle mMothership;
        bool mHaveDispatchedMothershipWarning;
        #endregion

        #endregion
    }

}
