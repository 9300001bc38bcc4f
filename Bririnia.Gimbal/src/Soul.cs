/*
 * Holds the server's record of one connected player: the network connection, sync state and data,
 * current and previous inputs, mouse offsets, targets and the vehicle IDs the client knows. The
 * Push methods route feedback for that player. It goes to the local screen or sound manager when
 * the player is the client player, and over the server connection when this instance hosts and the
 * player's connection is ready for streaming. One call can take both routes.
 */
using System;
using System.Collections.Generic;

using Lidgren.Network;
using Microsoft.Xna.Framework;

namespace Bririnia.Gimbal
{
    /// <summary>
    /// contains all the information a server would need about its user client
    /// </summary>
    public sealed class Soul
    {
        public Soul()
        {
            // Created here so the merge methods have a list from the start. The setter can still
            // replace it.
            KnownVehicles = new List<Guid>();
        }

        #region properties
        public NetConnection Connection
        {
            get;
            set;
        }

        public PlayerNetData SyncData
        {
            get;
            set;
        }

        public SoulSynchState SyncState
        {
            get;
            set;
        }

        public List<Guid> KnownVehicles
        {
            get;
            set;
        }

        /// <summary>
        /// Adds each ID not already present, so duplicates within the input or against the list are
        /// dropped. The list keeps first-seen order.
        /// </summary>
        public void MergeKnownVehicles(List<Guid> list)
        {
            foreach (Guid g in list)
            {
                MergeKnownVehicle(g);
            }
        }

        public void MergeKnownVehicle(Guid guid)
        {
            // Contains is a linear scan, so merging n IDs into a list of m entries costs about n
            // times m comparisons.
            if (!KnownVehicles.Contains(guid))
            {
                KnownVehicles.Add(guid);
            }
        }

        public Player Player
        {
            get;
            set;
        }

        public uint SerialNumber 
        {
            get;
            set;
        }

        public bool Bojangles
        {
            get;
            set;
        }

        public DateTime ConnectedTime
        {
            get;
            set;
        }

        public InputTrio InputData
        {
            get;
            set;
        }

        public InputTrio LastInputData
        {
            get;
            set;
        }

        /// <summary>
        /// in World coords, since it's absolute
        /// </summary>
        public Vector2 MouseOffsetFromVehicleInWorldCoords
        {
            get;
            set;
        }

        public Vector2 LastMouseOffsetFromVehicleInWorldCoords
        {
            get;
            set;
        }

        public TargetData TargetData
        {
            get;
            set;
        }

        public TargetData LastTargetData
        {
            get;
            set;
        }
        #endregion

        internal void PushNotification(Notification notification)
        {
            // Checked independently of the host test below, so one call may both show the
            // notification locally and send it.
            if (Player.IsClientPlayer)
            {
                GimbalGameManager.ScreenManager.PushNotification(notification);
            }
            if (GimbalGameManager.GimbalInstance.IsGameHost)
            {
                if (Player.ConnectionIsReadyForStream)
                {
                    NotificationData message = new NotificationData();
                    message.Message = notification.Message;
                    // Duration is truncated to whole milliseconds, so 1.5 seconds becomes 1500.
                    message.DurationInMS = (int)notification.Duration.TotalMilliseconds;
                    message.IsRankChange = notification.IsRankChange;
                    message.Rank = notification.Rank;
                    GimbalGameManager.GimbalInstance.NetServer.SendMessage(
                        new NotificationMessage(message), Connection);
                }
            }
        }

        internal void PushWarningNotification(WarningMessage message)
        {
            if (Player.IsClientPlayer)
            {
                GimbalGameManager.GimbalInstance.PushWarningNotification(message);
            }
            // Only the message text crosses the network. Other WarningMessage fields stay local.
            if (GimbalGameManager.GimbalInstance.IsGameHost && (Player.ConnectionIsReadyForStream))
            {
                WarningNetData data = new WarningNetData();
                data.Message = message.Text;
                GimbalGameManager.GimbalInstance.NetServer.SendMessage(
                    new WarningNetMessage(data),
                    Connection);
            }
        }

        internal void PushSound(string name, float delayTimeInSeconds)
        {
            if (Player.IsClientPlayer)
            {
                GimbalGameManager.SoundManager.PlayLater(name, delayTimeInSeconds);
            }
            if (GimbalGameManager.GimbalInstance.IsGameHost && Player.ConnectionIsReadyForStream)
            {
                // The delay is truncated to whole milliseconds, so 0.25 seconds becomes 250.
                // Fractions below a millisecond are dropped.
                SoundData soundData = new SoundData(name, (int)(delayTimeInSeconds * 1000f));
                GimbalGameManager.GimbalInstance.NetServer.SendMessage(
                    new SoundMessage(soundData),
                    Connection);
            }
        }

        /// <summary>
        /// Server only
        /// </summary>
        internal void PushMoney(int amount)
        {
            // Nothing happens locally here. Money is only sent, and only when this instance hosts
            // and the connection is ready.
            if (GimbalGameManager.GimbalInstance.IsGameHost && Player.ConnectionIsReadyForStream)
            {
                MoneyData moneyData = new MoneyData(amount);
                GimbalGameManager.GimbalInstance.NetServer.SendMessage(
                    new MoneyMessage(moneyData),
                    Connection);
            }
        }
    }
}
