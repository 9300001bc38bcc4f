/*
 * Mothership is the carrier hull component. LoadStaticData fills the static data record that all
 * instances share. VirtualBuildComponents adds radar, an engine, four thrusters, fins, a spin
 * controller, carrier guidance and fifteen turret mounts chosen by server options.
 * VirtualBuildDecals adds landing arrays, strobes and nav lights. Attachment and decal positions
 * are pixel coordinates on the hull image, shifted by the negated image center of mass. Update
 * reloads the owning vehicle on a fixed interval when this instance is the game host, and DoDamage
 * and DoDamageEffects turn incoming damage into gibs and fire decals.
 */
using System;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using StringBuilder = System.Text.StringBuilder;

namespace Bririnia.Gimbal.Parts
{
	//--------------------------------------------------------------------------------------
	[Serializable]
	public sealed class Mothership : Component
	{
		/// <summary>
		/// Seconds between automatic reloads in Update; converted to a TimeSpan through
		/// Utility.GetTimeSpanInSeconds.
		/// </summary>
		public const float MothershipResupplyTimeInSeconds = 20.0f;

		/// <summary>
		/// Scaled by the server CarrierArmor option in LoadStaticData; with a factor of 1.5 the
		/// hull gets 48000 hit points.
		/// </summary>
		public const float BaseHitPoints = 32000.0f;
		/// <summary>
		/// Passed as the firing arc to every turret that PlaceCarrierConfig mounts.
		/// </summary>
		public const float CarrierFiringArc = 5.8904862f;

		/// <summary>
		/// Shared by all Mothership instances; assigned in LoadStaticData and returned by
		/// ComponentLevelStaticData.
		/// </summary>
		internal static ComponentStaticData Data;

		/// <summary>
		/// Set once in VirtualBuildComponents; the same engine object is bound to Up and Down and,
		/// when patrols are on, given to carrier guidance.
		/// </summary>
		[NonSerialized]
		private MothershipEngine mEngine;

		/// <summary>
		/// Game time of the last reload. Both VirtualBuildComponents and Update set it, and it is
		/// not serialized, so it holds a zero TimeSpan until the first build.
		/// </summary>
		[NonSerialized]
		private TimeSpan mLastResupply;

		/// <summary>
		/// Guards VirtualBuildComponents so attachments are added only once per instance, even if
		/// the build runs again.
		/// </summary>
		[NonSerialized]
		private bool mVirtualBuilt; //for client

		//----------------------------------------------------------------------------------
		public Mothership()
			: base()
		{ }
		public Mothership(Vector2 inPos)
			: base(inPos)
		{ }

		/// <summary>
		/// Returns a fresh Mothership from the parameterless constructor without copying any state
		/// from this instance.
		/// </summary>
		protected override Component GetNewInstance()
		{
			return new Mothership();
		}

		//----------------------------------------------------------------------------------

        protected override ComponentStaticData ComponentLevelStaticData
        {
            get { return Data; }
        }
		
		/// <summary>
		/// World point 2000 units from the hull along its physics direction; with a direction of
		/// (1,0) at position (100,50) it is (2100,50).
		/// </summary>
		public Vector2 RunwayEndPoint
		{
			get { return mPhysics.Position + mPhysics.Direction * 2000.0f; }
		}
		//----------------------------------------------------------------------------------
		public override void VirtualBuildComponents()
		{
			// Runs before the build guard, so every call restarts the resupply timer even when the
			// attachments already exist.
			mLastResupply = Utility.TempGameTime.TotalGameTime;

			if (mVirtualBuilt == true)
				return;
			mVirtualBuilt = true;

			// Negating the image center of mass turns a pixel coordinate into an offset from that
			// center: with a center of (387,680), pixel (424,1071) becomes (37,391).
			Vector2 imageCenterOfMass = -OriginalPhysics.ImageCenterOfMass; //LocalRadarPosition

			// The radar is placed through ImagePos rather than the center-of-mass offset used for
			// the parts below.
			AddAttachmentToThis(new GoodRadar(ImagePos(270, 759)));

			// The engine offset is used as given, without the image center shift; Up and Down
			// drive it through bindings A and B.
			mEngine = new MothershipEngine((new Vector2(0, 566)));
			mEngine.BindA(new Binding(Keys.Up));
			mEngine.BindB(new Binding(Keys.Down));
			AddAttachmentToThis(mEngine);

			// Two thrusters near the top of the image and two near the bottom, each pair angled
			// +PiOver2 and -PiOver2. They must exist before the spin controller is built, because
			// the controller receives these same objects.
			BaseThruster thrusterPort1 = new MothershipThruster(new Vector2(250, 236) + imageCenterOfMass, MathHelper.PiOver2);
			BaseThruster thrusterPort2 = new MothershipThruster(new Vector2(555, 185) + imageCenterOfMass, -MathHelper.PiOver2);
			BaseThruster thrusterStarboard1 = new MothershipThruster(new Vector2(174, 1184) + imageCenterOfMass, MathHelper.PiOver2);
			BaseThruster thrusterStarboard2 = new MothershipThruster(new Vector2(534, 1224) + imageCenterOfMass, -MathHelper.PiOver2);

			AddAttachmentToThis(thrusterPort1);
			AddAttachmentToThis(thrusterPort2);
			AddAttachmentToThis(thrusterStarboard1);
			AddAttachmentToThis(thrusterStarboard2);

			// Three fins in a row at the same height, 20 pixels apart.
			AddAttachmentToThis(new LargeFin(new Vector2(217, 1125) + imageCenterOfMass));
			AddAttachmentToThis(new LargeFin(new Vector2(237, 1125) + imageCenterOfMass));
			AddAttachmentToThis(new LargeFin(new Vector2(257, 1125) + imageCenterOfMass));

			//turning
			SpinController spin = new SpinController();
			// Caps turning speed at 0.26; Left and Right drive the controller through bindings A
			// and B.
			spin.MaxAngularVelocity = 0.26f;
			spin.BindA(new Binding(Keys.Left));
			spin.BindB(new Binding(Keys.Right));
			// Steering reuses the four thruster instances already attached to the hull rather than
			// new ones.
			spin.AddSteeringThruster(thrusterPort1);
			spin.AddSteeringThruster(thrusterPort2);
			spin.AddSteeringThruster(thrusterStarboard1);
			spin.AddSteeringThruster(thrusterStarboard2);
			AddAttachmentToThis(spin);

			// Guidance always gets the spin controller. It gets the engine as a forward thruster
			// only when the CarrierPatrols option is on, so otherwise it can turn the hull but not
			// drive it forward.
			CarrierGuidance carrierAI = new CarrierGuidance();
			carrierAI.AddSteering(spin);
			if (World.GimbalGameInstance.ServerOptions.CarrierPatrols == true)
			{
				carrierAI.AddForwardThruster(mEngine);
			}
			AddAttachmentToThis(carrierAI);

			//configure carrier guns

			PlaceCarrierConfig(World.GimbalGameInstance.ServerOptions.CarrierPortBow, 255, 79);
			// Like the port bow call above, each mount reads its weapon choice from its own server
			// option; an Empty option leaves that mount bare.
			PlaceCarrierConfig(World.GimbalGameInstance.ServerOptions.CarrierStarboardBow, 566, 79);
			PlaceCarrierConfig(World.GimbalGameInstance.ServerOptions.CarrierBow1, 303, 121);
			PlaceCarrierConfig(World.GimbalGameInstance.ServerOptions.CarrierBow2, 303, 193);
			PlaceCarrierConfig(World.GimbalGameInstance.ServerOptions.CarrierBow3, 303, 265);
			PlaceCarrierConfig(World.GimbalGameInstance.ServerOptions.CarrierStarboard1, 527, 538);
			PlaceCarrierConfig(World.GimbalGameInstance.ServerOptions.CarrierStarboard2, 527, 566);
			PlaceCarrierConfig(World.GimbalGameInstance.ServerOptions.CarrierStarboard3, 527, 638);
			PlaceCarrierConfig(World.GimbalGameInstance.ServerOptions.CarrierStarboard4, 527, 664);
			PlaceCarrierConfig(World.GimbalGameInstance.ServerOptions.CarrierStarboard5, 527, 790);
			PlaceCarrierConfig(World.GimbalGameInstance.ServerOptions.CarrierStarboard6, 527, 818);
			PlaceCarrierConfig(World.GimbalGameInstance.ServerOptions.CarrierStarboard7, 527, 888);
			PlaceCarrierConfig(World.GimbalGameInstance.ServerOptions.CarrierStarboard8, 527, 915);
			PlaceCarrierConfig(World.GimbalGameInstance.ServerOptions.CarrierAft1, 263, 959);
			PlaceCarrierConfig(World.GimbalGameInstance.ServerOptions.CarrierAft2, 263, 986);
		}
		//----------------------------------------------------------------------------------
		public override void VirtualBuildDecals()
		{
			// Base decals are built first, and the mothership lights are added after them.
			base.VirtualBuildDecals();

			//used for carrier landing marker positioning after VirtualBuildComponents()
			Vector2 imageCenterOfMass = -OriginalPhysics.ImageCenterOfMass; //LocalRadarPosition
			//add landing marker lights
			AddLandingArray(new Vector2(424, 1071) + imageCenterOfMass, 0.0f); //GES
			// The second array starts 0.5 s later within the 1 s landing-light period, so the two
			// arrays blink half a cycle apart.
			AddLandingArray(new Vector2(397, 387) + imageCenterOfMass, 0.5f); //UAS

			// All strobes share a 2.5 s period and half scale, and their start offsets set the
			// order in which they flash within each cycle.
			float period = 2.5f; float strobeScale = 0.5f;
			// Both team-colored strobes fire 1.8 s into the cycle, while the white strobes below
			// fire between 0.0 and 0.24 s.
			AddStrobe(new Vector2(300, 407) + imageCenterOfMass, OwnerPlayer.Team.GetColor(TeamColorType.LightColor), strobeScale, period, 1.8f);
			AddStrobe(new Vector2(544, 402) + imageCenterOfMass, OwnerPlayer.Team.GetColor(TeamColorType.LightColor), strobeScale, period, 1.8f);

			AddStrobe(new Vector2(527, 79) + imageCenterOfMass, Color.White, strobeScale, period, 0.0f);
			AddStrobe(new Vector2(529, 151) + imageCenterOfMass, Color.White, strobeScale, period, 0.03f);

			// Same point as the first team-colored strobe, so that spot flashes white early in the
			// cycle and in team color at 1.8 s.
			AddStrobe(new Vector2(300, 407) + imageCenterOfMass, Color.White, strobeScale, period, 0.08f);
			AddStrobe(new Vector2(299, 448) + imageCenterOfMass, Color.White, strobeScale, period, 0.11f);

			AddStrobe(new Vector2(52, 790) + imageCenterOfMass, Color.White, strobeScale, period, 0.16f);

			AddStrobe(new Vector2(189, 1197) + imageCenterOfMass, Color.White, strobeScale, period, 0.24f);
			// Same point as nav4 below.
			AddStrobe(new Vector2(587, 1175) + imageCenterOfMass, Color.White, strobeScale, period, 0.24f);

			//add regular lights
			Blinky nav1 = new Blinky(new Vector2(282, 50) + imageCenterOfMass, "flare3", 1.5f);
			// Each red and green pair alternates. nav1 is on for the first 1.2 s of a 2.4 s period
			// and nav2 for the second 1.2 s. nav3 and nav4 do the same with 1.4 s halves of a 2.8
			// s period.
			nav1.Color = Color.Red;
			nav1.IsGlowy = true;
			nav1.SetBlinkPeriod(2.4f);
			nav1.SetBlinkOnTime(0.0f);
			nav1.SetBlinkOffTime(1.2f);
			AddGlowyDecalToThis(nav1);

			Blinky nav2 = new Blinky(new Vector2(539, 50) + imageCenterOfMass, "flare3", 1.5f);
			nav2.Color = Color.Green;
			nav2.IsGlowy = true;
			nav2.SetBlinkPeriod(2.4f);
			nav2.SetBlinkOnTime(1.2f);
			nav2.SetBlinkOffTime(2.4f);
			AddGlowyDecalToThis(nav2);

			Blinky nav3 = new Blinky(new Vector2(291, 1177) + imageCenterOfMass, "flare3", 1.5f);
			nav3.Color = Color.Red;
			nav3.IsGlowy = true;
			nav3.SetBlinkPeriod(2.8f);
			nav3.SetBlinkOnTime(0.0f);
			nav3.SetBlinkOffTime(1.4f);
			AddGlowyDecalToThis(nav3);

			Blinky nav4 = new Blinky(new Vector2(587, 1175) + imageCenterOfMass, "flare3", 1.5f);
			nav4.Color = Color.Green;
			nav4.IsGlowy = true;
			nav4.SetBlinkPeriod(2.8f);
			nav4.SetBlinkOnTime(1.4f);
			nav4.SetBlinkOffTime(2.8f);
			AddGlowyDecalToThis(nav4);
		}
		
		//----------------------------------------------------------------------------------
		public void AddLandingArray(Vector2 lowerLeft, float timeStart)
		{
			// Lights sit in two columns 64 units apart and move 32 units up per row, because the
			// vertical offset is negative.
			Vector2 offsetHorizontal = new Vector2(64, 0.0f);
			Vector2 offsetVertical = new Vector2(0.0f, -32.0f);
			float lightStagger = 0.03f;

			// Seven rows (0 to 6) with two lights each, and each AddLandingBlinky adds two flares,
			// so one array adds 28 decals; row 6 starts 0.18 s after timeStart.
			for (int i = 0; i <= 6; i++)
			{
				AddLandingBlinky(lowerLeft + offsetVertical * (float)i, timeStart + lightStagger * i);
				AddLandingBlinky(lowerLeft + offsetVertical * (float)i + offsetHorizontal, timeStart + lightStagger * i);
			}
		}
		/// <summary>
		/// One strobe is two flares at the same point. From timeStart, the larger (0.2 x scale)
		/// stays on for 0.04 s and the smaller (0.08 x scale) for 0.08 s.
		/// </summary>
		public void AddStrobe(Vector2 pos, Color color, float scale, float period, float timeStart)
		{
			Blinky blinky1 = new Blinky(pos.X, pos.Y, "engine_flare", 0.2f * scale);
			blinky1.Color = color;
			blinky1.SetBlinkPeriod(period);
			blinky1.SetBlinkOnTime(0.0f + timeStart);
			blinky1.SetBlinkOffTime(0.04f + timeStart);
			AddGlowyDecalToThis(blinky1);

			Blinky blinky2 = new Blinky(pos.X, pos.Y, "engine_flare", 0.08f * scale);
			blinky2.Color = color;
			blinky2.SetBlinkPeriod(period);
			blinky2.SetBlinkOnTime(0.0f + timeStart);
			blinky2.SetBlinkOffTime(0.08f + timeStart);
			AddGlowyDecalToThis(blinky2);
		}
		/// <summary>
		/// Uses the same two-flare pattern as AddStrobe, but with a fixed 1 s period, 0.4 scale and
		/// the owner team's trail start color, so OwnerPlayer and its Team must be set before
		/// decals are built.
		/// </summary>
		public void AddLandingBlinky(Vector2 pos, float timeStart)
		{
			float period = 1.0f;
			float scale = 0.4f;

			Blinky blinky1 = new Blinky(pos.X, pos.Y, "engine_flare", 0.2f * scale);
			blinky1.Color = OwnerPlayer.Team.GetColor(TeamColorType.TrailStartColor);
			blinky1.SetBlinkPeriod(period);
			blinky1.SetBlinkOnTime(0.0f + timeStart);
			blinky1.SetBlinkOffTime(0.04f + timeStart);
			AddGlowyDecalToThis(blinky1);

			Blinky blinky2 = new Blinky(pos.X, pos.Y, "engine_flare", 0.08f * scale);
			blinky2.Color = OwnerPlayer.Team.GetColor(TeamColorType.TrailStartColor);
			blinky2.SetBlinkPeriod(period);
			blinky2.SetBlinkOnTime(0.0f + timeStart);
			blinky2.SetBlinkOffTime(0.08f + timeStart);
			AddGlowyDecalToThis(blinky2);
		}
		//----------------------------------------------------------------------------------
		protected override void LoadStaticData()
		{
			// Data must be assigned first, because ComponentLevelStaticData returns Data and every
			// following line writes through it.
			Data = new ComponentStaticData(this);

			ComponentLevelStaticData.DisplayName = "Mothership Platform";
			ComponentLevelStaticData.Description = "ITS SO BIG.";
			ComponentLevelStaticData.UnitPrice = 680000;
			ComponentLevelStaticData.OriginalPhysics = new Physics();
			// Reads GimbalGameManager.ServerOptions, so the server options must be loaded before
			// static data.
			ComponentLevelStaticData.MaxHitPoints = BaseHitPoints * GimbalGameManager.ServerOptions.CarrierArmor;
			ComponentLevelStaticData.OriginalPhysics.Mass = 22000.0f;
			ComponentLevelStaticData.OriginalPhysics.Moment = (float)2.4e9;
			ComponentLevelStaticData.RadarCrossSection = 5.0f; //multiplied by 2.81 to get ship's cross section
			ComponentLevelStaticData.ForwardAeroFactor = 1200.0f;
			ComponentLevelStaticData.SideAeroFactor = 6000.0f;

			ComponentLevelStaticData.DroneSound = "carrier_loop";

			// Pixel point on the Mothership texture that the build methods measure their negated
			// offsets from.
			ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Vector2(387, 680);

			ComponentLevelStaticData.FireEffectFrequency = 50000.0f; //once every 50000 damage

			LoadBaseTexture("Mothership");

			// Called after all fields are set, so the base class works with the finished data.
			base.LoadStaticData();
		}
		//----------------------------------------------------------------------------------
		public override void Update(GameTime gameTime)
		{
			base.Update(gameTime);

			//only on server

			TimeSpan now = gameTime.TotalGameTime;

			// Reloads run only where World.IsGameHost is true; every instance still runs
			// base.Update above.
			if (World.IsGameHost == true)
			{
				// The test is strictly greater. With the last reload at 100 s, the next happens on
				// the first update after 120 s, and the timer restarts from that update's time
				// rather than from 120 s.
				if (now > mLastResupply + Utility.GetTimeSpanInSeconds(MothershipResupplyTimeInSeconds))
				{
					mLastResupply = now;
					World.ReloadVehicle(OwnerVehicle);
				}
			}
		}

		/// <summary>
		/// The chance arguments grow with dmg, so 100 damage passes 0.2 to the gib roll and 0.15 to
		/// the fire roll.
		/// </summary>
		public override void DoDamageEffects(float dmg, Player killer, Vector2 worldPosition, Component murderWeapon, bool isCollision)
		{
			//chance to gibship
			if (Utility.Chance(0.002f * dmg) == true)
			{
				// The gib direction runs from the hull's absolute position to the hit point, and
				// Math.PI is passed as the third argument.
				Vector2 relGibDir = worldPosition - AbsolutePosition;
				World.SpawnGib(worldPosition, relGibDir, (float)Math.PI);
			}

			if (IsCriticalHealth == true)
			{
				if (Utility.Chance(0.0015f * dmg) == true)
				{
					Vector2 relativeFireEffectPosition = worldPosition;
					// When Chance(0.4) passes, the fire moves from the hit point to a random entry
					// of FireEffectsAreaList, converted from image to world space.
					if (Utility.Chance(0.4f) == true)
					{
						int fireAreaIndex = Utility.Random.Next_i(1, StaticData.FireEffectsAreaList.Count) - 1;
						relativeFireEffectPosition = Vector2.Transform(StaticData.FireEffectsAreaList[fireAreaIndex].ToVector(), ImageToWorldTransform());
					}

					// Both cases end in world space and are converted to hull-local coordinates,
					// because the decals are attached to the hull.
					Vector2 relPos = Vector2.Transform(relativeFireEffectPosition, WorldToLocalTransform());

					// The emitter is given a ten-minute TimeSpan.
					FireEmitter effect = new FireEmitter(new TimeSpan(0, 10, 0), 0.2f, relPos.X, relPos.Y, true);
					AddShortLivedDecalToThis(effect, false);

					Spark fireOnSurface = new Spark(relPos, "burninghole", float.MaxValue, Color.White, new Color(255, 180, 00, 0));
					fireOnSurface.Physics.Angle = Utility.GetRandomAngle();
					fireOnSurface.Scale = 0.7f;
					fireOnSurface.WanderOn = false;
					AddGlowyShortLivedDecalToThis(fireOnSurface);
				}
			}
		}
		/// <summary>
		/// Adds fire decals the same way as DoDamageEffects while health is critical, then always
		/// forwards the damage to base.DoDamage.
		/// </summary>
		public override void DoDamage(float dmg, Player killer, Vector2 worldPosition, Component murderWeapon, bool isCollision)
		{
			if (IsCriticalHealth == true)
			{
				if (Utility.Chance(0.0015f * dmg) == true)
				{
                    Vector2 relativeFireEffectPosition = worldPosition;
					if (Utility.Chance(0.4f) == true)
					{
						int fireAreaIndex = Utility.Random.Next_i(1, StaticData.FireEffectsAreaList.Count) - 1;
						relativeFireEffectPosition = Vector2.Transform(StaticData.FireEffectsAreaList[fireAreaIndex].ToVector(), ImageToWorldTransform());
					}

					Vector2 relPos = Vector2.Transform(relativeFireEffectPosition, WorldToLocalTransform());

					FireEmitter effect = new FireEmitter(new TimeSpan(0, 10, 0), 0.2f, relPos.X, relPos.Y, true);
					AddShortLivedDecalToThis(effect, false);

					Spark fireOnSurface = new Spark(relPos, "burninghole", float.MaxValue, Color.White, new Color(255, 180, 00, 0));
					fireOnSurface.Physics.Angle = Utility.GetRandomAngle();
					fireOnSurface.Scale = 0.7f;
					fireOnSurface.WanderOn = false;
					AddGlowyShortLivedDecalToThis(fireOnSurface);
				}
			}

			base.DoDamage(dmg, killer, worldPosition, murderWeapon, isCollision);
		}
		//----------------------------------------------------------------------------------

		public void PlaceCarrierConfig(CarrierConfig config, int imageX, int imageY)
		{
			// The image position is computed before the switch, even for Empty.
			Vector2 pos = ImagePos(imageX, imageY);
			switch (config)
			{
				// Empty, and any value not listed, mounts nothing.
				case CarrierConfig.Empty: break;
				case CarrierConfig.Auto38mm: World.StickOnA38mmTurretAI(this, pos, Mothership.CarrierFiringArc); break;
				case CarrierConfig.TwinGun: World.StickOnATwinGunTurretAI(this, pos, Mothership.CarrierFiringArc); break;
				case CarrierConfig.Cannon120mm: World.StickOnA120mmTurretAI(this, pos, Mothership.CarrierFiringArc); break;
				case CarrierConfig.Cannon50mm: World.StickOnA50mmTurretAI(this, pos, Mothership.CarrierFiringArc); break;
				case CarrierConfig.HeavyLaser: World.StickOnAHeavyLaserTurretAI(this, pos, Mothership.CarrierFiringArc); break;
				case CarrierConfig.LightLaser: World.StickOnALaserTurretAI(this, pos, Mothership.CarrierFiringArc); break;
				case CarrierConfig.LightMissile: World.StickOnAMissileTurretAI(this, pos, Mothership.CarrierFiringArc); break;
				case CarrierConfig.LRMissile: World.StickOnALRMissileTurretAI(this, pos, Mothership.CarrierFiringArc); break;
				// Flak has no dedicated helper, so it goes through the generic StickOnAITurret
				// with an extra 0.3926991 argument and a new FlakGun.
				case CarrierConfig.Flak: World.StickOnAITurret(this, pos, Mothership.CarrierFiringArc, 0.3926991f, new FlakGun()); break;
				case CarrierConfig.Packet: World.StickOnAPacketTurretAI(this, pos, Mothership.CarrierFiringArc); break;
				case CarrierConfig.Rail: World.StickOnARailTurretAI(this, pos, Mothership.CarrierFiringArc); break;
				case CarrierConfig.Shredder: World.StickOnAShredderTurretAI(this, pos, Mothership.CarrierFiringArc); break;
				case CarrierConfig.MiniGun: World.StickOnAMiniGunTurretAI(this, pos, Mothership.CarrierFiringArc); break;
				case CarrierConfig.Torpedo: World.StickOnATorpedoTurretAI(this, pos, Mothership.CarrierFiringArc); break;
			}
		}

		/// <summary>
		/// Creates a throwaway weapon instance only to read its DisplayName; values not in the
		/// switch return "Unknown".
		/// </summary>
		public static string GetConfigDisplayName(CarrierConfig config)
		{
			switch (config)
			{
				case CarrierConfig.Empty: return "Empty";
				case CarrierConfig.Auto38mm: return new Auto38mm().DisplayName;
				case CarrierConfig.TwinGun: return new TwinGun().DisplayName;
				case CarrierConfig.Cannon120mm: return new Cannon120mm().DisplayName;
				case CarrierConfig.Cannon50mm: return new Cannon50mm().DisplayName;
				case CarrierConfig.HeavyLaser: return new HeavyLaserGun().DisplayName;
				case CarrierConfig.LightLaser: return new LightLaserGun().DisplayName;
				case CarrierConfig.LightMissile: return new LightMissileLauncher().DisplayName;
				case CarrierConfig.LRMissile: return new LRMissileLauncher().DisplayName;
				case CarrierConfig.Flak: return new FlakGun().DisplayName;
				case CarrierConfig.Packet: return new PacketCannon().DisplayName;
				case CarrierConfig.Rail: return new Railgun().DisplayName;
				case CarrierConfig.Shredder: return new ShredderAAA().DisplayName;
				case CarrierConfig.MiniGun: return new MiniGun().DisplayName;
				case CarrierConfig.Torpedo: return new Torpedo().DisplayName;
			}
			return "Unknown";
		}
	}
}
