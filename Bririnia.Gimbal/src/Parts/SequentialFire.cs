/*
 * Drives a list of linked guns from two inputs so they fire one after another. ComputeDelays
 * spaces the guns evenly over the longest fire period. Update notes the frame a function is
 * pressed and opens gun i once i delays have passed; on release it drops dead guns and rotates the
 * list so the next salvo starts at another gun. Links are added by AddGun, carried across tree
 * copies by FixMyReferences and dropped by the removal hooks.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Bririnia.Gimbal.Parts
{
	/// <summary>
	/// A software component that fires weapons in sequence
	/// </summary>
	[Serializable]
	public sealed class SequentialFire : BaseSoftwareComponent, IDeserializationCallback
	{
		private static ComponentStaticData Data;

		/// <summary>
		/// Starting at float.MinValue lets any gun's period replace them.
		/// </summary>
		private float mMaxPeriodA = float.MinValue;
		private float mMaxPeriodB = float.MinValue;

		/// <summary>
		/// Entries are cast to BaseGun in ComputeDelays and FixMyReferences, so only guns may be
		/// added.
		/// </summary>
		private List<Component> mGuns;
		private float mDelayA, mDelayB;

		/// <summary>
		/// Press times and last-frame input states are not serialized, so a fresh copy starts with
		/// no press in progress.
		/// </summary>
		[NonSerialized]
		private float mStartedFiringA, mStartedFiringB;
		[NonSerialized]
		private bool mLastFrameFunctionA, mLastFrameFunctionB;

		public SequentialFire() { }

		protected override Component GetNewInstance() { return new SequentialFire(); }

		protected override void FixMyReferences(Component originalComponentFromAnotherTree)
		{
			SequentialFire realOldTree = originalComponentFromAnotherTree as SequentialFire; //= ghost, class is the SAME

			// Links from the copied tree are resolved by ComponentID against this tree's root;
			// guns with no match are skipped, and each AddGun recomputes the delays.
			if (realOldTree != null)
				// find my victims - all components are recreated by this point
				if (realOldTree != null)
					foreach (BaseGun gun in realOldTree.mGuns)
					{
						BaseGun my = RootParentAttachment.ResolveIDReference(gun.ComponentID) as BaseGun;
						if (my != null)
							AddGun(my);
					}
		}

		protected override void VirtualNotifyRemoval(Component removedComponent)
		{
			mGuns.Remove(removedComponent);
		}

		protected override void VirtualRemoveAllLinks()
		{
			mGuns.Clear();
		}

		protected override void InstantiateMembers()
		{
			base.InstantiateMembers();
			mGuns = new List<Component>();
		}

		// Actually it doesn't fire - it's a remote control!
		protected override ComponentStaticData ComponentLevelStaticData { get { return Data; } }

		public override bool EditorOkayToLink(Component proposedLink)
		{
			// Rejects non-guns and guns already linked, so the editor cannot add duplicates.
			return proposedLink is BaseGun && !this.Guns.Contains(proposedLink);
		}

		internal override void AssignDefaultControls()
		{
			// Each function that has a description gets the first binding of the designer's
			// default weapon control of the same letter.
			if (!string.IsNullOrEmpty(this.StaticData.DescFunctionA))
				this.InputMappingA.Bind(GimbalGameManager.ClientOptions.InputMappings.DesignerDefaultWeaponA.Bindings[0], true);

			if (!string.IsNullOrEmpty(this.StaticData.DescFunctionB))
				this.InputMappingB.Bind(GimbalGameManager.ClientOptions.InputMappings.DesignerDefaultWeaponB.Bindings[0], true);
		}

		protected override void LoadStaticData()
		{
			Data = new ComponentStaticData(this);
			ComponentLevelStaticData.DisplayName = "Salvo Module";
			ComponentLevelStaticData.Description = "Use this module to fire a group of weapons sequentially, instead of all at once, using a single keypress.";
			ComponentLevelStaticData.DescFunctionA = "Fire A";
			ComponentLevelStaticData.DescFunctionB = "Fire B";
			ComponentLevelStaticData.UnitPrice = 10;

			ComponentLevelStaticData.OriginalPhysics = new Physics();
			ComponentLevelStaticData.MaxHitPoints = 2000f;
			ComponentLevelStaticData.OriginalPhysics.Mass = 1f;
			ComponentLevelStaticData.OriginalPhysics.Moment = 4000;
			ComponentLevelStaticData.RadarCrossSection = 0f;
			ComponentLevelStaticData.ForwardAeroFactor = 1;
			ComponentLevelStaticData.SideAeroFactor = 1;
			ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Vector2(15, 15);
			ComponentLevelStaticData.NoImage = true;
			base.LoadStaticData();
		}

		public void AddGun(Component gun)
		{
			// The gun's own A and B bindings are removed before it joins the list, leaving its
			// functions to be set by Update here.
			gun.UnBindA();
			gun.UnBindB();
			mGuns.Add(gun);
			ComputeDelays();
		}

		public List<Component> Guns { get { return mGuns; } }

		private void ComputeDelays()
		{
			mMaxPeriodA = float.MinValue;
			mMaxPeriodB = float.MinValue;
			
			foreach (BaseGun gun in mGuns)
			{
				if (gun.PeriodA > mMaxPeriodA)
					mMaxPeriodA = gun.PeriodA;

				if (gun.PeriodB > mMaxPeriodB)
					mMaxPeriodB = gun.PeriodB;
			}

			// Example: three guns whose longest PeriodA is 0.6 give mDelayA 0.2. When culling
			// empties the list the quotient is not finite, but no gun remains to read it.
			mDelayA = mMaxPeriodA / (float)mGuns.Count;
			mDelayB = mMaxPeriodB / (float)mGuns.Count;
		}

		private void CullDeadGuns()
		{
			int c = mGuns.Count;
			// Delays are recomputed only when at least one gun was removed.
			mGuns.RemoveAll(item => !item.Alive);
			if (mGuns.Count < c)
				ComputeDelays();
		}

		private void ReSequenceGuns()
		{
			if (mGuns.Count > 1)
			{
				// Moves the first gun to the end, e.g. [g1,g2,g3] becomes [g2,g3,g1]; with one gun
				// or none nothing changes.
				Component zeroth = mGuns[0];
				mGuns.RemoveAt(0);
				mGuns.Add(zeroth);
			}
		}

		internal override void VirtualAudit()
		{
			if (!InputMappingA.IsBound && !InputMappingB.IsBound)
				GimbalGameManager.ScreenManager.PushNotification(new Notification("Warning: " + this.StaticData.DisplayName + " has no controls bound."));

			if (this.Guns.Count == 0)
				GimbalGameManager.ScreenManager.PushNotification(new Notification("Warning: " + this.StaticData.DisplayName + " is not controlling any guns."));

		}

		public override void Update(GameTime gameTime)
		{
			if (!mActive)
			{
				FunctionA = false;
				FunctionB = false;
				base.Update(gameTime);
				return;
			}

			// Fire sequentially
			float nowTime = (float)gameTime.TotalGameTime.TotalSeconds;

			// A rising edge, off last frame and on now, records when the press began.
			if (!mLastFrameFunctionA && FunctionA)
				mStartedFiringA = nowTime;

			if (!mLastFrameFunctionB && FunctionB)
				mStartedFiringB = nowTime;


			// Guns are driven only while exactly one function is held; holding both, or neither,
			// clears every gun's functions.
			if ((FunctionA || FunctionB) && !(FunctionA && FunctionB))
			{
				for (int i = 0; i < mGuns.Count; i++)
				{
					if (i == 0)
					{
						mGuns[i].FunctionA = FunctionA;
						mGuns[i].FunctionB = FunctionB;
					}
					else
					{
						// With mDelayA 0.2 and a press at t=10, gun 0 fires at once, gun 1 after
						// 10.2 and gun 2 after 10.4.
						mGuns[i].FunctionA = FunctionA && nowTime > mStartedFiringA + mDelayA * i;
						mGuns[i].FunctionB = FunctionB && nowTime > mStartedFiringB + mDelayB * i;
					}
				}
			}
			else
			{
				for (int i = 0; i < mGuns.Count; i++)
				{
					mGuns[i].FunctionA = false;
					mGuns[i].FunctionB = false;
				}
			}
			
			// if released, cull and resequence
			if ((mLastFrameFunctionA && !FunctionA) || (mLastFrameFunctionB && !FunctionB))
			{
				// Release of either function triggers this, so the next press opens with the
				// following gun in the list.
				CullDeadGuns();
				ReSequenceGuns();
			}

			// Saved last so the next frame's edge checks compare against this frame.
			mLastFrameFunctionA = FunctionA;
			mLastFrameFunctionB = FunctionB;
			base.Update(gameTime);
		}

		public override List<Component> GetControlledComponents()
		{
			// A copy is returned, so changing it does not alter mGuns.
			List<Component> l = new List<Component>();
			l.AddRange(mGuns);
			return l;
		}


	}
}
