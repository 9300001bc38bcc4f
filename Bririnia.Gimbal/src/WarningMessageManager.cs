/*
 * Keeps the on-screen warning messages and ages them once per game update. Update flushes the
 * list, updates each message and drops dead ones. It clears them all when the client player's
 * vehicle exists but is not alive, and then limits how many stay on screen.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;

using System.Collections.ObjectModel;

namespace Bririnia.Gimbal
{
    public sealed class WarningMessageManager
    {
        #region Implementation

        SafeList<WarningMessage> mMessages;

        #endregion

        #region Interface

        public WarningMessageManager()
        {
            mMessages = new SafeList<WarningMessage>();
        }

        /// <summary>
        /// These are static, so every manager shares the same limits and lifespan.
        /// </summary>
        public static int MaxBufferSize = 3;
        public static int HardMaxBufferSize = 4;

        public static float DefaultNaturalLifespan = 6.0f;

        public void Push(WarningMessage message)
        {
            mMessages.SafeInsert(message);
        }

        public ReadOnlyCollection<WarningMessage> Messages
        {
            // Callers get a copy, so later changes to the manager do not alter it.
            get { return new ReadOnlyCollection<WarningMessage>(new List<WarningMessage>(mMessages)); }
        }

        public void Flush()
        {
            mMessages.Flush();
        }

        public void Clear()
        {
            mMessages.Clear();
        }

        internal void Update(GameTime gameTime)
        {
            Flush();

            foreach (WarningMessage item in mMessages)
            {
                item.Update(gameTime);
            }

            mMessages.RemoveAll((WarningMessage item) => { return item.IsDead; });

            if (GimbalGameManager.GimbalInstance.World.ClientPlayer.PrimaryVehicle != null &&
                !GimbalGameManager.GimbalInstance.World.ClientPlayer.PrimaryVehicle.Alive)
            {
                mMessages.Clear();
            }

            if (mMessages.Count > MaxBufferSize)
            {
                int p = mMessages.Count;
                int max = MaxBufferSize;
                // Messages at position MaxBufferSize onward are told to fade on every update while
                // the count is over that soft limit. Those beyond HardMaxBufferSize are removed at
                // once. With 6 messages, positions 3 to 5 fade, then 4 and 5 are removed, leaving
                // 4.
                for (int i = MaxBufferSize; i < mMessages.Count; ++i)
                {
                    mMessages[i].ForceFadeOut(gameTime);
                }
            }

            if (mMessages.Count > HardMaxBufferSize)
            {
                int overFlow = mMessages.Count - HardMaxBufferSize;
                mMessages.RemoveRange(HardMaxBufferSize, overFlow);
            }
        }

        #endregion
    }
}
