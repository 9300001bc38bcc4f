using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace Bririnia.Gimbal
{
	/// <summary>
	/// Stores a single return inside the SensorData class. Contains a reference to
	/// the target, and several additional fields for debugging.
	/// </summary>
	public struct SensorReturn
	{
		/// <summary>
		/// Reference to the original Component that has been detected by the
		/// sensor. Can be cloaked.
		/// </summary>
		public Component TargetComponent;

		/// <summary>
		/// Reference to the Component generating this sensor return.
		/// </summary>
		public Component SourceComponent;

		/// <summary>
		/// Distance between this sensor return and its source.
		/// </summary>
		public float Distance;

		/// <summary>
		/// Falloff specific to source and target type.
		/// </summary>
		public float SensorRange;

		/// <summary>
		/// Identifies whether the source of this return was "me",
		/// a friendly component, an enemy, or a friendly or
		/// enemy missile.
		/// </summary>
		public SensorReturnClass Class;

		/// <summary>
		/// Constructor for SensorReturn that takes all of the
		/// class's fields as parameters.
		/// </summary>
		public SensorReturn(Component inTargetComponent, Component inSourceComponent, float inDistance, float inSensorRange, SensorReturnClass inClass)
		{
			TargetComponent = inTargetComponent;
			SourceComponent = inSourceComponent;
			Distance = inDistance;
			SensorRange = inSensorRange;
			Class = inClass;
		}
		
		/// <summary>
		/// True when the target has been reliably detected.
		/// </summary>
		public bool IsConfirmed
		{
			get
			{
				return Distance <= SensorRange;
			}
		}

		/// <summary>
		/// True when the target is within its own confirm distance,
		/// but has not yet come within the actual sensor range
		/// of the source.
		/// </summary>
		public bool IsCresting
		{
			get
			{
				// True while the return still fades in, that is while CrestingProgress is below 1;
				// returns beyond the range count too, and their progress reaches 0 at 800 beyond it.
				return Distance >= (SensorRange - 800.0f);
			}
		}

		/// <summary>
		/// Once Distance passes within the cresting
		/// range of the target, CrestingProgress is a value
		/// between 0 (not cresting or confirmed) and 1 (confirmed)
		/// used to fade in the return as it gets closer to the
		/// source.
		/// </summary>
		public float CrestingProgress
		{
			get
			{
				// Cresting: 0 -> 0.5
				// Confirmed: 0.5 -> not confirmed: 1.0 -> confirmed
				return MathHelper.Clamp(((SensorRange - Distance) / 1600.0f) + 0.5f, 0, 1.0f);
			}
		}
	}

	/// <summary>
	/// Saves data about the known enemies, friend,s enemy and friendly
	/// missiles.
	/// </summary>
	public sealed class SensorData
	{
		// All known tanks
		private List<SensorReturn> mKnownEnemies;
		private List<SensorReturn> mKnownEnemyMissiles;

		private List<SensorReturn> mKnownFriends;
		private List<SensorReturn> mKnownFriendlyMissiles;

		// Myself!
		private SensorReturn mMe;

		/// <summary>
		/// Stores an object on which to lock before iterating the
		/// collections of sensor returns. Due to threading
		/// status updates, sensor sweeps on the ZoneManager,
		/// and behavioral simulation, the AI needs the ability to
		/// atomically iterate the SensorData in the event a
		/// status update containing missile updates tries to
		/// add data to the collections.
		/// </summary>
		public object InstanceLock = new object();

		/// <summary>
		/// Default constructor.
		/// </summary>
		public SensorData()
		{
			mKnownEnemies = new List<SensorReturn>();
			mKnownEnemyMissiles = new List<SensorReturn>();

			mKnownFriends = new List<SensorReturn>();
			mKnownFriendlyMissiles = new List<SensorReturn>();
		}

		/// <summary>
		/// Used by status updates to send and cache data about
		/// what a sensor sweep has found. Copies all
		/// of the collections contained in copyableData into
		/// the corresponding fields of this instance.
		/// </summary>
		public SensorData(SensorData copyableData)
		{
			lock (copyableData.InstanceLock)
			{
				mKnownEnemies = new List<SensorReturn>(copyableData.KnownEnemies);
				mKnownEnemyMissiles = new List<SensorReturn>(copyableData.KnownEnemyMissiles);

				mKnownFriends = new List<SensorReturn>(copyableData.KnownFriends);
				mKnownFriendlyMissiles = new List<SensorReturn>(copyableData.KnownFriendlyMissiles);
			}
		}

		/// <summary>
		/// Collection of SensorReturns for known enemy targets.
		/// </summary>
		public List<SensorReturn> KnownEnemies { get { return mKnownEnemies; } }

		/// <summary>
		/// Collection of SensorReturns for known enemy missiles.
		/// </summary>
		public List<SensorReturn> KnownEnemyMissiles { get { return mKnownEnemyMissiles; } }

		/// <summary>
		/// Collection of SensorReturns for known friendly targets.
		/// </summary>
		public List<SensorReturn> KnownFriends { get { return mKnownFriends; } }

		/// <summary>
		/// Collection of SensorReturns for known friendly missiles.
		/// </summary>
		public List<SensorReturn> KnownFriendlyMissiles { get { return mKnownFriendlyMissiles; } }

		/// <summary>
		/// SensorReturn that corresponds to the target running the AI
		/// that has taken possession of this SensorData instance.
		/// </summary>
		public SensorReturn Me { get { return mMe; } set { mMe = value; } }

		/// <summary>
		/// Clears the enemies, enemy missiles, friendlies, and
		/// friendly missiles from this instance.
		/// </summary>
		public void Clear()
		{
			// The lists are shared with other threads, so changes are made while holding
			// InstanceLock.
			lock (InstanceLock)
			{
				mKnownEnemies.Clear();
				mKnownFriends.Clear();
				mKnownEnemyMissiles.Clear();
				mKnownFriendlyMissiles.Clear();
			}
		}

		/// <summary>
		/// Adds a SensorReturn to either the enemies, enemy missiles,
		/// friendies, friendly missiles, or Me field, depending
		/// on the type of target the return corresponds to.
		/// </summary>
		public void AddSensorReturn(SensorReturn target)
		{
			lock (InstanceLock)
			{
				switch (target.Class)
				{
					case SensorReturnClass.Me:
						Me = target;
						break;
					case SensorReturnClass.Enemy:
						MergeSensorReturnIntoCollection(target, mKnownEnemies);
						break;
					case SensorReturnClass.EnemyMissile:
						MergeSensorReturnIntoCollection(target, mKnownEnemyMissiles);
						break;
					case SensorReturnClass.Friend:
						MergeSensorReturnIntoCollection(target, mKnownFriends);
						break;
					case SensorReturnClass.FriendlyMissile:
						MergeSensorReturnIntoCollection(target, mKnownFriendlyMissiles);
						break;
				}
			}
		}

		/// <summary>
		/// Checks if candidateReturn is already in collection, and if
		/// so, uses the return with the higher cresting progress. Useful
		/// for merging the SensorData of multiple friends.
		/// </summary>
		public static void MergeSensorReturnIntoCollection(SensorReturn candidateReturn, List<SensorReturn> collection)
		{
			for (int i = 0; i < collection.Count; ++i )
			{
				SensorReturn collectionEnemy = collection[i];

				// Match by component reference, so each target appears at most once in a list.
				if (collectionEnemy.TargetComponent == candidateReturn.TargetComponent)
				{
					// Ties keep the existing return, so a merge never swaps in an equally faded
					// copy.
					if (candidateReturn.CrestingProgress > collectionEnemy.CrestingProgress)
					{
						collection[i] = candidateReturn;
					}
					return;
				}
			}

			// Unknown targets are added at the end; this method takes no lock, so callers must
			// hold InstanceLock.
			collection.Add(candidateReturn);
		}

		/// <summary>
		/// Given two pointers to collections, tries to match each
		/// sensor return in the source to a corresponding return
		/// in the merged collection with the same target. When
		/// two matching targets are found, it uses
		/// the one with the higher SensorReturn.CrestingProgress value
		/// and discards the other.
		/// </summary>
		public void MergeCollectionIntoCollection(List<SensorReturn> sourceCollection, List<SensorReturn> mergedCollection)
		{
			foreach (SensorReturn candidate in sourceCollection)
				MergeSensorReturnIntoCollection(candidate, mergedCollection);
		}

		/// <summary>
		/// Merges the donor's own return, friends and enemies, and
		/// optionally its enemy and friendly missiles, into this
		/// instance, matching returns by target. Useful when merging the
		/// SensorData of a "friend" into this instance.
		/// </summary>
		internal void FriendMerge(SensorData donorData, bool shareEnemyMissiles, bool shareFriendlyMissiles)
		{
			// The donor's lock is taken inside this instance's, the order Team.ShareSensorData
			// takes them in (team, then vehicle, then sensor), so its lists are read unchanged.
			lock (InstanceLock)
			lock (donorData.InstanceLock)
			{
				// Merge the donor's eyes into my face!
				if (donorData.Me.TargetComponent != null && donorData.Me.TargetComponent != Me.TargetComponent)
				{
					MergeSensorReturnIntoCollection(donorData.Me, mKnownFriends);
				}

				MergeCollectionIntoCollection(donorData.mKnownFriends, mKnownFriends);
				MergeCollectionIntoCollection(donorData.mKnownEnemies, mKnownEnemies);

				// Missiles are shared only when asked for, while friends and enemies are always
				// merged.
				if (shareEnemyMissiles)
					MergeCollectionIntoCollection(donorData.mKnownEnemyMissiles, mKnownEnemyMissiles);
				if (shareFriendlyMissiles)
					MergeCollectionIntoCollection(donorData.mKnownFriendlyMissiles, mKnownFriendlyMissiles);
			}
		}
	}
}
