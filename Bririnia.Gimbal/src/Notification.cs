/*
 * Holds one message for the notification banner; which constructor is used decides whether a fixed
 * display time is forced and whether the message carries a rank change, and none of them sets
 * Color.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Bririnia.Gimbal
{
    /// <summary>
    /// A message shown by the NotificationScreen, optionally with its own
    /// display duration and a rank change.
    /// </summary>
    public sealed class Notification
    {
        /// <summary>
        /// When false, NotificationScreen.PushNotification ignores Duration and uses its default
        /// display time instead.
        /// </summary>
        public bool ForceDuration;
        public TimeSpan Duration;
        public string Message;
        public Color Color;
        public bool IsRankChange;
        public PlayerRank Rank;

        public Notification(string message)
        {
            Message = message;
            ForceDuration = false;
        }

        public Notification(string message, TimeSpan duration)
        {
            Message = message;
            ForceDuration = true;
            Duration = duration;
        }

        public Notification(string message, TimeSpan duration, PlayerRank rank)
        {
            Message = message;
            ForceDuration = true;
            Duration = duration;
            IsRankChange = true;
            Rank = rank;
        }
    }
}
