/*
 * Gives components that act only through the game's logic, with no body of their own, a shared set
 * of static data: zero mass, moment, drag and radar signature, plus no-clip. Damage is ignored,
 * and each subclass must report which components it drives.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Bririnia.Gimbal
{
	/// <summary>
	/// Base component for things that mostly interact with Gimbal's virtual machine - these devices
	/// don't have a particular physical representation.
	/// </summary>
	[Serializable]
	public abstract class BaseSoftwareComponent : Component
	{
		public BaseSoftwareComponent() { }
		public BaseSoftwareComponent(Vector2 inPos) : base(inPos) {}

		/// <summary>
		/// These values are written to the data object the subclass supplies through
		/// ComponentLevelStaticData. Subclasses that set their own values first and then call
		/// base.LoadStaticData, as the ones here do, end up with 500 hit points, zero mass and
		/// moment, zero drag and zero radar signature.
		/// </summary>
		protected override void LoadStaticData()
		{
			ComponentLevelStaticData.MaxHitPoints = 500;
			ComponentLevelStaticData.OriginalPhysics.Mass = 0;
			ComponentLevelStaticData.OriginalPhysics.Moment = 0;
			ComponentLevelStaticData.ForwardAeroFactor = 0;
			ComponentLevelStaticData.SideAeroFactor = 0;
			ComponentLevelStaticData.RadarCrossSection = 0;
			ComponentLevelStaticData.NoClip = true;

			base.LoadStaticData();
		}

		public override void DoDamage(float dmg, Player killer, Vector2 worldPosition, Component murderWeapon, bool isCollision)
		{
			// no.
		}

		/// <summary>
		/// Returns the components this module sends commands to.
		/// </summary>
		public abstract List<Component> GetControlledComponents();
	}
}
