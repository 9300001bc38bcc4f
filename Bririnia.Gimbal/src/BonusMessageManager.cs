/*
 * Keeps a bounded list of bonus messages. Push adds through the list's SafeInsert, and the
 * per-frame Update flushes the list, updates every message, drops dead ones, fades out any message
 * from index MaxBufferSize on, then trims the list to HardMaxBufferSize.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.Xna.Framework;

namespace Bririnia.Gimbal
{
	public sealed class BonusMessageManager
	{
		SafeList<BonusMessage> mMessages;
		public static int MaxBufferSize = 3;
		public static int HardMaxBufferSize = 4;
		public static float DefaultNaturalLifespan = 5;

		public BonusMessageManager()
		{
			mMessages = new SafeList<BonusMessage>();
		}

		public void Push( BonusMessage message )
		{
			// for thread safety (this may get accessed by
			// a background thread (the calling thread) )
			mMessages.SafeInsert( message );
		}

		public ReadOnlyCollection<BonusMessage> Messages
		{
			get
			{
				// Copies into a new List so callers get a snapshot that Update's later removals
				// cannot change.
				return new ReadOnlyCollection<BonusMessage>( new List<BonusMessage>( mMessages ) );
			}
		}

		public void Flush()
		{
			mMessages.Flush();
		}

		public void Clear()
		{
			mMessages.Clear();
		}

		internal void Update( GameTime gameTime )
		{
			Flush();

			foreach( BonusMessage bm in mMessages )
			{
				bm.Update( gameTime );
			}

			mMessages.RemoveAll( item => item.IsDead );

			// With the defaults, six live messages have indices 3 to 5 forced to fade, then the
			// trim below keeps only indices 0 to 3.
			for( int i = MaxBufferSize; i < mMessages.Count; ++i )
			{
				mMessages[ i ].ForceFadeOut( gameTime );
			}

			if( mMessages.Count > HardMaxBufferSize )
			{
				int removeCount = mMessages.Count - HardMaxBufferSize;
				mMessages.RemoveRange( HardMaxBufferSize, removeCount );
			}
		}
	}
}
