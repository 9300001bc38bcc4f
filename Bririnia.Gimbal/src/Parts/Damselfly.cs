/*
 * Defines a light hull platform. Its static data sets name, price, hit points, mass, moment, drag
 * factors, engine hum and camera offset, and its decal setup adds a blinking light, two strobes
 * and a mach-wave effect.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Bririnia.Gimbal.Parts
{
	[Serializable]
	public sealed class Damselfly : Component
	{
		/// <summary>
		/// Shared by every Damselfly; LoadStaticData replaces it, and ComponentLevelStaticData
		/// returns it.
		/// </summary>
		private static ComponentStaticData Data;

		public Damselfly() { }
		public Damselfly(Vector2 inPos) : base(inPos) { }


		protected override Component GetNewInstance() { return new Damselfly(); }

		public override void VirtualBuildDecals()
		{
			base.VirtualBuildDecals();

			// Lights
			EasyAddBlinky(119, 97); // top
			// The two strobes share size and period but start 0.1 apart, so they flash in turn.
			AddGlowyDecalToThis(new Strobe(ImagePos(147, 88), 0.6f, 3.2f, 0, 0.1f));
			AddGlowyDecalToThis(new Strobe(ImageMir(129, 148), 0.6f, 3.2f, 0.1f, 0.1f));


			// The mach wave sits at the part's local origin.
			MachWave machWave = new MachWave(new Vector2(0, 0));
			AddDecalToThis(machWave);

		}

		protected override ComponentStaticData ComponentLevelStaticData { get { return Data; } }
		protected override void LoadStaticData()
		{
			// Data must be assigned first, because every ComponentLevelStaticData access below
			// reads it.
			Data = new ComponentStaticData(this);
			ComponentLevelStaticData.DisplayName = "Damselfly Platform";
			ComponentLevelStaticData.Description = "The ZR-40 Damselfly exhibits large mounting surfaces and low mass for maneuverability.";
			ComponentLevelStaticData.UnitPrice = 370;

			ComponentLevelStaticData.OriginalPhysics = new Physics();
			ComponentLevelStaticData.MaxHitPoints = 210f;
			ComponentLevelStaticData.OriginalPhysics.Mass = 90;
			ComponentLevelStaticData.OriginalPhysics.Moment = 520000;
			ComponentLevelStaticData.RadarCrossSection = 0.8f;
			ComponentLevelStaticData.ForwardAeroFactor = 16;
			ComponentLevelStaticData.SideAeroFactor = 80;
			ComponentLevelStaticData.DroneSound = "ship_hum_a_high";
			ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Vector2(128, 101);
			// The focal offset is relative to the centre of mass: (133,87) minus (128,101) gives
			// (5,-14).
			ComponentLevelStaticData.CameraFocalOffset =  new Vector2(133,87) - ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass;
			LoadBaseTexture("damselfly");
			base.LoadStaticData();
		}
	}
}
