/*
 * Keeps the on-screen chat buffer. Say stores each message with non-empty text in a SafeList,
 * plays a chat sound unless it is a team-colored notice, and echoes every message to the console.
 * Update, called once per frame, first calls Flush on the list, then ages each message, drops dead
 * ones, fades entries past MaxBufferSize and cuts entries past HardMaxBufferSize.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Bririnia.Crude;

namespace Bririnia.Gimbal
{
    public sealed class Chat
    {
        /// <summary>
        /// Soft limit: in Update, entries from this index on are forced to fade out.
        /// </summary>
        public static int MaxBufferSize = 6;
        /// <summary>
        /// Hard limit: with 15 messages and a limit of 12, Update removes the 3 entries at indices
        /// 12 to 14 at once.
        /// </summary>
        public static int HardMaxBufferSize = 12;

        private SafeList<ChatMessage> mMessages;
        public static float DefaultNaturalLifespan = 24; 

        public Chat()
        {
            mMessages = new SafeList<ChatMessage>();
        }

        public void Say(ChatMessage message)
        {
            // Null or empty text is neither stored nor sounded, but it still reaches the console
            // below.
            if (!string.IsNullOrEmpty(message.Text))
            {
                mMessages.SafeInsert(message);
                if (message.MessageType != MessageType.TeamColoredNotice)
                {
                    GimbalGameManager.SoundManager.Play("chat");
                }
            }
            GimbalGameManager.Console.Push(message.ToString());
        }

        public System.Collections.ObjectModel.ReadOnlyCollection<ChatMessage> Messages
        {
            // Copies into a new List, so callers get a snapshot that later inserts and removals do
            // not change.
            get { return new System.Collections.ObjectModel.ReadOnlyCollection<ChatMessage>(new List<ChatMessage>(mMessages)); }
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
            foreach (ChatMessage message in mMessages)
            {
                message.Update(gameTime);
            }
            mMessages.RemoveAll(delegate(ChatMessage item) { return item.IsDead; });
            if (mMessages.Count > MaxBufferSize)
            {
                // With 9 messages and a soft limit of 6, entries 6, 7 and 8 get ForceFadeOut on
                // every frame they remain.
                for (int i = MaxBufferSize; i < mMessages.Count; i++)
                {
                    mMessages[i].ForceFadeOut(gameTime);
                }
            }
            if (mMessages.Count > HardMaxBufferSize)
            {
                int exc = mMessages.Count - HardMaxBufferSize;
                mMessages.RemoveRange(HardMaxBufferSize, exc);
            }
        }
    }
}
