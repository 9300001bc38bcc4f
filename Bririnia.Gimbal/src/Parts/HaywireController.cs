/*
 * Provides a host-side controller that randomly drives a set of registered components. While
 * active, and while the owner vehicle is not on an insertion vehicle, each update sets FunctionA
 * on every registered component, except that, with probability mProbabilityOfFire, a component
 * gets FunctionB instead. With the default 0.03, that is roughly 3 updates in 100 per component.
 * FunctionA on the controller turns it on; FunctionB turns it off and also deactivates every
 * controlled component. Non-host worlds skip the whole update.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Bririnia.Gimbal.Parts
{
	[Serializable]
	public sealed class HaywireController : BaseSoftwareComponent, IDeserializationCallback
	{
		private static ComponentStaticData Data;

		/// <summary>
		/// Filled only through AddControlledComponent. InstantiateMembers creates the list, so it
		/// must run before any component is added.
		/// </summary>
		List<Component> mControlledComponents;
		/// <summary>
		/// Chance, per component per update, of setting FunctionB instead of FunctionA.
		/// </summary>
		private float mProbabilityOfFire = 0.03f;

		public HaywireController()
			: base()
		{
		}

		public HaywireController(float inProbabilityOfFire)
		{
			mProbabilityOfFire = inProbabilityOfFire;
		}

		protected override Component GetNewInstance()
		{
			return new HaywireController();
		}

		protected override void InstantiateMembers()
		{
			base.InstantiateMembers();
			mControlledComponents = new List<Component>();
		}

		protected override ComponentStaticData ComponentLevelStaticData
		{
			get { return Data; }
		}
		protected override void LoadStaticData()
		{
			Data = new ComponentStaticData(this);
			ComponentLevelStaticData.DisplayName = "Zombie Control";
			ComponentLevelStaticData.Description = "";
			ComponentLevelStaticData.UnitPrice = 1;
			ComponentLevelStaticData.OriginalPhysics = new Physics();
			ComponentLevelStaticData.MaxHitPoints = 5;
			ComponentLevelStaticData.OriginalPhysics.Mass = 1f;
			ComponentLevelStaticData.OriginalPhysics.Moment = 4000f;
			ComponentLevelStaticData.RadarCrossSection = 0.00f;
			ComponentLevelStaticData.ForwardAeroFactor = 1f;
			ComponentLevelStaticData.SideAeroFactor = 1f;
			ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Vector2(64 / 2, 64 / 2);
			base.LoadStaticData();

		}

		public void AddControlledComponent(Component inComponent)
		{
			mControlledComponents.Add(inComponent);
		}

		public override void Update(GameTime gameTime)
		{
			// On a non-host world, this returns before base.Update as well.
			if(!this.World.IsGameHost)
				return;

			if (this.FunctionA)
			{
				this.Active = true;
			}
			if (this.FunctionB)
			{
				this.Active = false;
				// Switching off also stops each controlled component and clears its flags.
				foreach (Component comp in mControlledComponents)
				{
					comp.Active = false;
					comp.FunctionA = false;
					comp.FunctionB = false;
				}
				this.FunctionA = false;
				this.FunctionB = false;
			}
			// While on an insertion vehicle, the controller idles without touching the controlled
			// components, so they keep whatever flags they were last given.
			if (!this.Active || this.OwnerVehicle.IsOnInsertionVehicle)
			{
				this.FunctionA = false;
				this.FunctionB = false;
				base.Update(gameTime);
				return;
			}

			foreach (Component comp in mControlledComponents)
			{
				// Random values at or below mProbabilityOfFire select FunctionB; higher values
				// select FunctionA.
				if (Utility.Random.Next_f() > mProbabilityOfFire)
				{
					comp.FunctionA = true;
					comp.FunctionB = false;
				}
				else
				{
					comp.FunctionA = false;
					comp.FunctionB = true;
				}
			}

			base.Update(gameTime);
		}

		public override List<Component> GetControlledComponents()
		{
			// Returns a copy, so callers can change the returned list without altering the
			// internal one.
			List<Component> controlledComponents = new List<Component>();
			controlledComponents.AddRange(this.mControlledComponents);
			return controlledComponents;
		}

	}
}
