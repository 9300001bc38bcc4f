/*
 * Tracks, for one vehicle, per-AmmoType weapon counts, capacities, current counts and
 * lockable-weapon counts, with an entry for every enum value so lookups by type never miss. Update
 * zeroes the missile-style counts and all lockable counts, then rebuilds them by walking the
 * vehicle's component tree from its core component. It also plays an out-of-ammo sound once per
 * type for the client player's vehicle. Firing code spends ammo through GetAndUseAmmo, and
 * GetAndSetAmmoChanges reports which non-missile counts moved since its last call.
 * AddActiveMissile keeps live missile components within capacity by destroying the oldest.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Bririnia.Gimbal
{
	public sealed class AmmoManager
	{
		private Dictionary<AmmoType, int> mWeaponCounts;
		private Dictionary<AmmoType, int> mAmmoCapacities;
		private Dictionary<AmmoType, int> mAmmoCounts;
		/// <summary>
		/// Snapshot of mAmmoCounts taken by GetAndSetAmmoChanges; null until its first call.
		/// </summary>
		private Dictionary<AmmoType, int> mOldAmmoCounts;
		private Dictionary<AmmoType, int> mLockables;
		/// <summary>
		/// Live missile components per type, oldest first; only types for which DisplaysAsMissiles
		/// is true get a list.
		/// </summary>
		private Dictionary<AmmoType, List<Component>> mActiveMissiles;
		/// <summary>
		/// Per-type flag that makes Update play the out-of-ammo sound once; after construction only
		/// Clear sets it back to false.
		/// </summary>
		private Dictionary<AmmoType, bool> mAmmoSpentSoundIssued;
		private Vehicle mVehicle;

		#region Static methods

		/// <summary>
		/// These six types are the ones ResetMissileCounts zeroes each Update before their counts
		/// and capacities are summed again from component reports. GetAndSetAmmoChanges also skips
		/// them.
		/// </summary>
		internal static bool DisplaysAsMissiles(AmmoType ammTyp)
		{
			switch (ammTyp)
			{
				case AmmoType.LightMissile:
				case AmmoType.LRMissile:
				case AmmoType.Torpedo:
				case AmmoType.Bomb:
				case AmmoType.Mine:
				case AmmoType.Bison:
					return true;

				default:
					return false;
			}
		}

		/// <summary>
		/// Any value without a case falls out of the switch to "Undefined Ammo Type".
		/// </summary>
		public static string GetAmmoDisplayName(AmmoType ammTyp)
		{
			switch (ammTyp)
			{
				case AmmoType.None:
					return "None";

				case AmmoType.LightMissile:
					{
						return "Light Missile";
					}

				case AmmoType.LRMissile:
					{
						return "LR Missile";
					}

				case AmmoType.Torpedo:
					{
						return "Torpedo";
					}

				case AmmoType.Bison:
					{
						return "Bison";
					}

				case AmmoType.Bomb:
					{
						return "HE Bomb";
					}

				case AmmoType.Mine:
					{
						return "Mine";
					}

				case AmmoType.Bullet38mm:
					{
						return "38mm";
					}

				case AmmoType.Bullet41mm:
					{
						return "41mm";
					}

				case AmmoType.Flak:
					{
						return "Flak";
					}

				case AmmoType.Flare:
					{
						return "Flare";
					}

				case AmmoType.AirBurst:
					{
						return "Burst";
					}

				case AmmoType.SmallBurst:
					{
						return "41mm HE";
					}

				case AmmoType.PacketCharge:
					{
						return "Packet";
					}

				case AmmoType.EnergyCharge:
					{
						return "Charge";
					}

				case AmmoType.Shell120mm:
					{
						return "120mm HE";
					}

				case AmmoType.Shell50mm:
					{
						return "50mm HE";
					}

				case AmmoType.RailShot:
					{
						return "Rail Shot";
					}

				default:
					break;
			}

			return "Undefined Ammo Type";
		}

		#endregion // Static methods

		/// <summary>
		/// Seeding every enum value with zero lets the other methods index the tables directly
		/// without KeyNotFoundException.
		/// </summary>
		public AmmoManager(Vehicle ownerVehicle)
		{
			this.mVehicle = ownerVehicle;
			this.mWeaponCounts = new Dictionary<AmmoType, int>();
			this.mAmmoCapacities = new Dictionary<AmmoType, int>();
			this.mAmmoCounts = new Dictionary<AmmoType, int>();
			this.mLockables = new Dictionary<AmmoType, int>();
			this.mActiveMissiles = new Dictionary<AmmoType, List<Component>>();
			this.mAmmoSpentSoundIssued = new Dictionary<AmmoType, bool>();

			foreach (AmmoType ammTyp in Enum.GetValues(typeof(AmmoType)))
			{
				this.mWeaponCounts[ammTyp] = 0;
				this.mAmmoCapacities[ammTyp] = 0;
				this.mAmmoCounts[ammTyp] = 0;
				this.mLockables[ammTyp] = 0;
				this.mAmmoSpentSoundIssued[ammTyp] = false;

				if (AmmoManager.DisplaysAsMissiles(ammTyp))
				{
					this.mActiveMissiles[ammTyp] = new List<Component>();
				}
			}
		}

		/// <summary>
		/// Copies the vehicle reference and the four count tables, but starts with fresh sound
		/// flags and empty missile lists, so live missile components stay tracked by the prototype.
		/// </summary>
		public AmmoManager(AmmoManager prototype)
		{
			this.mVehicle = prototype.mVehicle;
			this.mWeaponCounts = new Dictionary<AmmoType, int>(prototype.mWeaponCounts);
			this.mAmmoCapacities = new Dictionary<AmmoType, int>(prototype.mAmmoCapacities);
			this.mAmmoCounts = new Dictionary<AmmoType, int>(prototype.mAmmoCounts);
			this.mLockables = new Dictionary<AmmoType, int>(prototype.mLockables);

			this.mAmmoSpentSoundIssued = new Dictionary<AmmoType, bool>();
			this.mActiveMissiles = new Dictionary<AmmoType, List<Component>>();
			foreach (AmmoType ammTyp in Enum.GetValues(typeof(AmmoType)))
			{
				this.mAmmoSpentSoundIssued[ammTyp] = false;

				if (AmmoManager.DisplaysAsMissiles(ammTyp))
				{
					this.mActiveMissiles[ammTyp] = new List<Component>();
				}
			}
		}

		/// <summary>
		/// Zeroes the four tables and the sound flags; the active missile lists and mOldAmmoCounts
		/// are left as they are.
		/// </summary>
		public void Clear()
		{
			this.mWeaponCounts.Clear();
			this.mAmmoCapacities.Clear();
			this.mAmmoCounts.Clear();
			this.mLockables.Clear();

			foreach (AmmoType ammTyp in Enum.GetValues(typeof(AmmoType)))
			{
				this.mWeaponCounts[ammTyp] = 0;
				this.mAmmoCapacities[ammTyp] = 0;
				this.mAmmoCounts[ammTyp] = 0;
				this.mLockables[ammTyp] = 0;
				this.mAmmoSpentSoundIssued[ammTyp] = false;
			}
		}

		/// <summary>
		/// Appends first, then trims from the front until the list fits capacity. Example: capacity
		/// 2 with two live missiles, adding a third destroys the oldest. With capacity 0 the new
		/// missile itself is destroyed. A type without a list throws KeyNotFoundException.
		/// </summary>
		public void AddActiveMissile(AmmoType ammType, Component comp)
		{
			List<Component> missileList = this.mActiveMissiles[ammType];
			int capacity = this.GetCapacity(ammType);

			missileList.Add(comp);

			while (missileList.Count > capacity)
			{
				missileList[0].Destroy();
				missileList.RemoveAt(0);
			}
		}

		/// <summary>
		/// Destroys each tracked missile; the components stay in their lists.
		/// </summary>
		public void KillActiveMissiles()
		{
			foreach (KeyValuePair<AmmoType, List<Component>> kvp in this.mActiveMissiles)
			{
				foreach (Component missile in kvp.Value)
				{
					missile.Destroy();
				}
			}
		}

		/// <summary>
		/// Also true when every capacity is zero.
		/// </summary>
		public bool OutOfAmmo
		{
			get
			{
				foreach (AmmoType ammTyp in Enum.GetValues(typeof(AmmoType)))
				{
					if (this.mAmmoCounts[ammTyp] > 0)
					{
						return false;
					}
				}

				return true;
			}
		}

		/// <summary>
		/// For missile-style types the next Update replaces these values with what the components
		/// report.
		/// </summary>
		public void Reload()
		{
			foreach (AmmoType ammTyp in Enum.GetValues(typeof(AmmoType)))
			{
				this.mAmmoCounts[ammTyp] = this.mAmmoCapacities[ammTyp];
			}
		}

		public void RegisterWeaponChange(AmmoType ammoType, int changeAmount)
		{
			this.mWeaponCounts[ammoType] += changeAmount;
		}

		/// <summary>
		/// Adds a signed delta, floors capacity at zero, then pulls the count into the new range.
		/// Example: capacity 10, count 8, delta -5 gives capacity 5 and count 5.
		/// </summary>
		public void RegisterCapacityChange(AmmoType ammoType, int changeAmount)
		{
			this.mAmmoCapacities[ammoType] += changeAmount;
			this.mAmmoCapacities[ammoType] = Utility.Clamp(this.mAmmoCapacities[ammoType], 0, Int32.MaxValue);
			this.mAmmoCounts[ammoType] = Utility.Clamp(this.mAmmoCounts[ammoType], 0, this.mAmmoCapacities[ammoType]);
		}

		public int GetWeaponCount(AmmoType ammoType)
		{
			return this.mWeaponCounts[ammoType];
		}

		public int GetCapacity(AmmoType ammoType)
		{
			return this.mAmmoCapacities[ammoType];
		}

		public int GetCount(AmmoType ammoType)
		{
			return this.mAmmoCounts[ammoType];
		}

		/// <summary>
		/// Writes the count without clamping it against capacity, unlike AddOrRemoveAmmoCount.
		/// </summary>
		internal void SetCount(AmmoType ammoType, int amount)
		{
			this.mAmmoCounts[ammoType] = amount;
		}

		public int GetLockableCount(AmmoType ammoType)
		{
			return this.mLockables[ammoType];
		}

		public void Update()
		{
			// The resets must come before the recursive queries, because the queries only add to
			// the tables; skipping them would make the sums grow on every call.
			this.ResetMissileCounts();
			this.ResetLockableCounts();

			if (this.mVehicle != null)
			{
				this.QueryVehicleForMissilesRecursive(this.mVehicle.CoreComponent);
				this.QueryVehicleForLockableWeaponsRecursive(this.mVehicle.CoreComponent);
			}

			// Fires for each type with a positive capacity and a zero count whose flag is still
			// clear.
			if (mVehicle != null && mVehicle.OwnerPlayer.IsClientPlayer)
			{
				foreach (AmmoType ammoTyp in Enum.GetValues(typeof(AmmoType)))
				{
					if (mAmmoCapacities[ammoTyp] > 0 && mAmmoCounts[ammoTyp] == 0 && !mAmmoSpentSoundIssued[ammoTyp])
					{
						mAmmoSpentSoundIssued[ammoTyp] = true;
						GimbalGameManager.SoundManager.Play("outofammo");
					}
				}
			}
		}

		private void ResetMissileCounts()
		{
			this.mAmmoCounts[AmmoType.LightMissile] = 0;
			this.mAmmoCapacities[AmmoType.LightMissile] = 0;
			this.mAmmoCounts[AmmoType.LRMissile] = 0;
			this.mAmmoCapacities[AmmoType.LRMissile] = 0;
			this.mAmmoCounts[AmmoType.Bomb] = 0;
			this.mAmmoCapacities[AmmoType.Bomb] = 0;
			this.mAmmoCounts[AmmoType.Mine] = 0;
			this.mAmmoCapacities[AmmoType.Mine] = 0;
			this.mAmmoCounts[AmmoType.Torpedo] = 0;
			this.mAmmoCapacities[AmmoType.Torpedo] = 0;
			this.mAmmoCounts[AmmoType.Bison] = 0;
			this.mAmmoCapacities[AmmoType.Bison] = 0;
		}

		private void ResetLockableCounts()
		{
			foreach (AmmoType ammTyp in Enum.GetValues(typeof(AmmoType)))
			{
				this.mLockables[ammTyp] = 0;
			}
		}

		/// <summary>
		/// Depth-first walk of the component and its child attachments. Positive reported counts
		/// and capacities are added under the reported type; zero or negative reports add nothing.
		/// </summary>
		private void QueryVehicleForMissilesRecursive(Component comp)
		{
			AmmoType ammType = AmmoType.None;
			int ammCount = 0;
			int ammCapacity = 0;

			comp.ReportMissileCounts(out ammType, out ammCount, out ammCapacity);

			if (ammCount > 0)
			{
				mAmmoCounts[ammType] += ammCount;
			}

			if (ammCapacity > 0)
			{
				mAmmoCapacities[ammType] += ammCapacity;
			}

			foreach (Component childComp in comp.ChildAttachments)
			{
				QueryVehicleForMissilesRecursive(childComp);
			}
		}

		/// <summary>
		/// Same walk as the missile query, summing positive lockable counts per reported type.
		/// </summary>
		private void QueryVehicleForLockableWeaponsRecursive(Component comp)
		{
			AmmoType ammType = AmmoType.None;
			int lockableCount = 0;

			comp.ReportLockableCounts(out ammType, out lockableCount);

			if (lockableCount > 0)
			{
				this.mLockables[ammType] += lockableCount;
			}

			foreach (Component childComp in comp.ChildAttachments)
			{
				this.QueryVehicleForLockableWeaponsRecursive(childComp);
			}
		}

		/// <summary>
		/// Returns true without spending when the type is None or IsInfinite is set. Otherwise it
		/// spends only when the full cost is available: count 3 with cost 2 leaves 1 and returns
		/// true, while count 1 with cost 2 returns false and leaves 1.
		/// </summary>
		internal bool GetAndUseAmmo(AmmoType ammoType, int ammoUsedForThisShot)
		{
			if (ammoType == AmmoType.None || IsInfinite)
			{
				return true;
			}

			if (this.mAmmoCounts[ammoType] >= ammoUsedForThisShot)
			{
				this.mAmmoCounts[ammoType] -= ammoUsedForThisShot;

				if (this.mAmmoCounts[ammoType] < 0)
				{
					mAmmoCounts[ammoType] = 0;
				}

				return true;
			}

			return false;
		}

		public bool IsInfinite
		{
			get;
			set;
		}

		/// <summary>
		/// Reflects the lockable counts from the most recent Update.
		/// </summary>
		public bool HasLockingWeapons
		{
			get
			{
				foreach (AmmoType ammTyp in Enum.GetValues(typeof(AmmoType)))
				{
					if (this.mLockables[ammTyp] > 0)
					{
						return true;
					}
				}

				return false;
			}
		}

		/// <summary>
		/// Applies a signed delta and clamps into 0..capacity. Example: capacity 20, count 18,
		/// delta +5 gives 20.
		/// </summary>
		internal void AddOrRemoveAmmoCount(AmmoType ammoType, int deltaCount)
		{
			mAmmoCounts[ammoType] += deltaCount;
			mAmmoCounts[ammoType] = Utility.Clamp(mAmmoCounts[ammoType], 0, mAmmoCapacities[ammoType]);
		}

		public bool HasAnyCapacity
		{
			get
			{
				foreach (AmmoType ammTyp in Enum.GetValues(typeof(AmmoType)))
				{
					if (mAmmoCapacities[ammTyp] > 0)
					{
						return true;
					}
				}

				return false;
			}
		}

		/// <summary>
		/// Reports non-missile types whose count differs from the snapshot, then snapshots every
		/// type. On the first call the snapshot starts at zero, so each non-missile type with a
		/// positive count is reported. Example: count 30 at the last call and 28 now gives one
		/// entry with NewAmount 28.
		/// </summary>
		internal List<AmmoChangeData> GetAndSetAmmoChanges()
		{
			if (mOldAmmoCounts == null)
			{
				mOldAmmoCounts = new Dictionary<AmmoType, int>(mAmmoCounts.Count);
				foreach (AmmoType ammTyp in Enum.GetValues(typeof(AmmoType)))
				{
					mOldAmmoCounts[ammTyp] = 0;
				}
			}

			List<AmmoChangeData> retVal = new List<AmmoChangeData>();
			foreach (AmmoType ammTyp in Enum.GetValues(typeof(AmmoType)))
			{
				if (!AmmoManager.DisplaysAsMissiles(ammTyp) &&
					mOldAmmoCounts[ammTyp] != mAmmoCounts[ammTyp])
				{
					AmmoChangeData demo = new AmmoChangeData();
					demo.AmmoType = ammTyp;
					demo.NewAmount = mAmmoCounts[ammTyp];
					retVal.Add(demo);
				}
			}
			// The snapshot is refreshed after the diff, for missile-style types too, so the next
			// call compares against this call's values.
			foreach (AmmoType ammTyp in Enum.GetValues(typeof(AmmoType)))
			{
				mOldAmmoCounts[ammTyp] = mAmmoCounts[ammTyp];
			}

			return retVal;
		}
	}
}
