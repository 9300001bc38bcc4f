/*
 * Holds the shared state of one map and the per-frame rules that act on it: every object list
 * (vehicles, bullets, beams, explosions, flares, decals, anti-air sites), the four teams, the
 * camera, the cloud and ground layers, and the world and player ID counters. Subclasses chosen by
 * GetWorld supply the map through virtual setup hooks. The constructor builds empty lists and
 * teams, LoadContent adds scenery, SetupRound spawns a shark and one mothership per side, and
 * objects enter through the Introduce methods, which hand out IDs and give the object this world.
 * The caller runs the Do methods each frame (explosions, collisions, docking, bounds, cleanup) and
 * drains the doomed and dropping queues. Host-only steps are gated by IsGameHost and mirrored to
 * other machines through broadcast messages keyed by world ID, while the static StickOn helpers
 * and MakeAIFighter builders assemble stock component trees.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SpriteBatch = Microsoft.Xna.Framework.Graphics.SpriteBatch;
using Microsoft.Xna.Framework.Audio;
using Bririnia.Gimbal.Parts;

namespace Bririnia.Gimbal
{
	/// <summary>
	/// Abstract base for every map; GetWorld picks the concrete subclass from a Maps value.
	/// Subclasses can override SetupCloudLayers, SetupInitialCameraView, SetupPlayerVehicle,
	/// LoadContent and SetupRound, and set BoundsRadius, TerrainDepth, TerrainScale and the land
	/// texture to shape the arena.
	/// </summary>
	public abstract class World
	{
		#region Constants

		/// <summary>
		/// Distance from the origin that counts as the edge of the play area; BoundsRadius starts
		/// at this value. DoAntiAirSites compares each vehicle's distance from the origin against
		/// it, and the warning zone begins at 0.85 of it, which is 51000 by default.
		/// </summary>
		public const float DefaultBoundsRadius = 60000;
		/// <summary>
		/// Outer limit, about 100000 with the default radius of 60000. Past it, DoAntiAirSites
		/// deals damage equal to this value to the vehicle's core on every update, whatever
		/// BoundsRadius is set to.
		/// </summary>
		public const float HardBoundsRadius = DefaultBoundsRadius * 1.6666666666666666666666666666667f;
		/// <summary>
		/// Fraction of BoundsRadius where the out-of-bounds warning, the IsOutOfBounds flag and
		/// dummy anti-air fire begin.
		/// </summary>
		public const float DefaultWarningRadiusFactor = 0.85f;

		/// <summary>
		/// Also serves as the minimum distance, 1000, between the insertion target and the randomly
		/// offset landing point in PutOnInsertionChassis.
		/// </summary>
		public const float UniversalGravityConstant = 1000f;

		public const float MonolithRCS = 3f;
		public const float MonolithScale = 4f;

		/** Series of weird blend values */
		private const float ExplosionPushMagicNumber = 500f;
		/// <summary>
		/// Upper limit on the per-second turn rate used to align a docked vehicle with its
		/// mothership. The lower limit in the docking code is written out as the same value with
		/// its sign flipped, so alignment is symmetric at about 0.314 rad/s.
		/// </summary>
		private const float DockAlignSpeed = MathHelper.Pi / 10f;
		/// <summary>
		/// Scales collision damage taken while riding an insertion chassis down to 20 percent, and
		/// sets the inner radius of attachment splash damage at 0.2 of the explosion radius.
		/// DoCollisions also uses the same value as a particle scale factor.
		/// </summary>
		private const float InsertionDamageLimiter = 0.2f;

		/// <summary>
		/// Starting value of mAirDensity, read and written through AirDensity.
		/// </summary>
		public const float DefaultAirDensity = 1.7f;

        /// <summary>
        /// The docking state machine in DoDockingsAndInsertions spends 0.4 s blending into the
        /// mothership's motion (Docking), holds for 3 s (Docked), aligns without a fixed time, then
        /// waits 1.5 s (Hesitating) before launch.
        /// </summary>
        private static readonly TimeSpan DockingDuration = Utility.GetTimeSpanInSeconds(0.4f);
        private static readonly TimeSpan DockedDuration = Utility.GetTimeSpanInSeconds(3f);
        private static readonly TimeSpan HesitateDuration = Utility.GetTimeSpanInSeconds(1.5f);
        /// <summary>
        /// Minimum gap between two resupplies of one vehicle; a vehicle that finishes aligning
        /// sooner is only told how long to wait.
        /// </summary>
        private static readonly TimeSpan ResupplyWaitDuration = Utility.GetTimeSpanInSeconds(20f);
        /// <summary>
        /// After a resupply, a vehicle must wait 6 s before it can start docking again, so it can
        /// drift clear of the dock spot without being caught at once.
        /// </summary>
        private static readonly TimeSpan ReDockWaitDuration = Utility.GetTimeSpanInSeconds(6f);

		#endregion Constants

		#region Fields

		/** This is where the game mode discrepancy happens */
		protected ServerOptions mServerOptions;
		/// <summary>
		/// May be null when a world is built without a game instance; IsGameHost then reports false
		/// and host-only work is skipped. PushNotification, ResupplyVehicle and the Hesitating
		/// broadcast read it without a null check.
		/// </summary>
		protected GimbalGameInstance mGimbalInstance;

		/// <summary>
		/// Only changed through AverageColor, whose setter also derives both ambient lighting
		/// colours from it.
		/// </summary>
		private Color mAverageColor;
		private float mAirDensity = DefaultAirDensity;

		/// <summary>
		/// Guards both ID counters so GetNewWorldID and GetNewPlayerID never return the same value
		/// to two callers at once.
		/// </summary>
		private object mInstanceLock = new object();

		#region Object Lists

		// These are all the various lists of game objects kept in the World and rendered
		// They do get modified during the game, so there's a couple workarounds because
		// the compact framework doesn't have functors.
		protected SafeSortedGameList<Vehicle> mVehicles;

		/// <summary>
		/// Explosions waiting to be processed; DoExplosions marks each one not alive after it runs
		/// and DoCleanup later removes it.
		/// </summary>
		protected SafeSortedGameList<Explosion> mExplosions;

		/// <summary>
		/// Components queued for destruction; DoomDoomedComponents calls ReallyDestroy on each and
		/// empties the list. DoCleanup does not touch it.
		/// </summary>
		protected SafeSortedGameList<Component> mDoomedComponents;

		/// <summary>
		/// Components queued for detachment; DropDroppingComponents calls ReallyDetach on each and
		/// empties the list.
		/// </summary>
		protected SafeSortedGameList<Component> mDroppingComponents;

		/// <summary>
		/// Projectiles tested each frame by DoBulletCollisions and removed by DoCleanup or
		/// RemovePlayer.
		/// </summary>
		protected SafeSortedGameList<BaseProjectile> mBullets;

		/// <summary>
		/// Beams resolved by DoBeamCollisions; RemovePlayer removes those owned by the leaving
		/// player.
		/// </summary>
		protected SafeSortedGameList<BaseLaserBeam> mLaserBeams;

		protected SafeSortedGameList<Flare> mFlares;

		/// <summary>
		/// Non-glowy particles that are not attached to a parent decal; attached ones are held by
		/// their parent.
		/// </summary>
		protected SafeSortedGameList<BaseDecal> mParticles;

		/// <summary>
		/// Glowy particles, attached or not, all land here; this list has the largest capacity,
		/// 6000.
		/// </summary>
		protected SafeSortedGameList<BaseDecal> mGlowyParticles;

		protected SafeSortedGameList<BaseDecal> mTrails;

		protected SafeSortedGameList<BaseDecal> mGlowyTrails;

		/// <summary>
		/// Wrap-around field for the 1501 drifting debris sprites that LoadContent creates; Clear
		/// replaces it with a new empty field.
		/// </summary>
		protected ScreenWrappingField mDebrisField;

		/// <summary>
		/// Background decals that survive ClearRoundAssets; only Clear empties them.
		/// DrawBelowPlayfield draws them when background dust is turned on.
		/// </summary>
		protected SafeSortedGameList<BaseDecal> mBackgroundGlowyParticles;

		/// <summary>
		/// Anti-air emplacements created by FireAntiAirForReal and FireDummyAntiAir, updated in
		/// DoAntiAirSites, drawn in DrawBelowPlayfield and removed once not alive.
		/// </summary>
		protected SafeSortedGameList<AntiAirSite> mAntiAirSites;

		// Special tracking vars
		/** The component currently controlling the gravity well. If null, the player with the max score controls it */
		protected Component mGravityObject;

        /// <summary>
        /// Both counters start at 1 and are handed out by the locked getters. A new round resets
        /// only the world counter; a new game or Clear resets both.
        /// </summary>
        int mWorldIDCounter = 1;
        int mPlayerIDCounter = 1;

		#endregion Object Lists

		/// <summary>
		/// Replaced only through the Camera property; particle frustum tests, screen shake, 3D
		/// sound and the draw transforms all read it.
		/// </summary>
		protected Camera mCamera;

		/// <summary>
		/// Stays null until assigned, so LoadContent checks it before setting up the player's
		/// vehicle.
		/// </summary>
		protected Player mClientPlayer = null;
		/// <summary>
		/// Nature-team player credited with the damage dealt past HardBoundsRadius; built in the
		/// constructor after SetupTeams because it needs TeamNature.
		/// </summary>
		protected Player mAntiAirPlayer;

		/// <summary>
		/// Sorted by Z in LoadContent; every layer is updated and drawn in DrawBelowPlayfield and
		/// drawn again in DrawAbovePlayfield.
		/// </summary>
		private List<CloudLayer> mCloudLayers;
		protected Texture2D mLandTexture;

		#endregion Fields	

		/// <summary>
		/// Builds all lists, the camera, the debris field and the teams in an order the later steps
		/// rely on: SetupTeams must run before the anti-air player is created from TeamNature, and
		/// setting AverageColor fills in both ambient lighting colours.
		/// </summary>
		public World(GimbalGameInstance gimbalInstance, Maps map)
		{
			this.mGimbalInstance = gimbalInstance;

			// Set me up to use this scene by default
			this.DisplayName = Enum.GetName(typeof(Maps), map);
            
            // Without a game instance the world builds its own ServerOptions from
            // GimbalGameManager.ServerOptions, so HostServerOptions is never null.
            this.mServerOptions   = gimbalInstance != null
                                  ? gimbalInstance.ServerOptions
                                  : new ServerOptions(GimbalGameManager.ServerOptions);
			
            this.mVehicles = new SafeSortedGameList<Vehicle>(false);
			this.mExplosions = new SafeSortedGameList<Explosion>(false);
			this.mDoomedComponents = new SafeSortedGameList<Component>(false);
			this.mDroppingComponents = new SafeSortedGameList<Component>(false);
			this.mBullets = new SafeSortedGameList<BaseProjectile>(true);
			this.mLaserBeams = new SafeSortedGameList<BaseLaserBeam>(false);
			this.mFlares = new SafeSortedGameList<Flare>(true);
            this.mParticles = new SafeSortedGameList<BaseDecal>(true);
            this.mGlowyParticles = new SafeSortedGameList<BaseDecal>(true);
            this.mTrails = new SafeSortedGameList<BaseDecal>(true);
			this.mGlowyTrails = new SafeSortedGameList<BaseDecal>(true);
			this.mBackgroundGlowyParticles = new SafeSortedGameList<BaseDecal>(false);
			this.mAntiAirSites = new SafeSortedGameList<AntiAirSite>(false);
			this.mCamera = new Camera();
			this.mDebrisField = new ScreenWrappingField(this, 0.3f);

            // Only these four decal lists get a capacity cap; the other lists keep whatever
            // SafeSortedGameList uses by default.
            mParticles.MaxCapacity                = 1000;
            mGlowyParticles.MaxCapacity           = 6000;
            mTrails.MaxCapacity                   = 1500;
            mGlowyTrails.MaxCapacity              = 1500;
			
			mCloudLayers = new List<CloudLayer>();
			
			// Chooses a random pair of team numbers for TeamA and TeamB; this has to happen before
			// TeamNature is used further down.
			SetupTeams();

			// Default arena size; with 60000 the warning zone starts at 51000 and the hard limit
			// stays near 100000.
			this.BoundsRadius = DefaultBoundsRadius;
            this.AverageColor = Color.White;
			this.TerrainDepth = 30f;
			this.TerrainScale = 50f;

			this.mAntiAirPlayer = new Player(TeamNature);
			this.mAntiAirPlayer.Name = "Air Defenses";
			this.mAntiAirPlayer.Gender = Gender.Female;

			// The field initialisers already set both counters to 1; this call keeps the
			// constructor aligned with what a new game does.
			ResetIDCountersForGame();
		}
		
		public GimbalGameInstance GimbalGameInstance
		{
			get { return mGimbalInstance; }
		}

		#region Team code
		
		/// <summary>
		/// Picks a random matchup through Team.GetRandomTeamMatchup and builds fresh teams from it.
		/// </summary>
		public void SetupTeams()
		{
			TeamNum a = TeamNum.None;
			TeamNum b = TeamNum.None;

			Team.GetRandomTeamMatchup(out a, out b);
			SetupTeams(a, b);
		}

		/// <summary>
		/// Creates new Team objects every time, so any players and mothership held by the old teams
		/// are not carried over. Spectators and Nature always get their fixed numbers.
		/// </summary>
		public void SetupTeams(TeamNum a, TeamNum b)
		{
			TeamA = new Team(a);
			TeamB = new Team(b);
			TeamSpectators = new Team(TeamNum.Spectators);
			TeamNature = new Team(TeamNum.None);
		}

		#endregion Team code

		public ServerOptions HostServerOptions
		{
			get { return mServerOptions; }
		}

		public string DisplayName
		{
			get;
			set;
		}

		#region Setup and loading

		/* I really need to make these into data structures rather than hard code them but whatever, we can do that later if there's time or if it's a good thing. */
		protected virtual void SetupCloudLayers()
		{
			Vector2 scrollSpeed1;
			Vector2 scrollSpeed2;
			Vector2 scrollSpeed3;

			RandomizeCloudSpeeds(60f, out scrollSpeed1, out scrollSpeed2, out scrollSpeed3);
			CloudLayers.Add(new CloudLayer(this.mCamera, "cloud_sheet_1", 25f, Color.White, 0.22f, SpriteBlendMode.AlphaBlend, 10f, scrollSpeed1));
			CloudLayers.Add(new CloudLayer(this.mCamera, "vapor_sheet", 25f, Color.White, 0.05f, SpriteBlendMode.AlphaBlend, -6f, 0f, 0.6f, scrollSpeed2));
		}

		/// <summary>
		/// Each speed is the previous one plus a random vector a quarter as long, so layers drift
		/// in related but different directions. With a wind of 60 the first speed has length 60 and
		/// the second has a length between 45 and 75.
		/// </summary>
		internal static void RandomizeCloudSpeeds(float windSpeed, out Vector2 scrollSpeed1, out Vector2 scrollSpeed2, out Vector2 scrollSpeed3)
		{
			scrollSpeed1 = Utility.GetRadialVector(windSpeed, Utility.GetRandomAngle());
			scrollSpeed2 = scrollSpeed1 + Utility.GetRadialVector(windSpeed / 4, Utility.GetRandomAngle());
			scrollSpeed3 = scrollSpeed2 + Utility.GetRadialVector(windSpeed / 4, Utility.GetRandomAngle());
		}

		/* Another weird case */
		internal virtual void SetupInitialCameraView()
		{
			// Starts the view at the origin with zoom forced to 3.5; subclasses can replace this
			// placement.
			this.mCamera.Physics.Position = Vector2.Zero;
			this.mCamera.ForceZoom(3.5f);
		}

		/* Another weird case */
		internal virtual void SetupPlayerVehicle(Vehicle vehicle)
		{
			// The default for a player vehicle at load is to drop it in on an insertion chassis
			// aimed at its team's mothership.
			this.PutOnInsertionChassis(vehicle.OwnerPlayer);
		}

		/// <summary>
		/// Sets the client's living vehicle on its insertion path, loads the camera, builds and
		/// sorts the cloud layers, scatters background debris when particles are on, and places the
		/// camera last so that nothing earlier moves it. Ends by logging the map name to the
		/// console.
		/// </summary>
		public virtual void LoadContent()
		{
            if (ClientPlayer != null && ClientPlayer.PrimaryVehicle != null && ClientPlayer.PrimaryVehicle.Alive)
            {
                this.SetupPlayerVehicle(ClientPlayer.PrimaryVehicle);
            }

            this.mCamera.LoadContent();
            this.SetupCloudLayers();

            // Ascending Z, so layers draw in depth order from the list; equal depths keep no
            // guaranteed order because List.Sort is not stable.
            CloudLayers.Sort((a, b) =>
                             {
                                 if (a.Z < b.Z) return -1;
                                 if (a.Z > b.Z) return 1;
                                 return 0;
                             });

            if (GimbalGameManager.ClientOptions.ShowParticles)
            {
                // The loop runs for 0 through 1500 inclusive, giving 1501 sprites spread over a
                // square of size 10000 around the origin.
                for (int i = 0; i <= 1500; i++)
                {
                    MovementDebrisSprite decal = new MovementDebrisSprite(Utility.GetRandomSquareVector(10000f), "particle", Camera);
                    decal.FudgeScaleWithZoomFactor = 0.15f;
                    decal.IsGlowy = true;
                    decal.Scale = Utility.Random.Next_f(0.4f, 1.2f);
                    decal.BlurOn = true;
                    // Each sprite is registered with the wrapping field and also stored as a
                    // background particle; only glowy decals are kept there, and these are all
                    // glowy.
                    this.mDebrisField.RegisterObjectInField(decal);
                    this.IntroduceNewBackgroundParticle(decal);
                }

                // Density is set only after every sprite has been registered.
                mDebrisField.Density = 1;
            }

			// Runs after the player vehicle setup, so a subclass camera placement wins over any
			// camera move made earlier in the load.
			SetupInitialCameraView();

            GimbalGameManager.Console.Push("World [" + DisplayName + "] loaded.");
		}
		#endregion Setup and loading

		#region Team Lookups and Data

		public Team TeamA
		{
			get;
			set;
		}

		public Team TeamB
		{
			get;
			set;
		}

		public Team TeamSpectators
		{
			get;
			set;
		}

		public Team TeamNature
		{
			get;
			set;
		}

		/// <summary>
		/// Any team that is not TeamA, including Spectators or Nature, gets TeamA back, so this
		/// only gives a true opponent for the two playing teams.
		/// </summary>
		public Team GetOtherTeam(Team a)
		{
			return (TeamA == a) ? TeamB : TeamA;
		}

		/// <summary>
		/// Returns players of TeamA and TeamB only; spectators and nature players such as the shark
		/// are left out. The list is a new copy each call.
		/// </summary>
		public List<Player> GetAllPlayers()
		{
			List<Player> players = new List<Player>(TeamA.Players.Count + TeamB.Players.Count);
			players.AddRange(TeamA.Players);
			players.AddRange(TeamB.Players);

			return players;
		}

		/// <summary>
		/// Just the two playing teams; docking and the bounds checks loop over this list, so
		/// spectators and nature vehicles skip both.
		/// </summary>
		public List<Team> GetAllTeams()
		{
			return new List<Team>(2) {TeamA, TeamB};
		}
		
		#endregion Team Lookups and Data

		/// <summary>
		/// Adds the shark, then one mothership per side on opposite sides of the origin, 6000 units
		/// out. Team B sits at the base offset rotated by a random angle and team A at the same
		/// offset rotated a further pi, so the two are diametrically opposed; each heading is that
		/// angle plus up to pi/4 either way.
		/// </summary>
		public virtual void SetupRound()
		{
			float distFromCenter = 6000f;
			float angle = Utility.GetRandomAngle();
			Player playerA;
			Player playerB;

            // The shark is added before the motherships, so it takes the first world ID after a
            // round reset.
            this.AddPrizeShark();
			
            playerA = new Player(TeamA);
			WildNamer.SetRandomMothershipName(playerA);
			playerA.AssignPrimaryVehicle(new Vehicle("Carrier", playerA, ClippingType.ActiveVehicle));
			playerA.PrimaryVehicle.AssignCoreComponent(new Mothership());
			// The extra pi puts team A on the far side of the origin from team B, 12000 units
			// apart.
			playerA.PrimaryVehicle.CoreComponent.Physics.Position = Utility.Rotate(new Vector2(0, -distFromCenter), angle + MathHelper.Pi);
			playerA.PrimaryVehicle.CoreComponent.Physics.Angle = angle + Utility.Random.Next_f(-MathHelper.PiOver4, MathHelper.PiOver4);
            // Registers A as its team's mothership and as a contestant; any previous mothership
            // owner is removed from the team.
            this.IntroduceMothershipPlayer(playerA, true);

            playerB = new Player(TeamB);
			WildNamer.SetRandomMothershipName(playerB);
			playerB.AssignPrimaryVehicle(new Vehicle("Carrier", playerB, ClippingType.ActiveVehicle));
			playerB.PrimaryVehicle.AssignCoreComponent(new Mothership());
            playerB.PrimaryVehicle.CoreComponent.Physics.Position = Utility.Rotate(new Vector2(0, -distFromCenter), angle);
			playerB.PrimaryVehicle.CoreComponent.Physics.Angle = angle + Utility.Random.Next_f(-MathHelper.PiOver4, MathHelper.PiOver4);
            this.IntroduceMothershipPlayer(playerB, true);
		}

        /// <summary>
        /// The shark is a nature-team HugeObject placed within a quarter of BoundsRadius of the
        /// origin, inside 15000 with the default radius. It joins as Insignificant, so it gets a
        /// player ID and a vehicle but is never added to a team's player list.
        /// </summary>
        public void AddPrizeShark()
        {
            Player shark = new Player(TeamNature);
			shark.Name = "Shark";
			shark.AssignPrimaryVehicle(new Vehicle("Shark", shark, ClippingType.HugeObject));
			shark.PrimaryVehicle.AssignCoreComponent(new Shark());
			shark.PrimaryVehicle.CoreComponent.Physics.Position = Utility.GetRandomVectorInACircle(BoundsRadius / 4);
			shark.PrimaryVehicle.CoreComponent.Physics.Angle = Utility.GetRandomAngle();
            this.IntroduceNewPlayer(shark, PlayerType.Insignificant, true);
        }


		/// <summary>
		/// Loads the ground texture and derives the map colour from it: the average colour sets
		/// ambient lighting, and its brightness, rescaled from 0 to 0.25 onto 0.5 to 1, sets the
		/// camera's tunnel vision opacity. The ground layer uses TerrainScale and TerrainDepth as
		/// they stand now, so set those first.
		/// </summary>
		protected void SetLandTexture(string textureName)
		{
			mLandTexture = Utility.LoadTexture(textureName);
            this.AverageColor = Utility.AverageColor(mLandTexture);
			Camera.TunnelVisionOpacity = Utility.ReRange(Utility.GetBrightness(this.AverageColor), 0f, 0.25f, 0.5f, 1f);
            GroundLayer = new CloudLayer(Camera, textureName, TerrainScale, Color.White, 1f, SpriteBlendMode.AlphaBlend, TerrainDepth, Vector2.Zero);
		}

		public List<CloudLayer> CloudLayers
		{
			get { return mCloudLayers; }
		}

		#region Clearing

		/// <summary>
		/// Only world IDs restart each round; player IDs keep counting across rounds.
		/// </summary>
		internal void ResetIDCountersForRound()
		{
			this.mWorldIDCounter = 1;
		}

		internal void ResetIDCountersForGame()
		{
			this.mWorldIDCounter = 1;
			this.mPlayerIDCounter = 1;
		}

		/// <summary>
		/// Full reset for a new game: every round asset, the background particles, a new empty
		/// debris field, an empty cloud layer list and both ID counters. GroundLayer is left as it
		/// was.
		/// </summary>
		public void Clear()
		{
			ClearRoundAssets();
			this.mBackgroundGlowyParticles.Clear();
			this.mBackgroundGlowyParticles.Flush();
			this.mDebrisField = new ScreenWrappingField(this, 0.3f);
			this.mCloudLayers = new List<CloudLayer>();
			ResetIDCountersForGame();
		}

		/// <summary>
		/// Empties every round list in two passes, Clear on all of them then Flush on all of them,
		/// and then drops each team's mothership and restarts world IDs. Background particles, the
		/// debris field and cloud layers are kept for the next round.
		/// </summary>
		public void ClearRoundAssets()
		{
			this.mVehicles.Clear();
			this.mExplosions.Clear();
			this.mDoomedComponents.Clear();
            this.mDroppingComponents.Clear(); 
			this.mBullets.Clear();
			this.mLaserBeams.Clear();
			this.mFlares.Clear();
			this.mParticles.Clear();
			this.mGlowyParticles.Clear();
			this.mTrails.Clear();
			this.mGlowyTrails.Clear();
			this.mAntiAirSites.Clear();
			this.mVehicles.Flush();
			this.mExplosions.Flush();
			this.mDoomedComponents.Flush();
            this.mDroppingComponents.Flush(); 
			this.mBullets.Flush();
			this.mLaserBeams.Flush();
			this.mFlares.Flush();
			this.mParticles.Flush();
			this.mGlowyParticles.Flush();
			this.mTrails.Flush();
			this.mGlowyTrails.Flush();
			this.mAntiAirSites.Flush();
			// Only TeamA and TeamB hold motherships, so only they are cleared here.
			this.TeamA.ClearMothership();
			this.TeamB.ClearMothership();
			ResetIDCountersForRound();
		}
		#endregion Clearing

		#region Particle stuff

		internal void IntroduceNewTrail(BaseDecal theTrail)
		{
			// Same as passing false: the trail is added without a frustum test.
			IntroduceNewTrail(theTrail, false);
		}

		internal void IntroduceNewParticle(BaseDecal decal)
		{
			IntroduceNewParticle(decal, false);
		}

		/// <summary>
		/// With testFrustum set, a trail whose position is more than 1000 units outside the camera
		/// view is dropped before any setup work. Decals attached to a parent keep whatever World
		/// they had; only free ones are pointed at this world.
		/// </summary>
		internal void IntroduceNewTrail(BaseDecal theTrail, bool testFrustum)
		{
			if (testFrustum && (!Camera.GetIsInViewFrustum(theTrail.AbsolutePosition, 1000f))) return;

			if (theTrail.ParentAttachment == null) theTrail.World = this;
			// Decal parts are built before the decal is stored, so the list never holds one half
			// built.
			theTrail.VirtualBuildDecals();

			if (theTrail.IsGlowy)
				this.GlowyTrails.SafeAdd(theTrail);
			else
				this.Trails.SafeAdd(theTrail);
		}

		/// <summary>
		/// Particles use a tighter frustum margin, 300, than trails. Glowy particles always go to
		/// GlowyParticles, even when attached; non-glowy attached particles are not stored here at
		/// all.
		/// </summary>
		internal void IntroduceNewParticle(BaseDecal decal, bool testFrustum)
		{
			if (testFrustum && (!Camera.GetIsInViewFrustum(decal.AbsolutePosition, 300f))) return;
		
			if (decal.ParentAttachment == null) decal.World = this;
			decal.VirtualBuildDecals();

			if (decal.IsGlowy)
				this.GlowyParticles.SafeAdd(decal);
			else if (decal.ParentAttachment == null) // the Add() method on the decal's side should handle adding into its attached cache
				this.Particles.SafeAdd(decal);
		}

		/// <summary>
		/// Always gives the decal this world, but stores it only if it is glowy; a non-glowy
		/// background decal is not kept in any list here.
		/// </summary>
		internal void IntroduceNewBackgroundParticle(BaseDecal decal)
		{
			decal.World = this;
			if (decal.IsGlowy) BackgroundGlowyParticles.SafeAdd(decal);
		}

		#endregion Particle stuff

		/* Hack for when we learn out gameplay variables */
		internal float BoundsRadius
		{
			get;
			set;
		}

		#region Adding New Stuff

		/// <summary>
		/// Only the host fires: it creates the site locally, then broadcasts the target's world ID
		/// so other machines can build their own site for the same target. On a client this does
		/// nothing.
		/// </summary>
		internal void FireAntiAir(Vehicle target)
		{
			if (IsGameHost)
			{
				FireAntiAirForReal(target);

				AntiAirData data = new AntiAirData();
				data.VehicleID 	 = target.VehicleWorldID;

				this.GimbalGameInstance.Broadcast(new AntiAirMessage(data));
			}
		}

		/// <summary>
		/// Places a nature-team site farther from the origin than the target, along the line from
		/// the origin through the target, 8000 to 25000 units beyond it, then swings that offset up
		/// to pi/5 either way. For a target at (60000, 0) with an offset of 10000 and no swing, the
		/// site sits at (70000, 0).
		/// </summary>
		internal void FireAntiAirForReal(Vehicle target)
		{
			float range = 25000;
			float minRange = 8000;
			float deflectionAngle = MathHelper.Pi / 5;
			Vector2 direction = Utility.SafeNormalize(target.CoreComponent.Physics.Position) * Utility.Random.Next_f(minRange, range);
			direction = Utility.Rotate(direction, Utility.Random.Next_f(-deflectionAngle, deflectionAngle));
			Vector2 position = target.CoreComponent.Physics.Position + direction;
			
            this.AntiAirSites.SafeAdd(new AntiAirSite(this, TeamNature, position, target));
		}

		/// <summary>
		/// A dummy site sits 20000 to 35000 units beyond the target with a swing of up to pi/2, has
		/// no target, and aims at a random point within 10000 units of the site's own position. It
		/// runs on whichever machine calls it and sends no message.
		/// </summary>
		internal void FireDummyAntiAir(Vehicle target)
		{
			float range = 35000;
			float minRange = 20000;
			float deviation = 10000;
			float deflectionAngle = MathHelper.Pi / 2;
			Vector2 direction = Utility.SafeNormalize(target.CoreComponent.Physics.Position) * Utility.Random.Next_f(minRange, range);
			direction = Utility.Rotate(direction, Utility.Random.Next_f(-deflectionAngle, deflectionAngle));
            Vector2 position = target.CoreComponent.Physics.Position + direction;
			AntiAirSite aas = new AntiAirSite(this, TeamNature, position, null);
			aas.IsDummy = true;
			aas.DummyTarget = position + Utility.Rotate(new Vector2(Utility.Random.Next_f(0f, deviation), 0), Utility.GetRandomAngle());
			this.AntiAirSites.SafeAdd(aas);
		}

		/// <summary>
		/// Returns the current value and then advances the counter, so the first call after a reset
		/// returns 1. Utility.Wrap keeps the counter within 0 to UInt16.MaxValue.
		/// </summary>
		public int GetNewWorldID()
		{
			lock(mInstanceLock)
			{
				int val = mWorldIDCounter;
				mWorldIDCounter++;
				mWorldIDCounter = Utility.Wrap(mWorldIDCounter, 0, UInt16.MaxValue);
				return val;
			}
		}

		/// <summary>
		/// Works like GetNewWorldID with its own counter; the lock is shared, so the two counters
		/// never advance at once.
		/// </summary>
		public int GetNewPlayerID()
		{
			lock(mInstanceLock)
			{
				int val = mPlayerIDCounter;
				mPlayerIDCounter++;
				mPlayerIDCounter = Utility.Wrap(mPlayerIDCounter, 0, UInt16.MaxValue);
				return val;
			}
		}

		/// <summary>
		/// Stores the vehicle, gives it a world ID and only then introduces it to the world, so the
		/// ID is set before IntroduceToWorld runs.
		/// </summary>
		internal void IntroduceNewVehicle(Vehicle vehicle, bool virtualBuild)
		{
			this.Vehicles.SafeAdd(vehicle);
			vehicle.VehicleWorldID = GetNewWorldID();
			
			vehicle.IntroduceToWorld(this, virtualBuild);

		}

		public void IntroduceNewPlayer(Player player, PlayerType type)
		{
			// Shorthand that always builds the vehicle virtually.
			IntroduceNewPlayer(player, type, true);
		}

		/// <summary>
		/// Sets the type, takes a player ID, adds contestants to their team, then registers the
		/// primary vehicle with a world ID, fixes its stats and fills any missing repair or respawn
		/// prototype. The respawn prototype is copied from blueprints only the first time, so a
		/// later call keeps the original.
		/// </summary>
		public void IntroduceNewPlayer(Player player, PlayerType type, bool virtualBuild)
		{
			player.Type = type;

			// Only gets INCREMENTED when players are introduced! Can result in lots of empty IDs!
			player.PlayerID = GetNewPlayerID();
			if (type == PlayerType.Contestant)
			    player.Team.Add(player);

			// Uses Add where IntroduceNewVehicle uses SafeAdd; the vehicle must already have a
			// core, since IntroduceToWorld and SolidifyStats run right after.
			Vehicles.Add(player.PrimaryVehicle);
			player.PrimaryVehicle.VehicleWorldID = GetNewWorldID();
			player.PrimaryVehicle.IntroduceToWorld(this, virtualBuild);
			player.PrimaryVehicle.SolidifyStats();
			
			if (player.PrimaryVehicle.RepairPrototype == null)
				player.PrimaryVehicle.SolidifyRepairPrototype();

			if (player.RespawnPrototype == null)
			{
				player.RespawnPrototype = player.PrimaryVehicle.DuplicateMeFromBluePrints(false);
				player.RespawnPrototypeGuid = player.PrimaryVehicle.VehicleGuid;
			}

			// Respawns are the server's respawn count plus one; with 2 respawns set the player
			// starts with 3. Without a game instance RespawnsLeft is left as is.
			if (this.mGimbalInstance != null)
				player.RespawnsLeft = this.mGimbalInstance.ServerOptions.NumRespawns + 1;

			// A spectator's vehicle is still registered and given an ID, then killed at once so it
			// never takes part.
			if (player.IsSpectating)
				VanishVehicle(player.PrimaryVehicle);
		}

		/// <summary>
		/// Marks the core dead and discards it; the vehicle itself stays in Vehicles until a later
		/// list removal.
		/// </summary>
		public void VanishVehicle(Vehicle vehicle)
		{
			vehicle.CoreComponent.Alive = false;
			vehicle.CoreComponent.Discard();
		}

		public void IntroduceMothershipPlayer(Player player)
		{
			IntroduceMothershipPlayer(player, true);
		}

		/// <summary>
		/// Makes the player a bot and its vehicle the team's mothership. If the team had one, that
		/// owner is removed from the team and the new owner takes over its name, so a replaced
		/// mothership keeps the same display name.
		/// </summary>
		public void IntroduceMothershipPlayer(Player player, bool virtualBuild)
		{
			Team team = player.Team;
			player.IsBot = true;
			string replacedName = null;

			if (team.Mothership != null)
			{
				replacedName = team.Mothership.OwnerPlayer.Name;
				team.Remove(team.Mothership.OwnerPlayer);
			}

			// Set before IntroduceNewPlayer so the team already points at the new mothership when
			// its vehicle enters the world.
			team.Mothership = player.PrimaryVehicle;

			if(replacedName != null)
				player.PrimaryVehicle.OwnerPlayer.Name = replacedName;

			this.IntroduceNewPlayer(player, PlayerType.Contestant, virtualBuild);
		}

		#endregion Adding New Stuff

		#region Getting the stuff we need

		/// <summary>
		/// The setter only stores the player; use SetClientPlayer to also point the camera at its
		/// vehicle.
		/// </summary>
		public Player ClientPlayer
		{
			get { return mClientPlayer; }
			set { mClientPlayer = value; }
		}

		/// <summary>
		/// The camera follows the new player's core only when the vehicle and core exist; otherwise
		/// the camera keeps its old target.
		/// </summary>
		public void SetClientPlayer(Player player)
		{
			mClientPlayer = player;
			if (player.PrimaryVehicle != null && player.PrimaryVehicle.CoreComponent != null)
			{
				mCamera.Target = player.PrimaryVehicle.CoreComponent;
			}
		}

		public Player AntiAirPlayer
		{
			get { return mAntiAirPlayer; }
		}

		public Camera Camera
		{
			get { return mCamera; }
			set { mCamera = value; }
		}

		public float AirDensity
		{
			get { return mAirDensity; }
			set { mAirDensity = value; }
		}

		/// <summary>
		/// Setting the colour recomputes both ambient lighting colours, brightened by 0.6 for the
		/// low value and 0.9 for the high value.
		/// </summary>
		public Color AverageColor
		{
			get { return mAverageColor; }
			set 
            { 
                mAverageColor = value;
                this.AmbientLightingLow = Utility.Brighten(value, 0.6f);
                this.AmbientLightingHigh = Utility.Brighten(value, 0.9f);
            }
		}

		public Color AmbientLightingLow
		{
			get;
			set; 
		}

		public Color AmbientLightingHigh
		{
			get;
			set;
		}

		public float TerrainDepth
		{
			get;
			set;
		}

		public float TerrainScale
		{
			get;
			set;
		}

		public float MonolithTendencyAngle
		{
			get;
			set;
		}

		public Component GravityObject
		{
			get { return mGravityObject; }
			set { mGravityObject = value; }
		}

		/// <summary>
		/// Read-only here; only Clear swaps in a new field.
		/// </summary>
		public ScreenWrappingField DebrisField
		{
			get { return mDebrisField; }
		}

		public SafeSortedGameList<AntiAirSite> AntiAirSites
		{
			get { return mAntiAirSites;  }
		}
	
		public SafeSortedGameList<BaseDecal> BackgroundGlowyParticles
		{
			get { return mBackgroundGlowyParticles;  }
		}
	
		#region The Object Lists

		public SafeSortedGameList<Vehicle> Vehicles
		{
			get { return mVehicles; }
			set { mVehicles = value; }
		}

		public SafeSortedGameList<Component> DoomedComponents
		{
			get { return mDoomedComponents; }
			set { mDoomedComponents = value; }
		}

		public SafeSortedGameList<Component> DroppingComponents
		{
			get { return mDroppingComponents; }
			set { mDroppingComponents = value; }
		}

		public SafeSortedGameList<BaseProjectile> Bullets
		{
			get { return mBullets; }
			set { mBullets = value; }
		}

		public SafeSortedGameList<BaseLaserBeam> LaserBeams
		{
			get { return mLaserBeams; }
			set { mLaserBeams = value; }
		}

		public SafeSortedGameList<Flare> Flares
		{
			get { return mFlares; }
			set { mFlares = value; }
		}

		public SafeSortedGameList<Explosion> Explosions
		{
			get { return mExplosions; }
			set { mExplosions = value; }
		}

		public SafeSortedGameList<BaseDecal> Particles
		{
			get { return mParticles; }
			set { mParticles = value; }
		}

		public SafeSortedGameList<BaseDecal> GlowyParticles
		{
			get { return mGlowyParticles; }
			set { mGlowyParticles = value; }
		}

		public SafeSortedGameList<BaseDecal> Trails
		{
			get { return mTrails; }
			set { mTrails = value; }
		}

		public SafeSortedGameList<BaseDecal> GlowyTrails
		{
			get { return mGlowyTrails; }
			set { mGlowyTrails = value; }
		}

		#endregion The Object Lists

		#endregion Getting the stuff we need

		#region Sorting code

		/// <summary>
		/// Orders vehicles by the numeric value of their ClippingType, lowest first; the comparer
		/// subtracts the two enum values.
		/// </summary>
		protected void SortVehiclesByType()
		{
			Vehicles.Sort((a, b) => (int)a.ClippingType - (int)b.ClippingType);
		}
		
		#endregion Sorting code

		#region Update-Related stuff

		/// <summary>
		/// Drops dead entries from the main per-frame lists. The doomed and dropping queues are
		/// emptied by their own methods, and background particles are left alone.
		/// </summary>
		public void DoCleanup()
		{
			// Every list drops all of its dead entries at once on each cleanup pass.
			this.mVehicles.RemoveAll((item) => { return !item.Alive; });
			this.mExplosions.RemoveAll((item) => { return !item.Alive; });
			this.mBullets.RemoveAll((item) => { return !item.Alive; });
			this.mLaserBeams.RemoveAll((item) => { return !item.Alive; });
			this.mFlares.RemoveAll((item) => { return !item.Alive; });

			this.mParticles.RemoveAll((item) => { return !item.Alive; });
			this.mGlowyParticles.RemoveAll((item) => { return !item.Alive; });
			this.mTrails.RemoveAll((item) => { return !item.Alive; });
			this.mGlowyTrails.RemoveAll((item) => { return !item.Alive; });
			
			this.mAntiAirSites.RemoveAll((item) => { return !item.Alive; });
		}

		/// <summary>
		/// Applies one explosion to every vehicle in range. The explosion is marked not alive right
		/// after its effects run, so calling this again for it does nothing. Each damageable
		/// vehicle gets splash damage from its nearest hit point, a push, and reduced splash on
		/// each attachment; only missiles on the explosion owner's team are spared.
		/// </summary>
		public void DoExplosions(Explosion explosionOfInterest)
		{
			if (explosionOfInterest.Alive)
			{
				explosionOfInterest.DoEffects();
				explosionOfInterest.Alive = false;

				foreach (Vehicle vehicle in this.Vehicles)
				{
					// If the vehicle can be destroyed by bullets then it can be destroyed by explosions.
					if (vehicle.Alive && ClippingMatrix.WillClip(vehicle.ClippingType, ClippingType.Bullet))
					{
						// Non-missile vehicles are hit whatever their team; only same-team
						// missiles are skipped.
						if (!vehicle.CoreComponent.IsMissile || vehicle.OwnerPlayer.Team != explosionOfInterest.OwnerPlayer.Team)
						{
							Vector2 vec = vehicle.CoreComponent.Physics.Position - explosionOfInterest.Physics.Position;
							float dist = vec.Length();
							// Coarse test on bounding circles: a core with outer radius 50 against
							// a blast radius of 100 is only considered within 150 units.
							float maxDist = vehicle.CoreComponent.OuterRadius + explosionOfInterest.Radius; // can be made more accurate - implement a hit area for all cores maybe

							if (dist < maxDist)
							{
								Vector2 localHitCoords = Vector2.Zero;
								Vector2 worldHitCoords = Vector2.Zero;
								Vector2 deltaVec       = vec;

								// hits only matter when close enough to be a real distance
								if (vehicle.CoreComponent.StaticData.CheapHitAreaList != null)
								{
									float mindist = float.PositiveInfinity;

									foreach (Coord centerish in vehicle.CoreComponent.StaticData.CheapHitAreaList)
									{
										Vector2 local = new Vector2(centerish.X, centerish.Y);
										Vector2 world = Vector2.Transform(local, vehicle.CoreComponent.ImageToWorldTransform());
										float localDist = (world - explosionOfInterest.Physics.Position).Length();

										if (localDist < mindist)
										{
											mindist = localDist;
											localHitCoords = local - vehicle.CoreComponent.OriginalPhysics.ImageCenterOfMass;
											worldHitCoords = world;
											deltaVec = world - explosionOfInterest.Physics.Position;
										}
									}

									// Keeps whichever is closer, the centre or the nearest hit
									// area.
									if (mindist < dist)
										dist = mindist;
								}

								float peakDamage = explosionOfInterest.PeakDamage;
								float maxRadius = explosionOfInterest.Radius;
								float minRadius = explosionOfInterest.Radius * 0.4f;
								// Full-strength splash uses an inner radius of 0.4 of the blast;
								// for a radius of 100 the inner radius is 40 and the outer is 100.
								float damageApplied = Utility.CalcSplashDamage(dist, minRadius, maxRadius, peakDamage);
								// Random spread of half to one and a half times, so the same hit
								// can deal 50 to 150 percent.
								damageApplied *= Utility.Random.Next_f(0.5f, 1.5f);

								if (damageApplied > 0) // oy, losing that barrage sigificance at the moment
								{
									vehicle.CoreComponent.TryDoDamage(damageApplied, explosionOfInterest.OwnerPlayer, worldHitCoords, explosionOfInterest.MurderWeapon, false);

									if (GimbalGameManager.ClientOptions.ShowParticles && vehicle.CoreComponent.StaticData.FireEffectsAreaList != null && vehicle.CoreComponent.StaticData.FireEffectsAreaList.Count > 0)
									{
										// Sparks scale with the damage dealt: 20 damage gives 14
										// tries, and each try only spawns when its random fire
										// point lies within the blast radius.
										int ante = (int)(damageApplied * 0.7f);

										for (int i = 0; i < ante; i++)
										{
											Coord centerish = vehicle.CoreComponent.StaticData.FireEffectsAreaList[Utility.Random.Next_i(0, vehicle.CoreComponent.StaticData.FireEffectsAreaList.Count - 1)];
											Vector2 worldish = centerish.ToVector();
											worldish = Vector2.Transform(worldish, vehicle.CoreComponent.ImageToWorldTransform());
											Vector2 tmpDelta = explosionOfInterest.Physics.Position - worldish;

											if (tmpDelta.Length() < maxRadius)
											{
												float startScale = Utility.Random.Next_f(2f, 4f);
												Spark spark = new Spark(worldish, "particle", startScale, new Color(255, 238, 185, 255), new Color(230, 97, 0, 0));
												spark.IsGlowy = true;
												spark.BlurOn = true;
												spark.WanderBoost = 0.6f;
												spark.Physics.Velocity = Utility.GetRandomRadialVelocity(15);
												spark.Physics.Velocity += Utility.SafeNormalize(worldish - explosionOfInterest.Physics.Position) * Utility.Random.Next_f(30, 150);
												spark.Physics.Velocity *= 1;
												spark.Scale = Utility.Random.Next_f(0.4f, 1f);
												spark.FudgeScaleWithZoomFactor = 0.1f;
												// Sparks are frustum-tested, so hits outside the
												// view spawn none.
												IntroduceNewParticle(spark, true);
											}
										}
									}
								}

                                // Skipped when the explosion is exactly at the core's centre,
                                // where the outward direction is undefined.
                                if (vec != Vector2.Zero)
                                {
                                    // Push the vehicle 
                                    Vector2 localPos = Vector2.Transform(deltaVec, Matrix.CreateRotationZ(-vehicle.CoreComponent.AbsoluteAngle));
                                    // The push direction is turned into the core's local frame
                                    // because ApplyInstantaneousImpulse takes local vectors.
                                    localPos = Utility.SafeNormalize(localPos);
                                    // The push uses deltaVec, which falls back to the centre
                                    // offset without a hit-area list.
                                    localPos *= damageApplied * ExplosionPushMagicNumber * explosionOfInterest.ForceMultiplier;
                                    // Strength is damage times 500 times the explosion's force
                                    // multiplier: 10 damage at multiplier 1 gives 5000. It is
                                    // applied at half the local hit offset, so a hit off centre
                                    // also sets the vehicle spinning.
                                    vehicle.CoreComponent.ApplyInstantaneousImpulse(localPos, localHitCoords / 2);
                                }

                                // Now, for all able bodied attachments - we need to destroy them too!
                                foreach (Component child in vehicle.CoreComponent.AllChildAttachmentsForPurposesOfExplodingThem)
                                {
                                    // Squared distances are compared here to avoid a square root
                                    // per hit area; one root is taken after the nearest is found.
                                    float dist2 = (child.AbsolutePosition - explosionOfInterest.Physics.Position).LengthSquared();
                                    Vector2 worldish = Vector2.Zero;

                                    if (child.StaticData.CheapHitAreaList != null)
                                    {
                                        float mindist = float.PositiveInfinity;

                                        foreach (Coord centerish in child.StaticData.CheapHitAreaList)
                                        {
                                            Vector2 local = new Vector2(centerish.X, centerish.Y);
                                            Vector2 world = Vector2.Transform(local, child.ImageToWorldTransform());
                                            float localDist = (world - explosionOfInterest.Physics.Position).LengthSquared();

                                            if (localDist < mindist)
                                            {
                                                mindist = localDist;
                                                worldish = world;
                                            }
                                        }

                                        if (mindist < dist2)
                                            dist2 = mindist;
                                    }

                                    float realdist = (((float)System.Math.Sqrt(dist2)));
                                    float maxPeakDamage = explosionOfInterest.PeakDamage * 0.15f;
                                    float maxMaxRadius = explosionOfInterest.Radius * 0.7f;
                                    float maxMinRadius = explosionOfInterest.Radius * InsertionDamageLimiter;
                                    // Attachment splash peaks at 15 percent of the blast's peak
                                    // damage, with inner radius 0.2 and outer radius 0.7 of the
                                    // blast; for radius 100 that is 20 and 70.
                                    float actDamageApplied = Utility.CalcSplashDamage(realdist, maxMinRadius, maxMaxRadius, maxPeakDamage);
                                    actDamageApplied *= Utility.Random.Next_f(0.5f, 1.5f);

                                    if (actDamageApplied > 0) // oy, losing that barrage sigificance at the moment
                                    {
                                        child.TryDoDamage(actDamageApplied, explosionOfInterest.OwnerPlayer, worldish, explosionOfInterest.MurderWeapon, false);
                                    }
                                }
                            }
						}
					}
				}
			}
		}

		/// <summary>
		/// Pushes a living projectile away from the explosion without damaging it. The
		/// squared-distance test rejects far bullets without a square root, and the push is the
		/// splash value times 30 along the outward direction.
		/// </summary>
		public void PushBullet(BaseProjectile B, Explosion explosionOfInterest)
		{
			if (B.Alive)
			{
				Vector2 vec = B.Physics.Position - explosionOfInterest.Physics.Position;
				float dist = vec.LengthSquared();
				if (dist < explosionOfInterest.Radius * explosionOfInterest.Radius)
				{
					float distReal = (float)Math.Sqrt((double)dist);
					float peakDamage = explosionOfInterest.PeakDamage;
					float maxRadius = explosionOfInterest.Radius;
					float minRadius = explosionOfInterest.Radius * 0.4f;
					float damageApplied = Utility.CalcSplashDamage(distReal, minRadius, maxRadius, peakDamage);
					damageApplied *= Utility.Random.Next_f(0.5f, 1.5f);

					Vector2 imp = vec;
					imp = Utility.SafeNormalize(imp);
					imp *= damageApplied * 30;
					B.Physics.ApplyInstantaneousImpulse(imp, Vector2.Zero);
				}
			}
		}

		/// <summary>
		/// Same outward push for decals, but the strength is capped: 40 splash damage gives 60,
		/// which is clamped to 50.
		/// </summary>
		public void PushParticle(BaseDecal B, Explosion explosionOfInterest)
		{
			if (B.Alive)
			{
				Vector2 vec = B.Physics.Position - explosionOfInterest.Physics.Position;
				float dist = vec.LengthSquared();
				if (dist < explosionOfInterest.Radius * explosionOfInterest.Radius)
				{
					float distReal = (float)Math.Sqrt((double)dist);
					float peakDamage = explosionOfInterest.PeakDamage;
					float maxRadius = explosionOfInterest.Radius;
					float minRadius = explosionOfInterest.Radius * 0.4f;
					float damageApplied = Utility.CalcSplashDamage(distReal, minRadius, maxRadius, peakDamage);
					damageApplied *= Utility.Random.Next_f(0.5f, 1.5f);

                    Vector2 imp = vec;
                    imp = Utility.SafeNormalize(imp);
                    imp *= (MathHelper.Clamp(damageApplied * 1.5f, 0, 50));
					B.Physics.ApplyInstantaneousImpulse(imp, Vector2.Zero);
				}
			}
		}

		/// <summary>
		/// Two jobs per player on the playing teams. On every machine, a vehicle riding an
		/// insertion chassis copies the chassis controller's pose each frame. On the host only, a
		/// vehicle inside its mothership's dock spot steps through Docking, Docked, Aligning,
		/// Hesitating and UnDocking; leaving the spot sets it back to Active.
		/// </summary>
		public void DoDockingsAndInsertions(GameTime gameTime)
		{
			/* It's not that hard if we just introduce a new limited state for the dockable object. */

			/* Once it's in that limited state, though, a lot of crazy control avoiding logic will have to take place. */

			/* Then once it's done docking and waiting for takoff, we will release control. */

			foreach (Team team in GetAllTeams())
			{
				Vehicle mothership = team.Mothership;

				foreach (Player player in team.Players)
				{
					Vehicle vehicle = player.PrimaryVehicle;

					// While riding, the payload core is pinned to the controller's absolute
					// position, velocity, angle and spin. Caches are cleared before reading the
					// chassis and after writing the payload so both trees report fresh values.
					if (vehicle.IsOnInsertionVehicle)
					{
                        if (vehicle.InsertionVehicleController != null)
                        {
                            if (vehicle.InsertionVehicleController.Alive)
                            {
                                vehicle.InsertionVehicleController.OwnerVehicle.CoreComponent.ClearCacheRecursive();

                                vehicle.CoreComponent.Physics.Position = vehicle.InsertionVehicleController.AbsolutePosition;
                                vehicle.CoreComponent.Physics.Velocity = vehicle.InsertionVehicleController.AbsoluteVelocity;
                                vehicle.CoreComponent.Physics.Angle = vehicle.InsertionVehicleController.AbsoluteAngle;
                                vehicle.CoreComponent.Physics.AngularVelocity = vehicle.InsertionVehicleController.AbsoluteAngularVelocity;

                                vehicle.CoreComponent.ClearCacheRecursive();
                            }
                            else
                            {
                                // Once the controller is dead, control is handed back to the
                                // payload.
                                vehicle.InsertionVehicleController.ReturnControlToPayload();
                            }
                        }
					}

					// Only the host runs the docking state machine; clients receive its results
					// through networked vehicle updates.
					if (IsGameHost == false) 
						continue; // this is because vehcile behavior states are not synched.

					// A vehicle can dock only with its own team's living mothership, must itself
					// be alive and not a mothership, and its circle must overlap the mothership at
					// a spot the mothership marks as dockable.
					if
					(
						team.Mothership != null &&
						team.Mothership.Alive &&
						vehicle.Alive &&
						!vehicle.IsMothership &&
						Component.FirstPassCircleToCircleCollisionCheck(mothership.CoreComponent, vehicle.CoreComponent) &&
						mothership.CoreComponent.CheckSpotForDockable(vehicle.CoreComponent.AbsolutePosition)
					)
					{
						if (vehicle.BehaviorState == VehicleBehaviorState.Active)
						{
							/* Don't do this unless we just resupplied you too recenetly. */
							if (gameTime.TotalGameTime < vehicle.LastResuppliedTimeStamp + ReDockWaitDuration) continue;

							vehicle.BehaviorState = VehicleBehaviorState.Docking;
							vehicle.DockParent = mothership;
							vehicle.DockTime = gameTime.TotalGameTime;
							// Docking vehicles are not cleared for clipping, so DoCollisions will
							// not bounce them off the mothership.
							vehicle.ClearedForClipping = false;
						}
						else if (vehicle.BehaviorState == VehicleBehaviorState.Docking)
						{
							// Time left in this phase, measured from DockTime.
							TimeSpan ttd = vehicle.DockTime + DockingDuration - gameTime.TotalGameTime;

							if (ttd.TotalSeconds <= 0)
							{
								vehicle.BehaviorState = VehicleBehaviorState.Docked;
								// DockTime moves forward by the phase length rather than to the
								// current time, so the next phase starts exactly where this one
								// was due to end.
								vehicle.DockTime += DockingDuration;
								vehicle.OwnerPlayer.PushNotification(new Notification("Repairing and Resupplying..."));
							}
							else
							{
								TimeSpan elapsed = gameTime.ElapsedGameTime;
								// Each frame covers the frame's share of the time remaining, so
								// velocity meets the mothership's just as the phase ends. With 0.2
								// s left and a frame of 1/60 s the blend is about 0.083, and it
								// grows as the time left shrinks.
								float blend = (float)(elapsed.TotalSeconds / ttd.TotalSeconds);

								Vector2 targetVelocity = mothership.CoreComponent.GetSwingingVelocity(vehicle.CoreComponent.AbsolutePosition);
								float targetAngularVelocity = mothership.CoreComponent.Physics.AngularVelocity;

								Vector2 currentVelocity = vehicle.CoreComponent.Physics.Velocity;
								float currentAngularVelocity = vehicle.CoreComponent.Physics.AngularVelocity;

								vehicle.CoreComponent.Physics.Velocity = currentVelocity * (1 - blend) + targetVelocity * blend;
								vehicle.CoreComponent.Physics.AngularVelocity = currentAngularVelocity * (1 - blend) + targetAngularVelocity * blend;
							}
						}
						else if (vehicle.BehaviorState == VehicleBehaviorState.Docked)
						{
							// For 3 s the vehicle copies the mothership's spin and the velocity of
							// its own spot on the spinning hull, so it rides along.
							TimeSpan ttd = vehicle.DockTime + DockedDuration - gameTime.TotalGameTime;

							if (ttd.TotalSeconds <= 0)
							{
								vehicle.BehaviorState = VehicleBehaviorState.Aligning;
								vehicle.DockTime += DockedDuration;
							}
							else
							{
								float targetAngularVelocity = mothership.CoreComponent.Physics.AngularVelocity;

								vehicle.CoreComponent.Physics.AngularVelocity = targetAngularVelocity;
								vehicle.CoreComponent.Physics.Velocity = mothership.CoreComponent.GetSwingingVelocity(vehicle.CoreComponent.AbsolutePosition);
							}
						}
						else if (vehicle.BehaviorState == VehicleBehaviorState.Aligning)
						{
							// Angle between the two headings, taken the short way round. The
							// per-frame limit is pi/10 times the frame time, about 0.0052 rad at
							// 60 frames per second.
							float distAngle = Utility.SubtractAnglesShortest(mothership.CoreComponent.Physics.Angle, vehicle.CoreComponent.Physics.Angle);
							float minBound = -MathHelper.Pi / 10 * (float)gameTime.ElapsedGameTime.TotalSeconds;
							float maxBound = DockAlignSpeed * (float)gameTime.ElapsedGameTime.TotalSeconds;

							// Aligned once the remaining gap is smaller than one frame's allowed
							// turn; the resupply decision is made only at this moment.
							if (distAngle > minBound && distAngle < maxBound)
							{
								vehicle.BehaviorState = VehicleBehaviorState.Hesitating;
								vehicle.DockTime = gameTime.TotalGameTime;

                                // A vehicle resupplied at 100 s that aligns at 110 s is told to
                                // wait 10 s and is not resupplied; the seconds are truncated, not
                                // rounded.
                                if (gameTime.TotalGameTime < vehicle.LastResuppliedTimeStamp + ResupplyWaitDuration)
                                {
                                    TimeSpan ttd = vehicle.LastResuppliedTimeStamp + ResupplyWaitDuration - gameTime.TotalGameTime;
                                    vehicle.OwnerPlayer.PushNotification(new Notification("Supplies are not ready. Estimated wait time: " + (int)ttd.TotalSeconds + " seconds"));
                                    vehicle.OwnerPlayer.PushSound("supplies_not_ready", 0f);
                                }
                                else
                                {
                                    ResupplyVehicle(vehicle);
                                    // The timestamp is set only when a resupply actually happens,
                                    // which drives both the 20 s wait and the 6 s redock wait.
                                    vehicle.LastResuppliedTimeStamp = gameTime.TotalGameTime;
                                }
							}

							distAngle = MathHelper.Clamp(distAngle, minBound, maxBound);

							// Dividing the clamped gap by the frame time turns it into a spin
							// rate, added on top of the mothership's spin, so the vehicle turns
							// toward alignment by no more than the limit each frame.
							vehicle.CoreComponent.Physics.AngularVelocity = distAngle / (float)gameTime.ElapsedGameTime.TotalSeconds + mothership.CoreComponent.Physics.AngularVelocity;
							vehicle.CoreComponent.Physics.Velocity = mothership.CoreComponent.GetSwingingVelocity(vehicle.CoreComponent.AbsolutePosition);
						}
						else if (vehicle.BehaviorState == VehicleBehaviorState.Hesitating)
						{
							TimeSpan ttd = vehicle.DockTime + HesitateDuration - gameTime.TotalGameTime;

							if (ttd.TotalSeconds <= 0)
							{
								// After 1.5 s the launch starts; the host plays the launch sound
								// locally and broadcasts it to the other machines.
								vehicle.BehaviorState = VehicleBehaviorState.UnDocking;
								vehicle.DockTime += HesitateDuration;

								this.GimbalGameInstance.Broadcast(
								new SoundMessage(new SoundData("carrier_launch",
                                vehicle.CoreComponent.AbsolutePosition)));

                                GimbalGameManager.SoundManager.Play3D("carrier_launch",
                                                         this.Camera.Sound3DListener,
                                                         vehicle.CoreComponent.SoundEmitter);
							}
							else
							{
								vehicle.CoreComponent.Physics.AngularVelocity = mothership.CoreComponent.Physics.AngularVelocity;
								vehicle.CoreComponent.Physics.Velocity = mothership.CoreComponent.GetSwingingVelocity(vehicle.CoreComponent.AbsolutePosition);
							}
						}
						else if (vehicle.BehaviorState == VehicleBehaviorState.UnDocking)
						{
							// In the vehicle's own frame, the sideways speed is taken from the
							// mothership's hull motion while the forward speed is kept, so the
							// vehicle slides along its own axis without drifting sideways off the
							// hull.
							Vector2 targetVelocity = mothership.CoreComponent.GetSwingingVelocity(vehicle.CoreComponent.AbsolutePosition);
							Vector2 localDest = Utility.Rotate(targetVelocity, -vehicle.CoreComponent.AbsoluteAngle);
							Vector2 localCurrent = Utility.Rotate(vehicle.CoreComponent.AbsoluteVelocity, -vehicle.CoreComponent.AbsoluteAngle);
							Vector2 interp = new Vector2(localDest.X, localCurrent.Y);
							vehicle.CoreComponent.Physics.Velocity = Utility.Rotate(interp, vehicle.CoreComponent.AbsoluteAngle);
							vehicle.CoreComponent.Physics.AngularVelocity = mothership.CoreComponent.Physics.AngularVelocity;

							// A forward push of 400 is added as long as TotalVelocity.Y has not
							// gone below -540, which caps the launch speed.
							if (vehicle.CoreComponent.TotalVelocity.Y >= -540)
							{
								vehicle.CoreComponent.Physics.Acceleration += Utility.Rotate(new Vector2(0, -400), vehicle.CoreComponent.AbsoluteAngle);
							}
						}

						// Outside the Aligning phase, docked, waiting and launching vehicles still
						// get the same capped turn toward the mothership's heading each frame.
						if (vehicle.BehaviorState == VehicleBehaviorState.Docked || vehicle.BehaviorState == VehicleBehaviorState.Hesitating || vehicle.BehaviorState == VehicleBehaviorState.UnDocking)
						{
							float distAngle = Utility.SubtractAnglesShortest(mothership.CoreComponent.Physics.Angle, vehicle.CoreComponent.Physics.Angle);
							float minBound = -MathHelper.Pi / 10 * (float)gameTime.ElapsedGameTime.TotalSeconds;
							float maxBound = DockAlignSpeed * (float)gameTime.ElapsedGameTime.TotalSeconds;
							distAngle = MathHelper.Clamp(distAngle, minBound, maxBound);
							vehicle.CoreComponent.Physics.AngularVelocity = distAngle / (float)gameTime.ElapsedGameTime.TotalSeconds + mothership.CoreComponent.Physics.AngularVelocity;
						}					
					}
					else
					{
						// Any vehicle outside a dock spot is reset to Active each frame, including
						// one that drifts away partway through docking.
						vehicle.BehaviorState = VehicleBehaviorState.Active;
					}
				}
			}
		}

		/// <summary>
		/// For every player on the playing teams not riding an insertion chassis, distance from the
		/// origin picks the response: past the warning radius the vehicle is flagged and may draw
		/// dummy fire; past BoundsRadius it may draw real anti-air; past HardBoundsRadius it takes
		/// damage every frame. Every site is then updated.
		/// </summary>
		public void DoAntiAirSites(GameTime gameTime)
		{
			foreach (Team team in GetAllTeams())
			{
				foreach (Player player in team.Players)
				{
					if (!player.PrimaryVehicle.IsOnInsertionVehicle)
					{
						float distFromOrigin = player.PrimaryVehicle.CoreComponent.Physics.Position.Length();

						// With the default radius this is 51000 units.
						if (distFromOrigin > DefaultWarningRadiusFactor * BoundsRadius)
						{
							player.PrimaryVehicle.IsOutOfBounds = true;

							if (IsGameHost)
								player.CheckAndIssueBoundsWarning();

							// Chance of firing the dummy aaa if they're out of the warning zone
							if (Utility.Chance((float)(gameTime.ElapsedGameTime.TotalSeconds * 0.1)))
							{
								FireDummyAntiAir(player.PrimaryVehicle);
							}
						}
						else
						{
							player.PrimaryVehicle.IsOutOfBounds = false;
							// Coming back inside clears the flag and the warning state on every
							// machine.
							player.ResetBoundsWarning();
						}

						if (distFromOrigin > BoundsRadius)
						{
							// About 0.3 per second. The warning is pushed on every machine, but
							// FireAntiAir only creates a site on the host.
							if (Utility.Chance((float)(gameTime.ElapsedGameTime.TotalSeconds * 0.3)))
							{
								player.PushWarningNotification(new WarningMessage("Egress Immediately!", Utility.TempGameTime));
								FireAntiAir(player.PrimaryVehicle);
							}
						}

						if (player.Bojangles)
						{
							// About one in 600 per second, roughly once every ten minutes,
							// regardless of where the vehicle is.
							if (Utility.Chance((float)(gameTime.ElapsedGameTime.TotalSeconds * 1.0 / 600.0)))
							{
								FireAntiAir(player.PrimaryVehicle);
							}
						}

						if (distFromOrigin > HardBoundsRadius)
						{
							// The damage equals HardBoundsRadius itself and is credited to the
							// anti-air player with no weapon.
							player.PrimaryVehicle.CoreComponent.TryDoDamage(HardBoundsRadius, AntiAirPlayer, player.PrimaryVehicle.CoreComponent.AbsolutePosition, null, false);
						}
					}
				}
			}

			foreach (AntiAirSite aas in AntiAirSites)
			{
				aas.Update(gameTime);
			}
		}

        // Collisions involve:
        // 1. Colliding
        // 2. Overlapping collisions (incrementally push away)
        // 3. Colliding while overlapping, which is scary
        //   -> if sufficiently overlapping, consider a colliding vehicle as the overlapping one for 1 second
        //   -> else, consider a colliding vehicle as both. Continue listing.
        // 4. Be aware of the auto suicide thing.

		public void DoCollisions(Vehicle vehicleOfInterestA, Vehicle vehicleOfInterestB, GameTime gameTime)
		{
            Vector2 worldCollision;
            Component hitComponentA, hitComponentB;
			Component compA = vehicleOfInterestA.CoreComponent;
			Component compB = vehicleOfInterestB.CoreComponent;

			if (compA != compB && compA.Alive && compB.Alive && (!compA.IsMissile || !compB.IsMissile || compA.OwnerPlayer != compB.OwnerPlayer))
			{
				if (ClippingMatrix.WillClip(vehicleOfInterestA.ClippingType, vehicleOfInterestB.ClippingType))
				{
					// Oops!
					if (!vehicleOfInterestA.ClearedForClipping || !vehicleOfInterestB.ClearedForClipping)
					{
						// When the trees overlap, each vehicle's current clearance is copied into
						// its temporary flag; nothing is pushed or damaged on this path.
						if (Component.ComponentTreeCollisionCheck(compA, compB, out worldCollision, out hitComponentA, out hitComponentB))
						{
							vehicleOfInterestA.TempClearedForClipping = vehicleOfInterestA.ClearedForClipping;
							vehicleOfInterestB.TempClearedForClipping = vehicleOfInterestB.ClearedForClipping;						
						}

						// A missile still touching its own launcher gets the same treatment, using
						// a plain circle test with zero margin.
						if (compA.IsMissile && compA.OwnerPlayer.PrimaryVehicle.CoreComponent == compB)
						{
							if (Component.FirstPassCircleToCircleCollisionCheck(compA, compB, 0f))
							{
								vehicleOfInterestA.TempClearedForClipping = vehicleOfInterestA.ClearedForClipping;
							}
						}

						if (compB.IsMissile && compB.OwnerPlayer.PrimaryVehicle.CoreComponent == compA)
						{
							if (Component.FirstPassCircleToCircleCollisionCheck(compB, compA, 0f))
							{
								vehicleOfInterestB.TempClearedForClipping = vehicleOfInterestB.ClearedForClipping;
							}
						}
					}
					else
					{
						// A mothership and a same-team vehicle never collide unless one of them is
						// a missile, so carriers do not knock their own craft around.
						if (vehicleOfInterestA.IsMothership || vehicleOfInterestB.IsMothership)
						{
							if (vehicleOfInterestA.OwnerPlayer.Team == vehicleOfInterestB.OwnerPlayer.Team)
							{
								if (vehicleOfInterestA.ClippingType != ClippingType.Missile && vehicleOfInterestB.ClippingType != ClippingType.Missile)
								{
									/** Barrel landing protection! **/
									return;
								}
							}
						}

						if (compA.OwnerVehicle.ClearedForClipping && compB.OwnerVehicle.ClearedForClipping)
						{
                            // The tree test runs first; the swept test, which uses the frame time,
                            // is tried only when it finds no overlap, catching pairs that passed
                            // through each other within one frame.
                            if (Component.ComponentTreeCollisionCheck(compA, compB, out worldCollision, out hitComponentA, out hitComponentB) ||
                                Component.CenterSweptCollisionCheck(compA, compB, gameTime, out worldCollision, out hitComponentA, out hitComponentB))
							{
                                // Contact point in each hit component's own frame; the fire and
                                // vapour effects below attach at these points.
                                Vector2 compAlocalCollisionPos = Vector2.Transform(worldCollision - hitComponentA.AbsolutePosition, Matrix.CreateRotationZ(-hitComponentA.AbsoluteAngle));
                                Vector2 compBlocalCollisionPos = Vector2.Transform(worldCollision - hitComponentB.AbsolutePosition, Matrix.CreateRotationZ(-hitComponentB.AbsoluteAngle));

								float compAcompBCollisionMagnitude = 0f;

								// Physical response applies between two non-missiles, or whenever
								// either core is a Bison; other missile contacts leave the
								// magnitude at 0 and so deal no contact damage.
								if ((!compA.IsMissile && !compB.IsMissile) || (compA is Bison || compB is Bison))
								{
                                    const float elasticity = 0.5f;
                                    float elasticity1 = 1 + elasticity;
                                    float minImpact = 20000;

                                    // Gotta make a good "collision vector"
                                    Vector2 worldDelta = Utility.SafeNormalize(compA.Physics.Position - compB.Physics.Position);

                                    // Find the normals which fit this estimate, using that.
                                    Vector2 altA, altB;
                                    byte depthBiasA, depthBiasB;

                                    // Each side reports its surface normal at the contact and a
                                    // depth bias. The larger bias decides which normal is used; on
                                    // a tie the heavier core's normal wins, and equal masses use
                                    // B's. The first A-minus-B estimate is always replaced.
                                    altA = hitComponentA.LookupNormal(worldCollision, out depthBiasA);
                                    altB = hitComponentB.LookupNormal(worldCollision, out depthBiasB);

                                    if (depthBiasA > depthBiasB)
                                    {
                                        worldDelta = -altA;
                                    }
                                    else if (depthBiasA < depthBiasB)
                                    {
                                        worldDelta = altB;
                                    }
                                    else
                                    {
                                        if (compA.Physics.Mass > compB.Physics.Mass)
                                        {
                                            worldDelta = -altA;
                                        }
                                        else
                                        {
                                            worldDelta = altB;
                                        }
                                    }

                                    float acClipMass = compA.Physics.Mass;
                                    float bcClipMass = compB.Physics.Mass;
                                    
                                    float acClipMoment = compA.Physics.Moment;
                                    float bcClipMoment = compB.Physics.Moment;

                                    Vector2 acWorldPosEx = (worldCollision - compA.AbsolutePosition);
                                    Vector2 bcWorldPosEx = (worldCollision - compB.AbsolutePosition);

                                    float angAAPVel = compA.AbsoluteAngularVelocity;
                                    float angBAPVel = compB.AbsoluteAngularVelocity;

                                    Vector2 worldPosAVel = compA.AbsoluteVelocity;
                                    Vector2 worldPosBVel = compB.AbsoluteVelocity;

                                    // Just changing variable names to fit the code I've generalized for
                                    Vector2 worldAlwaysCollisionNormalAC = worldDelta;

                                    // Relative velocity at the contact point, combining each
                                    // body's linear velocity with the swing from its spin at its
                                    // arm to the contact.
                                    Vector2 worldCollisionSum = worldPosAVel + Utility.GetSwingingVelocity(acWorldPosEx, angAAPVel) - (worldPosBVel + Utility.GetSwingingVelocity(bcWorldPosEx, angBAPVel));
                                    
                                    // Standard impulse for two spinning bodies with restitution
                                    // 0.5: (1 + 0.5) times the closing speed along the normal,
                                    // divided by the inverse masses plus each arm-and-normal term
                                    // over its moment.
                                    float worldCollisionNormalDotProduct = Vector2.Dot(elasticity1 * -worldCollisionSum, worldAlwaysCollisionNormalAC);
                                    float impulseDenominator = (1 / acClipMass) + (1 / bcClipMass) + Utility.SquareVector2(acWorldPosEx, worldAlwaysCollisionNormalAC) / acClipMoment + Utility.SquareVector2(bcWorldPosEx, worldAlwaysCollisionNormalAC) / bcClipMoment;

                                    float impulseMagnitude = worldCollisionNormalDotProduct / impulseDenominator;
                                    // The floor of 20000 means every contact pushes at least that
                                    // hard. Two bodies of mass 100 closing at 100 without spin
                                    // give 150 / 0.02 = 7500, which is raised to 20000.
                                    impulseMagnitude = MathHelper.Clamp(impulseMagnitude, minImpact, float.MaxValue);
                                    
                                    Vector2 ImpulseAC = impulseMagnitude * worldAlwaysCollisionNormalAC;

	                                compAcompBCollisionMagnitude = impulseMagnitude;

                                    Vector2 rotatedA = Utility.Rotate(acWorldPosEx, -compA.AbsoluteAngle);
                                    Vector2 rotatedB = Utility.Rotate(bcWorldPosEx, -compB.AbsoluteAngle);

                                    // Reaction forces must be applied
                                    compA.ApplyInstantaneousImpulse(Utility.Rotate(ImpulseAC, -compA.AbsoluteAngle), rotatedA);
                                    compB.ApplyInstantaneousImpulse(Utility.Rotate(-ImpulseAC, -compB.AbsoluteAngle), rotatedB);

									float delta = (float)gameTime.ElapsedGameTime.TotalSeconds;

                                    // Instantaneous center translation of collision 
                                    if (compA.Physics.Mass > compB.Physics.Mass)
                                    {
                                        Vector2 translate = worldCollisionSum.Length() * -worldDelta * delta;
                                        compB.ApplyInstantaneousTranslation(Utility.Rotate(translate, -compB.AbsoluteAngle));
                                    }
                                    else
                                    {
                                        Vector2 translate = worldCollisionSum.Length() * worldDelta * delta;
                                        compA.ApplyInstantaneousTranslation(Utility.Rotate(translate, -compA.AbsoluteAngle));
                                    }
								}

								// Damage is the impulse divided by 1600, times the server's
								// collision damage setting; the minimum impulse of 20000 gives
								// 12.5 before that setting is applied.
								float cd = compAcompBCollisionMagnitude / 1600 * HostServerOptions.CollisionDamage;

								if (vehicleOfInterestA.OwnerPlayer.Team == vehicleOfInterestB.OwnerPlayer.Team)
								{
									cd *= HostServerOptions.TeamDamage;
								}

								// Clamped max limit
								float cdA = MathHelper.Clamp(cd, 0, hitComponentA.HitPoints + 1);
								float cdB = MathHelper.Clamp(cd, 0, hitComponentB.HitPoints + 1);

                                // A vehicle still on its insertion chassis takes only 20 percent.
                                if (vehicleOfInterestA.IsOnInsertionVehicle)
                                    cdA *= InsertionDamageLimiter;
                                if (vehicleOfInterestB.IsOnInsertionVehicle)
                                    cdB *= InsertionDamageLimiter;

                                // Each component is damaged by its counterpart, B first, then A.
                                hitComponentB.DoContactDamage(Utility.TempGameTime, hitComponentA, worldCollision, cdB);
                                hitComponentA.DoContactDamage(Utility.TempGameTime, hitComponentB, worldCollision, cdA);

								// The host flags both vehicles so their new state is sent out.
								if (IsGameHost)
								{
									vehicleOfInterestA.SetReadyToNetUpdate();
									vehicleOfInterestB.SetReadyToNetUpdate();
								}

                                if (GimbalGameManager.ClientOptions.SoundOn)
                                {
                                    // Loudness follows impulse size, from 0.3 up to 2; the minimum
                                    // impulse of 20000 maps to about 0.13, which is raised to 0.3.
                                    float volume = MathHelper.Clamp(compAcompBCollisionMagnitude / 150000f, 0.3f, 2f);
                                    Cue sound = GimbalGameManager.SoundManager.Play3D("collide", Camera.Sound3DListener, this.Camera.GetAdjustedSoundPosition(worldCollision));
                                    sound.SetVariable("volume", volume);
                                }

								if (compA.OwnerVehicle.IsTheClientPlayer || compB.OwnerVehicle.IsTheClientPlayer)
								{
									// Shake grows with damage and is divided by the client's own
									// vehicle mass, so heavier player craft shake less.
									this.mCamera.Shake((cd * 40f) / ClientPlayer.PrimaryVehicle.CoreComponent.Physics.Mass);
								}

								if (GimbalGameManager.ClientOptions.FlamesOn)
								{
                                    // Fire and vapour are skipped only when both vehicles are
                                    // HugeObjects.
                                    if (vehicleOfInterestA.ClippingType != ClippingType.HugeObject || vehicleOfInterestB.ClippingType != ClippingType.HugeObject)
                                    {
                                        // The roll multiplies damage by a random factor and needs
                                        // more than 2, so heavier hits set fires more often; A and
                                        // B roll separately.
                                        if (cd * Utility.Random.Next_f() > 2f)
                                        {
                                            float spreadArea = Utility.Random.Next_f() * 0.3f + 0.1f;
                                            FireEmitter fireEmitter = new FireEmitter(new TimeSpan(0, 0, 1), spreadArea, compAlocalCollisionPos.X, compAlocalCollisionPos.Y, false);
                                            hitComponentA.AddShortLivedDecalToThis(fireEmitter);

                                            VaporEmitter vapor = new VaporEmitter(spreadArea * 1.3f, 3f, compAlocalCollisionPos.X, compAlocalCollisionPos.Y);
                                            vapor.Vapate(new TimeSpan(0, 0, 3), true);
                                            hitComponentA.AddShortLivedDecalToThis(vapor);

                                            Spark slagSprite = new Spark(compAlocalCollisionPos, "slag", 3f, Color.White, new Color(255, 180, 0, 0));
                                            slagSprite.Physics.Angle = Utility.GetRandomAngle();
                                            slagSprite.Scale = 0.5f;
                                            slagSprite.WanderOn = false;
                                            hitComponentA.AddGlowyShortLivedDecalToThis(slagSprite);
                                        }

                                        if (cd * Utility.Random.Next_f() > 2f)
                                        {
                                            float spreadArea = Utility.Random.Next_f() * 0.3f + 0.1f;
                                            FireEmitter fireEmitter = new FireEmitter(new TimeSpan(0, 0, 1), spreadArea, compBlocalCollisionPos.X, compBlocalCollisionPos.Y, false);
                                            hitComponentB.AddShortLivedDecalToThis(fireEmitter);

                                            VaporEmitter vapor = new VaporEmitter(spreadArea * 1.3f, 3f, compBlocalCollisionPos.X, compBlocalCollisionPos.Y);
                                            vapor.Vapate(new TimeSpan(0, 0, 3), true);
                                            hitComponentB.AddShortLivedDecalToThis(vapor);

                                            Spark slagSprite = new Spark(compBlocalCollisionPos, "slag", 3f, Color.White, new Color(255, 180, 0, 0));
                                            slagSprite.Physics.Angle = Utility.GetRandomAngle();
                                            slagSprite.Scale = 0.5f;
                                            slagSprite.WanderOn = false;
                                            hitComponentB.AddGlowyShortLivedDecalToThis(slagSprite);
                                        }
                                    }
								}

                                // The debris burst is spawned only when the contact is within 1000
                                // units of the camera view.
                                if (this.Camera.GetIsInViewFrustum(worldCollision, 1000))
                                {
                                    if (cd * Utility.Random.Next_f() > 2f)
                                    {
                                        Vector2 position = worldCollision;
                                        // Any roll above 6 becomes zero, so only low rolls throw
                                        // out between 1 and 6 chunks.
                                        int ch = (int)(Utility.Random.Next_f() * 150);
                                        if (ch > 6) ch = 0;

                                        for (int i = 0; i < ch; i++)
                                        {
                                            FallingSprite chunk = GetChunk(position);
                                            float speed = Utility.Random.Next_f() * 150 + 10;
                                            float angle = Utility.GetRandomAngle();
                                            chunk.Scale = 1;
                                            chunk.Physics.Angle = angle;
                                            chunk.Physics.AngularVelocity = Utility.Random.Next_f() * 20 - 10;
                                            chunk.Physics.Velocity = Vector2.Transform(new Vector2(speed, 0), Matrix.CreateRotationZ(angle));
                                            IntroduceNewParticle(chunk);
                                        }

                                        if (GimbalGameManager.ClientOptions.ShowParticles)
                                        {
                                            // Loop bounds are inclusive: 6 fast sparks, then 2
                                            // fading glows and 2 slow sparks.
                                            for (int i = 0; i <= 5; i++)
                                            {
                                                float startScale = Utility.Random.Next_f(0.3f, 2f);
                                                Spark spark = new Spark(position, "particle", startScale, new Color(255, 210, 71, 255), new Color(128, 0, 0, 0));
                                                spark.IsGlowy = true;
                                                spark.BlurOn = true;
                                                float velocity = Utility.Random.Next_f() * 700; // max 700
                                                float angle = Utility.GetRandomAngle();
                                                spark.Physics.Velocity = Vector2.Transform(new Vector2(velocity, 0), Matrix.CreateRotationZ(angle));
                                                spark.FudgeScaleWithZoomFactor = 0.05f;
                                                spark.Scale = Utility.Random.Next_f(0.1f, 0.6f);
                                                IntroduceNewParticle(spark);
                                            }

                                            for (int i = 0; i <= 1; i++)
                                            {
                                                float particleLife = Utility.Random.Next_f() * 0.8f + 2f;
                                                SpriteProperties spStart = new SpriteProperties();
                                                spStart.Color = new Color(255, 240, 210, 255);
                                                spStart.Scale = new Vector2(0.7f, 0.7f);
                                                SpriteProperties spEnd = new SpriteProperties();
                                                spEnd.Color = new Color(255, 240, 210, 000);
                                                spEnd.Scale = new Vector2(0.3f, 0.3f);
                                                TransitionSprite executer = new TransitionSprite(position, "particle", particleLife, spStart, spEnd);
                                                executer.IsGlowy = true;
                                                executer.BlurOn = true;
                                                float velocity = Utility.Random.Next_f() * 100; // max 100
                                                float angle = Utility.GetRandomAngle();
                                                executer.Physics.Velocity = Vector2.Transform(new Vector2(velocity, 0), Matrix.CreateRotationZ(angle));
                                                executer.FudgeScaleWithZoomFactor = 0.3f;
                                                executer.Scale = Utility.Random.Next_f(0.3f, 0.7f);
                                                IntroduceNewParticle(executer);
                                            }

                                            for (int i = 0; i <= 1; i++)
                                            {
                                                float startScale = Utility.Random.Next_f(0.3f, 2.4f);
                                                Spark spark = new Spark(position, "particle", startScale, new Color(255, 238, 185, 255), new Color(230, 97, 0, 0));
                                                spark.IsGlowy = true;
                                                spark.BlurOn = true;
                                                float velocity = Utility.Random.Next_f() * 60; // max 60
                                                float angle = Utility.GetRandomAngle();
                                                spark.Physics.Velocity = Vector2.Transform(new Vector2(velocity, 0), Matrix.CreateRotationZ(angle));
                                                spark.FudgeScaleWithZoomFactor = 0.1f;
                                                spark.Scale = Utility.Random.Next_f(InsertionDamageLimiter, 0.7f);
                                                IntroduceNewParticle(spark);
                                            }
                                        }

                                        SpriteProperties spStart2 = new SpriteProperties();
                                        spStart2.Color = new Color(255, 255, 255, 10);
                                        spStart2.Scale = new Vector2(0.4f, 0.4f);
                                        SpriteProperties spEnd2 = new SpriteProperties();
                                        spEnd2.Color = new Color(255, 255, 255, 0);
                                        spEnd2.Scale = new Vector2(0.75f, 0.75f);
                                        TransitionSprite blastShockwave = new TransitionSprite(position, "shockwave", 0.4f, spStart2, spEnd2);
                                        blastShockwave.IsGlowy = true;
                                        blastShockwave.FudgeScaleWithZoomFactor = 0.05f;
                                        IntroduceNewParticle(blastShockwave);

                                        AnimatedDecal splode = new AnimatedDecal(position, "splode5", 1f, 64, 64, 5, 25f, 1);
                                        splode.IsGlowy = true;
                                        splode.Physics.Angle = Utility.GetRandomAngle();
                                        splode.Scale = Utility.Random.Next_f() * 0.3f + 0.5f;
                                        splode.FudgeScaleWithZoomFactor = 0.05f;
                                        IntroduceNewParticle(splode);

										// Super explode
										float ssU = InsertionDamageLimiter;
										Spark blastFlash = new Spark(position, "flash", 0.03f, new Color(255, 255, 255, 255), new Color(255, 255, 255, 0));
										blastFlash.IsGlowy = true;
										blastFlash.Scale = 1.5f * ssU;
										IntroduceNewParticle(blastFlash);

										Spark blastFlash2 = new Spark(position, "flash", 1.5f, new Color(255, 255, 255, 30), new Color(200, 80, 0, 0));
										blastFlash2.IsGlowy = true;
										blastFlash2.Scale = 2 * ssU;
										IntroduceNewParticle(blastFlash2);
										// Done
                                    }
                                    // Second, rarer chunk burst capped at 3, thrown from the
                                    // contact whether or not the first roll passed.
                                    int ch2 = (int)(Utility.Random.Next_f() * 150);
                                    if (ch2 > 3) ch2 = 0;

                                    for (int i = 0; i < ch2; i++)
                                    {
                                        FallingSprite chunk = GetChunk(worldCollision);
                                        float speed = Utility.Random.Next_f() * 150 + 10;
                                        float angle = Utility.GetRandomAngle();
                                        chunk.Scale = 1;
                                        chunk.Physics.Angle = angle;
                                        chunk.Physics.AngularVelocity = Utility.Random.Next_f() * 20 - 10;
                                        chunk.Physics.Velocity = Vector2.Transform(new Vector2(speed, 0), Matrix.CreateRotationZ(angle));
                                        IntroduceNewParticle(chunk);
                                    }

                                    if (GimbalGameManager.ClientOptions.ShowParticles)
                                    {
                                        for (int i = 0; i < 2; i++)
                                        {
                                            float startScale = Utility.Random.Next_f(0.3f, 2f);
                                            Spark spark = new Spark(worldCollision, "particle", startScale, new Color(255, 210, 71, 255), new Color(128, 0, 0, 0));
                                            spark.IsGlowy = true;
                                            float velocity = Utility.Random.Next_f() * 200; // max 200
                                            float angle = Utility.GetRandomAngle();
                                            spark.Physics.Velocity = Vector2.Transform(new Vector2(velocity, 0), Matrix.CreateRotationZ(angle));
                                            spark.Scale = Utility.Random.Next_f() * InsertionDamageLimiter;
                                            IntroduceNewParticle(spark);
                                        }
                                    }

                                    if (Utility.Random.Next_f() < 1.2f)
                                    {
                                        AnimatedDecal splodeBig = new AnimatedDecal(worldCollision, "splode5", InsertionDamageLimiter, 64, 64, 5, 10f, 1);
                                        splodeBig.IsGlowy = true;
                                        splodeBig.Physics.Angle = Utility.GetRandomAngle();
                                        IntroduceNewParticle(splodeBig);
                                    }
                                }
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Tests one projectile against every vehicle that bullets can hit. It skips the shooter's
		/// own vehicle tree and missiles on the shooter's team. On a hit it finds the local point
		/// and surface normal, then applies the bullet's damage and impact.
		/// </summary>
		internal void DoBulletCollisions(BaseProjectile B, GameTime gameTime)
		{
            Component c, worldCollision;
			Vector2 v;

			foreach (Vehicle vehicle in this.Vehicles)
			{
				c = vehicle.CoreComponent;

				// B.Alive is checked for each vehicle, so once the bullet is no longer alive no
				// further vehicles are tested.
				if (c != null && c.Alive && B.Alive && (!c.IsMissile || B.Owner.Team != c.OwnerPlayer.Team) && c.RootParentAttachment != B.Owner.PrimaryVehicle.CoreComponent && ClippingMatrix.WillClip(vehicle.ClippingType, ClippingType.Bullet))
				{
					worldCollision = null; v = Vector2.Zero;

					if (Component.CollisionCheckProjectileFast(c, B, gameTime, out worldCollision, out v))
					{
						Vector2 localCollision = worldCollision.GetLocalCoordFromWorld(v);
						byte depthBias;
						Vector2 worldP = worldCollision.LookupNormal(v, out depthBias);

						B.DoDamage(worldCollision, v);
						B.DoImpact(worldCollision, v, localCollision, worldP);
					}
				}
			}
		}

		/// <summary>
		/// Casts a temporary beam, which is never added to LaserBeams, from start to end. Returns
		/// true at the first mothership, HugeObject or vehicle on ignoreA's team that blocks it,
		/// skipping the two ignored vehicles; ignoreA must not be null.
		/// </summary>
		internal bool RayTestForObstacles(Vector2 rayStart, Vector2 rayEnd, Vehicle ignoreA, Vehicle ignoreB)
		{
			BaseLaserBeam laser = new BaseLaserBeam(this, rayStart, Utility.SafeNormalize(rayEnd - rayStart), null, null);
			laser.BeamEndPoint = rayEnd;
			laser.BeamRange = (rayEnd - rayStart).Length();
			Component comp; Vector2 hit;

			foreach (Vehicle v in this.Vehicles)
			{
				// This is everything that can stop the flag seek. The cores with right now, "mass"
				if ((v.ClippingType == ClippingType.Mothership || v.ClippingType == ClippingType.HugeObject || v.OwnerPlayer.Team == ignoreA.OwnerPlayer.Team)
					&& v != ignoreA && v != ignoreB
					&& Component.CollisionCheckBeamFast(v.CoreComponent, laser, out comp, out hit))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Finds the nearest vehicle the beam hits, by squared distance from the beam's start,
		/// ignoring the owner's vehicles and same-team missiles. A hit deals damage, triggers the
		/// impact and cuts the beam at that point; a miss breaks the effect string. Either way the
		/// visible segment is recalculated last.
		/// </summary>
		internal void DoBeamCollisions(BaseLaserBeam beam, GameTime gameTime)
		{
			beam.CollisionCalculated = true;
			bool beamTerminates = false;
			Component bestWorldCollision = null;
			float bestDist = float.MaxValue;
			Vector2 bestHit = Vector2.Zero;

			foreach (Vehicle vehicle in mVehicles)
			{
				Component c = vehicle.CoreComponent;

				if (c != null && c.Alive && vehicle.OwnerPlayer != beam.Owner && (!c.IsMissile || beam.Owner.Team != c.OwnerPlayer.Team) && ClippingMatrix.WillClip(vehicle.ClippingType, ClippingType.Bullet))
				{
					Component worldCollision = null; Vector2 hit = Vector2.Zero;

					if (Component.CollisionCheckBeamFast(c, beam, out worldCollision, out hit))
					{
						beamTerminates = true;
						float wcDistSquared = (beam.BeamStartPoint - hit).LengthSquared();

						if (wcDistSquared < bestDist)
						{
							bestWorldCollision = worldCollision;
							bestDist = wcDistSquared;
							bestHit = hit;
						}
					}
				}
			}

			if (beamTerminates)
			{
				// The effect string breaks when the beam moves to a different component, and on
				// every miss.
				if (beam.LastHitComponent != null && bestWorldCollision != beam.LastHitComponent)
					beam.BreakEffectString(gameTime);

				beam.DoDamage(bestWorldCollision, gameTime);
				byte depthBias;
				Vector2 ass = bestWorldCollision.LookupNormal(bestHit, out depthBias);
				beam.DoImpact(bestWorldCollision, bestHit, ass, gameTime);
				beam.BeamEndPoint = bestHit;
				// Remembered so the next frame can tell whether the target changed; a miss does
				// not clear it.
				beam.LastHitComponent = bestWorldCollision;
				beamTerminates = true;
			}
			else
			{
				beam.BreakEffectString(gameTime);
			}

			beam.RecalculateVisibleSegment();
			beam.BeamTerminates = beamTerminates;
		}

		#endregion Update-Related stuff

		#region Readying Dead Crap

		/// <summary>
		/// Destroys every queued component, then empties the queue so none is destroyed twice.
		/// </summary>
		internal void DoomDoomedComponents()
		{
			foreach (Component component in mDoomedComponents)
			{
				component.ReallyDestroy();
			}

			mDoomedComponents.Clear();
		}

		/// <summary>
		/// Detaches every queued component, then empties the queue.
		/// </summary>
		internal void DropDroppingComponents()
		{
			foreach (Component component in mDroppingComponents)
			{
				component.ReallyDetach();
			}

			mDroppingComponents.Clear();
		}
		#endregion Readying Dead Crap	

		#region Utilities for preparing the round

		/// <summary>
		/// Returns true when the spot is crowded, that is, when any vehicle of the same clipping
		/// type has its core within minGapRadius. With a gap of 2000, a same-type core 1500 units
		/// away makes it return true.
		/// </summary>
		protected bool CheckSpotForNearThings(Vector2 proposedPos, ClippingType testType, float minGapRadius)
		{
			foreach (Vehicle v in this.Vehicles)
			{
				// Don't place near stuff of the same type, else asteroids over top the power plant.
				if (v.ClippingType == testType)
				{
					if ((v.CoreComponent.AbsolutePosition - proposedPos).Length() < minGapRadius)
					{
						return true;
					}
				}
			}

			return false;
		}

		#endregion Utilities for preparing the round

		#region Utility Filling-Centric Funcions

		/* Attaches a component TO A TEAM - that sucks, if you attach it to a bad team it'l automatically be protected by the other */
		protected void PlaceTestingObject(Component coreComp, Vector2 pos, Team team)
		{
            Player player = new Player(team);
            player.Name = "Crate";
            player.AssignPrimaryVehicle(new Vehicle("Floating Object", player, ClippingType.HugeObject));
            player.PrimaryVehicle.AssignCoreComponent(coreComp);
            player.PrimaryVehicle.CoreComponent.Physics.Position = pos;
            player.PrimaryVehicle.CoreComponent.Physics.Angle = Utility.Random.Next_f(-0.03f, 0.03f);
            player.IsBot = true; //yarr
            IntroduceNewPlayer(player, PlayerType.Contestant, true);
		}

        /// <summary>
        /// A single glowy spark with the same start and end colour, so it fades in size or time but
        /// not hue; it is not frustum-tested.
        /// </summary>
        public void PutSparkle(Vector2 pos, Color color)
        {
            Spark flare = new Spark(pos, "particle", 1f, color, color);
            flare.IsGlowy = true;
            flare.BlurOn = true;
            flare.WanderOn = false;
            flare.Scale = 1;
            IntroduceNewParticle(flare);
        }

		#region Stick on a whole bunch of shit

		// FORWARD THRUSTERS	

		public static BaseThruster StickOnForwardThruster(Component baseComponent, Vector2 pos)
		{
			BaseThruster thruster = new LightThruster(pos);
			thruster.BindA(new Binding(Keys.Up), true);
			thruster.BindB(new Binding(Keys.Down), true);
			baseComponent.AddAttachmentToThis(thruster);
			return thruster;
		}

		public static BaseThruster StickOnForwardRocket(Component baseComponent, Vector2 pos)
		{
			// The rocket binds only A, to NumPad0, and has no reverse binding.
			BaseThruster thruster = new RocketMotor(pos);
			thruster.BindA(new Binding(Keys.NumPad0), true);
			baseComponent.AddAttachmentToThis(thruster);
			return thruster;
		}

		public static BaseThruster StickOnForwardMediumThruster(Component baseComponent, Vector2 pos)
		{
			BaseThruster thruster = new MediumThruster(pos);
			thruster.BindA(new Binding(Keys.Up), true);
			thruster.BindB(new Binding(Keys.Down), true);
			baseComponent.AddAttachmentToThis(thruster);
			return thruster;
		}

		public static BaseThruster StickOnForwardImpulseThruster(Component baseComponent, Vector2 pos)
		{
			BaseThruster thruster = new ImpulseThruster(pos);
			thruster.BindA(new Binding(Keys.Up), true);
			thruster.BindB(new Binding(Keys.Down), true);
			baseComponent.AddAttachmentToThis(thruster);
			return thruster;
		}

		public static BaseThruster StickOnForwardManueveringThruster(Component baseComponent, Vector2 pos)
		{
			BaseThruster thruster = new ManueveringThruster(pos);
			thruster.BindA(new Binding(Keys.Up), true);
			thruster.BindB(new Binding(Keys.Down), true);
			baseComponent.AddAttachmentToThis(thruster);
			return thruster;
		}

		public static BaseThruster StickOnForwardHeavyThruster(Component baseComponent, Vector2 pos)
		{
			BaseThruster thruster = new HeavyThruster(pos);
			thruster.BindA(new Binding(Keys.Up), true);
			thruster.BindB(new Binding(Keys.Down), true);
			baseComponent.AddAttachmentToThis(thruster);
			return thruster;
		}

		public static BaseThruster StickOnUDThruster(Component baseComponent, Vector2 pos)
		{
			BaseThruster thruster = new ManueveringThruster(pos);
			thruster.BindA(new Binding(Keys.Up), true);
			thruster.BindB(new Binding(Keys.Down), true);
			baseComponent.AddAttachmentToThis(thruster);
			return thruster;
		}

		// Forward thrust left-right!

		public static BaseThruster StickOnLRThruster(Component baseComponent, Vector2 pos)
		{
			// Turned a quarter turn so it pushes sideways, with A on Left and B on Right.
			BaseThruster thruster = new ManueveringThruster(pos, -MathHelper.PiOver2);
			thruster.BindA(new Binding(Keys.Left), true);
			thruster.BindB(new Binding(Keys.Right), true);
			baseComponent.AddAttachmentToThis(thruster);
			return thruster;
		}

		// MAIN THRUSTERS (For fighters)
		// Its not passive anymore
		public static BaseThruster StickOnForwardJetThruster(Component baseComponent, Vector2 pos)
		{
			BaseThruster thruster = new RamJet(pos);
			thruster.BindA(new Binding(Keys.Up), true);
			thruster.BindB(new Binding(Keys.Down), true);
			baseComponent.AddAttachmentToThis(thruster);
			return thruster;
		}

		/// <summary>
		/// Same build as StickOnForwardJetThruster; the local is typed as RamJet but is returned as
		/// a BaseThruster.
		/// </summary>
		public static BaseThruster StickOnForwardRamJet(Component baseComponent, Vector2 pos)
		{
			RamJet thruster = new RamJet(pos);
			thruster.BindA(new Binding(Keys.Up), true);
			thruster.BindB(new Binding(Keys.Down), true);
			baseComponent.AddAttachmentToThis(thruster);
			return thruster;
		}

		// TURRETS...		
		public static void StickOnATurret(Component baseComponent, Vector2 pos)
		{			
			// The flip81 can rotate freely nice
			SmallTurretMount mount = new SmallTurretMount(pos);
			mount.AutoReturn = true;

			Component rawGun = new Cannon120mm(new Vector2(-2, 0f));
			rawGun.BindA(new Binding(MouseButtons.LeftClick), true);

			GimbalTargetController aimer = new GimbalTargetController(AmmoType.Shell120mm, 0f, true, true, false);
			aimer.AddControlledComponent(rawGun);

			baseComponent.AddAttachmentToThis(mount);
			mount.AddAttachmentToThis(rawGun);
			mount.AddAttachmentToThis(aimer);
		}

		public static void StickOnA38mmTurret(Component baseComponent, Vector2 pos, float angleMax)
		{
			SmallTurretMount mount = new SmallTurretMount(pos);
			// The allowed arc is set to twice the angle passed in, so angleMax is a half-width:
			// pi/4 gives a total arc of pi/2.
			mount.ArcMax = angleMax * 2;
			mount.AutoReturn = true;

			Component rawGun = new Auto38mm(new Vector2(-0, -2f));
			rawGun.BindA(new Binding(MouseButtons.LeftClick), true);

			GimbalTargetController aimer = new GimbalTargetController(AmmoType.Bullet38mm, 0f, true, true, false);
			aimer.AddControlledComponent(rawGun);

			baseComponent.AddAttachmentToThis(mount);

			mount.AddAttachmentToThis(rawGun);
			mount.AddAttachmentToThis(aimer);
		}

		public static void StickOnA50mmTurret(Component baseComponent, Vector2 pos, float angleMax)
		{
			SmallTurretMount mount = new SmallTurretMount(pos);
			mount.ArcMax = angleMax * 2;
			mount.AutoReturn = true;

			Component rawGun = new Cannon50mm(new Vector2(-0, -2f));
			rawGun.BindA(new Binding(MouseButtons.LeftClick), true);

			GimbalTargetController aimer = new GimbalTargetController(AmmoType.Shell50mm, 0f, true, true, false);
			aimer.AddControlledComponent(rawGun);

			baseComponent.AddAttachmentToThis(mount);
			mount.AddAttachmentToThis(rawGun);
			mount.AddAttachmentToThis(aimer);
		}

		public static void StickOnAGatlingTurret(Component baseComponent, Vector2 pos, float angleMax)
		{
			SmallTurretMount mount = new SmallTurretMount(pos);
			mount.ArcMax = angleMax * 2;
			mount.AutoReturn = true;

			Component rawGun = new MiniGun(new Vector2(-0, -2f));
			rawGun.BindA(new Binding(MouseButtons.LeftClick), true);

			GimbalTargetController aimer = new GimbalTargetController(AmmoType.SmallBurst, 0f, true, true, false);
			aimer.AddControlledComponent(rawGun);

			baseComponent.AddAttachmentToThis(mount);
			mount.AddAttachmentToThis(rawGun);
			mount.AddAttachmentToThis(aimer);
		}

		public static void StickOnAPacketTurret(Component baseComponent, Vector2 pos)
		{
			SmallTurretMount mount = new SmallTurretMount(pos);
			mount.AutoReturn = true;

			Component rawGun = new PacketCannon(new Vector2(-2, -6f));
			rawGun.BindA(new Binding(MouseButtons.LeftClick), true);

			GimbalTargetController aimer = new GimbalTargetController(AmmoType.PacketCharge, 0f, true, true, false);
			aimer.AddControlledComponent(rawGun);

			baseComponent.AddAttachmentToThis(mount);
			mount.AddAttachmentToThis(rawGun);
			mount.AddAttachmentToThis(aimer);
		}

		public static BaseGun StickOnABasic38mmGun(Component baseComponent, Vector2 pos)
		{
			BaseGun gun = new Auto38mm(pos);
			gun.BindA(new Binding(MouseButtons.LeftClick), true);
			baseComponent.AddAttachmentToThis(gun);
			return gun;
		}

		public static void StickOnALRMissileTurret(Component baseComponent, Vector2 pos)
		{
			BaseTurretMount mount = new HeavyTurretMount(pos);
			mount.AutoReturn = true;

			Component rawGun = new LRMissileLauncher(new Vector2(-2, -6));
			rawGun.BindA(new Binding(MouseButtons.LeftClick), true);

			GimbalTargetController aimer = new GimbalTargetController(AmmoType.LRMissile, (float)Math.PI * 0.125f, true, true, false);
			aimer.AddControlledComponent(rawGun);

			baseComponent.AddAttachmentToThis(mount);
			mount.AddAttachmentToThis(rawGun);
			mount.AddAttachmentToThis(aimer);
		}

		public static void StickOnAMissileTurretAI(Component baseComponent, Vector2 pos, float arcMax)
		{
			BaseTurretMount mount = new HeavyTurretMount(pos);
			mount.AutoReturn = true;
			mount.ArcMax = arcMax;
			// This AI missile mount is the only one here that doubles its mount's Strength.
			mount.Strength *= 2;

			Component rawGun = new LightMissileLauncher(new Vector2(-2, -6));
			rawGun.BindA(new Binding(MouseButtons.LeftClick), true);

			GimbalTargetController aimer = new GimbalTargetController(AmmoType.LightMissile, (float)Math.PI * 0.125f, true, true, true);
			aimer.AddControlledComponent(rawGun);

			baseComponent.AddAttachmentToThis(mount);
			mount.AddAttachmentToThis(rawGun);
			mount.AddAttachmentToThis(aimer);
		}

		public static void StickOnALRMissileTurretAI(Component baseComponent, Vector2 pos, float arcMax)
		{
			BaseTurretMount mount = new HeavyTurretMount(pos);
			mount.AutoReturn = true;
			mount.ArcMax = arcMax;

			Component rawGun = new LRMissileLauncher(new Vector2(-2, -6));
			rawGun.BindA(new Binding(MouseButtons.LeftClick), true);

			GimbalTargetController aimer = new GimbalTargetController(AmmoType.LRMissile, (float)Math.PI * 0.125f, true, true, true);
			aimer.AddControlledComponent(rawGun);

			baseComponent.AddAttachmentToThis(mount);
			mount.AddAttachmentToThis(rawGun);
			mount.AddAttachmentToThis(aimer);
		}

		public static void StickOnATorpedoTurretAI(Component baseComponent, Vector2 pos, float arcMax)
		{
			BaseTurretMount mount = new HeavyTurretMount(pos);
			mount.AutoReturn = true;
			mount.ArcMax = arcMax;

			Component rawGun = new TorpedoLauncher(new Vector2(-2, -6));
			rawGun.BindA(new Binding(MouseButtons.LeftClick), true);

			GimbalTargetController aimer = new GimbalTargetController(AmmoType.Torpedo, (float)Math.PI * 0.125f, true, true, true);
			aimer.AddControlledComponent(rawGun);

			baseComponent.AddAttachmentToThis(mount);
			mount.AddAttachmentToThis(rawGun);
			mount.AddAttachmentToThis(aimer);
		}

		public static void StickOnAMissileTurret(Component baseComponent, Vector2 pos)
		{
			BaseTurretMount mount = new HeavyTurretMount(pos);
			mount.AutoReturn = true;

			Component rawGun = new LightMissileLauncher(new Vector2(-2, -6));
			rawGun.BindA(new Binding(MouseButtons.LeftClick), true);

			GimbalTargetController aimer = new GimbalTargetController(AmmoType.LightMissile, 0.5f, true, true, false);
			aimer.AddControlledComponent(rawGun);

			baseComponent.AddAttachmentToThis(mount);
			mount.AddAttachmentToThis(rawGun);
			mount.AddAttachmentToThis(aimer);
		}

		public static BaseGun StickOnA120mmTurretMouse(Component baseComponent, Vector2 pos, MouseButtons button)
		{
			// The flip81 can rotate freely nice
			SmallTurretMount mount = new SmallTurretMount(pos);
			// AutoReturn is set to false and then to true further down; the later assignment is
			// the one that stays.
			mount.AutoReturn = false;
			BaseGun rawGun = new Cannon120mm(new Vector2(0f, -3f));

			GimbalMouseController aimer = new GimbalMouseController();
			// The mouse-aimed turrets are not given a target list; the aim controller alone turns
			// the mount.
			mount.AutoReturn = true;

			baseComponent.AddAttachmentToThis(mount);
			mount.AddAttachmentToThis(rawGun);
			mount.AddAttachmentToThis(aimer);
			rawGun.BindA(new Binding(button), true);

			return rawGun;
		}

		public static void StickOnALaserTurretAI(Component baseComponent, Vector2 pos, float arcMax)
		{
			SmallTurretMount mount = new SmallTurretMount(pos);
			mount.AutoReturn = true;
			mount.ArcMax = arcMax;

			Component rawGun = new LightLaserGun(new Vector2(-0, -0));
			GimbalTargetController aimer = new GimbalTargetController(AmmoType.EnergyCharge, (float)Math.PI * 0.125f, true, true, true);
			aimer.AddControlledComponent(rawGun);

			// AI laser guns use the one-argument BindA, unlike the manual helpers, which pass true
			// as a second argument.
			rawGun.BindA(new Binding(MouseButtons.LeftClick));

			baseComponent.AddAttachmentToThis(mount);
			mount.AddAttachmentToThis(rawGun);
			mount.AddAttachmentToThis(aimer);
		}

		public static void StickOnAHeavyLaserTurretAI(Component baseComponent, Vector2 pos, float arcMax)
		{
			BaseTurretMount mount = new HeavyTurretMount(pos);
			mount.AutoReturn = true;
			mount.ArcMax = arcMax;

			Component rawGun = new HeavyLaserGun(new Vector2(-0, -0));
			GimbalTargetController aimer = new GimbalTargetController(AmmoType.EnergyCharge, (float)Math.PI * 0.0625f, true, true, true);
			aimer.AddControlledComponent(rawGun);

			rawGun.BindA(new Binding(MouseButtons.LeftClick));

			baseComponent.AddAttachmentToThis(mount);
			mount.AddAttachmentToThis(rawGun);
			mount.AddAttachmentToThis(aimer);
		}

		/// <summary>
		/// Fixes a given weapon to the base at a set position with no mount, and attaches an aim
		/// controller to the weapon itself; the controller's ammo type comes from the weapon's
		/// static data. acceptableShotDeviation is the angle it tolerates before firing.
		/// </summary>
		public static void StickOnAIFixed(Component baseComponent, Vector2 pos, float acceptableShotDeviation, Component mount)
		{
			mount.Physics.Position = pos;
			mount.BindA(new Binding(MouseButtons.LeftClick));
			baseComponent.AddAttachmentToThis(mount);
			GimbalTargetController aimer = new GimbalTargetController(mount.StaticData.AmmoType, acceptableShotDeviation, true, true, true);
			aimer.AddControlledComponent(mount);
			mount.AddAttachmentToThis(aimer);
		}

		/// <summary>
		/// Same, but keeps whatever position the weapon was built with.
		/// </summary>
		public static void StickOnAIFixed(Component baseComponent, float acceptableShotDeviation, Component mount)
		{
			mount.BindA(new Binding(MouseButtons.LeftClick));
			baseComponent.AddAttachmentToThis(mount);
			GimbalTargetController aimer = new GimbalTargetController(mount.StaticData.AmmoType, acceptableShotDeviation, true, true, true);
			aimer.AddControlledComponent(mount);
			mount.AddAttachmentToThis(aimer);
		}

		/// <summary>
		/// Puts any given weapon on a medium mount with the given arc; like StickOnAIFixed, the
		/// ammo type is read from the weapon.
		/// </summary>
		public static void StickOnAITurret(Component baseComponent, Vector2 pos, float arcMax, float acceptableShotDeviation, Component mount)
		{
			BaseTurretMount barrel = new MediumTurretMount(pos);
			barrel.AutoReturn = true;
			barrel.ArcMax = arcMax;

			mount.BindA(new Binding(MouseButtons.LeftClick));
			GimbalTargetController aimer = new GimbalTargetController(mount.StaticData.AmmoType, acceptableShotDeviation, true, true, true);
			aimer.AddControlledComponent(mount);

			baseComponent.AddAttachmentToThis(barrel);
			barrel.AddAttachmentToThis(mount);
			barrel.AddAttachmentToThis(aimer);
		}

		public static void StickOnAHeavyForwardLaserTurretAI(Component baseComponent, Vector2 pos)
		{
			BaseTurretMount mount = new HeavyTurretMount(pos);
			mount.AutoReturn = true;
			// An arc of 0 keeps this heavy laser pointed straight ahead, with a very tight
			// tolerance of about 0.039 rad.
			mount.ArcMax = 0;

			Component rawGun = new HeavyLaserGun(new Vector2(-0, -0));
			GimbalTargetController aimer = new GimbalTargetController(AmmoType.EnergyCharge, (float)Math.PI * 0.0125f, true, true, true);
			aimer.AddControlledComponent(rawGun);

			rawGun.BindA(new Binding(MouseButtons.LeftClick));

			baseComponent.AddAttachmentToThis(mount);
			mount.AddAttachmentToThis(rawGun);
			mount.AddAttachmentToThis(aimer);
		}

		public static void StickOnA120mmTurretAI(Component baseComponent, Vector2 pos)
		{
			SmallTurretMount mount = new SmallTurretMount(pos);
			mount.AutoReturn = true;

			Component rawGun = new Cannon120mm(new Vector2(-0, -0));
			GimbalTargetController aimer = new GimbalTargetController(AmmoType.Shell120mm, (float)Math.PI / 4, true, true, true);
			aimer.AddControlledComponent(rawGun);

			rawGun.BindA(new Binding(MouseButtons.LeftClick));

			baseComponent.AddAttachmentToThis(mount);
			mount.AddAttachmentToThis(rawGun);
			mount.AddAttachmentToThis(aimer);
		}

		public static void StickOnAPacketTurretAI(Component baseComponent, Vector2 pos, float arcMax)
		{
			SmallTurretMount mount = new SmallTurretMount(pos);
			mount.AutoReturn = true;
			mount.ArcMax = arcMax;

			Component rawGun = new PacketCannon(new Vector2(-0, -0));
			GimbalTargetController aimer = new GimbalTargetController(AmmoType.PacketCharge, (float)Math.PI / 4, true, true, true);
			aimer.AddControlledComponent(rawGun);

			baseComponent.AddAttachmentToThis(mount);
			mount.AddAttachmentToThis(rawGun);
			mount.AddAttachmentToThis(aimer);
		}

		public static void StickOnA38mmTurretAI(Component baseComponent, Vector2 pos, float arcMax)
		{
			SmallTurretMount mount = new SmallTurretMount(pos);
			mount.AutoReturn = true;
			mount.ArcMax = arcMax;

			Component rawGun = new Auto38mm(new Vector2(-0, -0));
			GimbalTargetController aimer = new GimbalTargetController(AmmoType.Bullet38mm, (float)Math.PI / 4, true, true, true);
			aimer.AddControlledComponent(rawGun);

			baseComponent.AddAttachmentToThis(mount);
			mount.AddAttachmentToThis(rawGun);
			mount.AddAttachmentToThis(aimer);
			rawGun.BindA(new Binding(MouseButtons.LeftClick));
		}

		public static BaseGun StickOnA50mmTurretMouse(Component baseComponent, Vector2 pos, MouseButtons button)
		{
			// The flip50 can rotate freely nice
			SmallTurretMount mount = new SmallTurretMount(pos);
			mount.AutoReturn = false;
			Cannon50mm gun = new Cannon50mm(new Vector2(0f, -3f));

			GimbalMouseController aimer = new GimbalMouseController();
			mount.AutoReturn = true;

			baseComponent.AddAttachmentToThis(mount);
			mount.AddAttachmentToThis(gun);
			mount.AddAttachmentToThis(aimer);
			gun.BindA(new Binding(button), true);

			return gun;
		}

		public static void StickOnAGatlingTurretMouse(Component baseComponent, Vector2 pos, MouseButtons button)
		{		
			SmallTurretMount mount = new SmallTurretMount(pos);
			mount.AutoReturn = false;
			MiniGun gun = new MiniGun(new Vector2(0f, -3f));

			GimbalMouseController aimer = new GimbalMouseController();
			mount.AutoReturn = true;

			baseComponent.AddAttachmentToThis(mount);
			mount.AddAttachmentToThis(gun);
			mount.AddAttachmentToThis(aimer);
			gun.BindA(new Binding(button), true);
		}

		public static void StickOnAPacketCannonTurretMouse(Component baseComponent, Vector2 pos, MouseButtons button)
		{		
			SmallTurretMount mount = new SmallTurretMount(pos);
			mount.AutoReturn = false;
			PacketCannon gun = new PacketCannon(new Vector2(0f, -5f));

			GimbalMouseController aimer = new GimbalMouseController();
			mount.AutoReturn = true;

			baseComponent.AddAttachmentToThis(mount);
			mount.AddAttachmentToThis(gun);
			mount.AddAttachmentToThis(aimer);
			gun.BindA(new Binding(button), true);
		}

		public static void StickOnAShredderTurretMouse(Component baseComponent, Vector2 pos, MouseButtons button)
		{
			SmallTurretMount mount = new SmallTurretMount(pos);
			mount.AutoReturn = false;
			Component gun = new ShredderAAA(new Vector2(-2, 0f));

			GimbalMouseController aimer = new GimbalMouseController();
			mount.AutoReturn = true;

			baseComponent.AddAttachmentToThis(mount);
			mount.AddAttachmentToThis(gun);
			mount.AddAttachmentToThis(aimer);
			gun.BindA(new Binding(button), true);
		}

		public static BaseGun StickOnA38mmTurretMouse(Component baseComponent, Vector2 pos, MouseButtons button)
		{
			// The flip38 can rotate freely nice
			SmallTurretMount mount = new SmallTurretMount(pos);
			mount.AutoReturn = true;
			Auto38mm gun = new Auto38mm(new Vector2(-0f, -3f));

			GimbalMouseController aimer = new GimbalMouseController();

			baseComponent.AddAttachmentToThis(mount);
			mount.AddAttachmentToThis(gun);
			mount.AddAttachmentToThis(aimer);
			gun.BindA(new Binding(button), true);

			return gun;
		}

		public static BaseGun StickOnA38mmGun(Component baseComponent, Vector2 pos, MouseButtons button)
		{
			Auto38mm gun = new Auto38mm(pos);
			gun.BindA(new Binding(button), true);
			baseComponent.AddAttachmentToThis(gun);
			return gun;
		}

		public static void StickOnAMissileTurretMouse(Component baseComponent, Vector2 pos)
		{
			SmallTurretMount mount = new SmallTurretMount(pos);
			mount.AutoReturn = true;
			Component gun = new LightMissileLauncher(new Vector2(-0f, -3f));

			GimbalMouseController aimer = new GimbalMouseController();

			baseComponent.AddAttachmentToThis(mount);
			mount.AddAttachmentToThis(gun);
			mount.AddAttachmentToThis(aimer);
			gun.BindA(new Binding(MouseButtons.RightClick), true);
		}

		public static void StickOnALRMissile(Component baseComponent, Vector2 pos, MouseButtons button)
		{
			Component gun = new LRMissileLauncher(pos);
			gun.BindA(new Binding(button), true);
			baseComponent.AddAttachmentToThis(gun);
		}

		public static void StickOnABombLauncher(Component baseComponent, Vector2 pos, MouseButtons button)
		{
			Component gun = new FinBombLauncher(pos);
			gun.BindA(new Binding(button), true);
			baseComponent.AddAttachmentToThis(gun);
		}

		public static void StickOnALRMissileTurretMouse(Component baseComponent, Vector2 pos)
		{
			SmallTurretMount mount = new SmallTurretMount(pos);
			mount.AutoReturn = true;
			Component gun = new LRMissileLauncher(new Vector2(-0f, -3f));

			GimbalMouseController aimer = new GimbalMouseController();

			baseComponent.AddAttachmentToThis(mount);
			mount.AddAttachmentToThis(gun);
			mount.AddAttachmentToThis(aimer);
			gun.BindA(new Binding(MouseButtons.RightClick), true);
		}

		public static void StickOnALaserTurret(Component baseComponent, Vector2 pos, float ang, MouseButtons bind)
		{
			HeavyLaserGun mountedGun = new HeavyLaserGun(pos, ang);
			baseComponent.AddAttachmentToThis(mountedGun);
			mountedGun.BindA(new Binding(bind), true);
		}

		public static void StickOnALaserTurret(Component baseComponent, Vector2 pos)
		{
			HeavyLaserGun mountedGun = new HeavyLaserGun(pos);
			baseComponent.AddAttachmentToThis(mountedGun);
			mountedGun.BindA(new Binding(MouseButtons.LeftClick), true);
		}

		public static BaseGun StickOnATwinGun(Component baseComponent, Vector2 pos, Keys key)
		{
			// The flip41 can't rotate
			BaseGun mountedGun = new TwinGun(pos);
			baseComponent.AddAttachmentToThis(mountedGun);
			mountedGun.BindA(new Binding(key), true);
			return mountedGun;
		}

		public static BaseGun StickOnA50mm(Component baseComponent, Vector2 pos, Keys key)
		{
			BaseGun mountedGun = new Cannon50mm(pos);
			baseComponent.AddAttachmentToThis(mountedGun);
			mountedGun.BindA(new Binding(key), true);
			return mountedGun;
		}

		public static BaseGun StickOnAMiniGun(Component baseComponent, Vector2 pos, MouseButtons button)
		{
			BaseGun mountedGun = new MiniGun(pos);
			baseComponent.AddAttachmentToThis(mountedGun);
			mountedGun.BindA(new Binding(button), true);
			return mountedGun;
		}

		/// <summary>
		/// Torpedo launchers also bind B to right click regardless of the button passed in.
		/// </summary>
		public static BaseGun StickOnATorpedo(Component baseComponent, Vector2 pos, MouseButtons button)
		{
			BaseGun mountedGun = new TorpedoLauncher(pos);
			baseComponent.AddAttachmentToThis(mountedGun);
			mountedGun.BindA(new Binding(button), true);
			mountedGun.BindB(new Binding(MouseButtons.RightClick), true);
			return mountedGun;
		}

		public static BaseGun StickOnAShredder(Component baseComponent, Vector2 pos, Keys key)
		{
			BaseGun mountedGun = new ShredderAAA(pos);
			baseComponent.AddAttachmentToThis(mountedGun);
			mountedGun.BindA(new Binding(key), true);
			return mountedGun;
		}

		public static void StickOnALaserTurretMouse(Component baseComponent, Vector2 pos)
		{
			SmallTurretMount mount = new SmallTurretMount(pos);
			mount.AutoReturn = true;
			LightLaserGun gun = new LightLaserGun(new Vector2(-0f, -3f));

			GimbalMouseController aimer = new GimbalMouseController();

			baseComponent.AddAttachmentToThis(mount);
			mount.AddAttachmentToThis(gun);
			mount.AddAttachmentToThis(aimer);
			gun.BindA(new Binding(MouseButtons.LeftClick), true);
		}

		public static void StickOnABigLaserTurretMouse(Component baseComponent, Vector2 pos)
		{
			SmallTurretMount mount = new SmallTurretMount(pos);
			mount.AutoReturn = true;
			// On this laser the mount itself is bound to D1 and D2, in addition to the gun on left
			// click.
			mount.BindA(new Binding(Keys.D1), true);
			mount.BindB(new Binding(Keys.D2), true);
			HeavyLaserGun gun = new HeavyLaserGun(new Vector2(-0f, -3f));

			GimbalMouseController aimer = new GimbalMouseController();

			baseComponent.AddAttachmentToThis(mount);
			mount.AddAttachmentToThis(gun);
			mount.AddAttachmentToThis(aimer);
			gun.BindA(new Binding(MouseButtons.LeftClick), true);
		}

		public static void StickOnAFlareLauncher(Component baseComponent, Vector2 pos, Keys key)
		{
			FlareLauncher mountedGun = new FlareLauncher(pos);
			baseComponent.AddAttachmentToThis(mountedGun);
			// Flare launchers are bound on B only.
			mountedGun.BindB(new Binding(key), true);
		}

		public static BaseGun StickOnATwinGunTurretMouse(Component baseComponent, Vector2 pos, MouseButtons button)
		{
			// The flip41 can rotate freely nice
			// Later 90 deg
			BaseTurretMount mount = new MediumTurretMount(pos);
			mount.AutoReturn = true;
			BaseGun gun = new TwinGun(new Vector2(-0f, -3f));

			GimbalMouseController aimer = new GimbalMouseController();

			baseComponent.AddAttachmentToThis(mount);
			mount.AddAttachmentToThis(gun);
			mount.AddAttachmentToThis(aimer);
			gun.BindA(new Binding(button), true);

			return gun;
		}

		public static BaseGun StickOnATwinGunTurretAI(Component baseComponent, Vector2 pos, float arcMax)
		{
			// The flip41 can't rotate
			SmallTurretMount mount = new SmallTurretMount(pos);
			mount.AutoReturn = true;
			mount.ArcMax = arcMax;

			BaseGun gun = new TwinGun(new Vector2(-0, -0));
			GimbalTargetController aimer = new GimbalTargetController(AmmoType.Bullet41mm, (float)Math.PI / 4, true, true, true);
			aimer.AddControlledComponent(gun);

			baseComponent.AddAttachmentToThis(mount);
			mount.AddAttachmentToThis(gun);
			mount.AddAttachmentToThis(aimer);
			gun.BindA(new Binding(MouseButtons.LeftClick));

			return gun;
		}

		public static BaseGun StickOnAMiniGunTurretAI(Component baseComponent, Vector2 pos, float arcMax)
		{
			// The flip41 can't rotate
			SmallTurretMount mount = new SmallTurretMount(pos);
			mount.AutoReturn = true;
			mount.ArcMax = arcMax;

			BaseGun gun = new MiniGun(new Vector2(-0, -0));
			GimbalTargetController aimer = new GimbalTargetController(AmmoType.SmallBurst, (float)Math.PI / 4, true, true, true);
			aimer.AddControlledComponent(gun);

			baseComponent.AddAttachmentToThis(mount);
			mount.AddAttachmentToThis(gun);
			mount.AddAttachmentToThis(aimer);
			gun.BindA(new Binding(MouseButtons.LeftClick));

			return gun;
		}

		public static BaseGun StickOnATwinGunTurretAI(Component baseComponent, Vector2 pos)
		{
			// The flip41 can't rotate
			SmallTurretMount mount = new SmallTurretMount(pos);
			mount.AutoReturn = true;

			BaseGun gun = new TwinGun(new Vector2(-0, -0));
			GimbalTargetController aimer = new GimbalTargetController(AmmoType.Bullet41mm, (float)Math.PI / 4, true, true, true);
			aimer.AddControlledComponent(gun);

			baseComponent.AddAttachmentToThis(mount);
			mount.AddAttachmentToThis(gun);
			mount.AddAttachmentToThis(aimer);
			gun.BindA(new Binding(MouseButtons.LeftClick));

			return gun;
		}

		public static BaseGun StickOnA120mmTurretAI(Component baseComponent, Vector2 pos, float arcMax)
		{
			SmallTurretMount mount = new SmallTurretMount(pos);
			mount.AutoReturn = true;
			mount.ArcMax = arcMax;

			BaseGun gun = new Cannon120mm(new Vector2(-0, -0));
			GimbalTargetController aimer = new GimbalTargetController(AmmoType.Shell120mm, (float)Math.PI / 8, true, true, true);
			aimer.AddControlledComponent(gun);

			baseComponent.AddAttachmentToThis(mount);
			mount.AddAttachmentToThis(gun);
			mount.AddAttachmentToThis(aimer);
			gun.BindA(new Binding(MouseButtons.LeftClick));

			return gun;
		}

		public static BaseGun StickOnA50mmTurretAI(Component baseComponent, Vector2 pos, float arcMax)
		{
			SmallTurretMount mount = new SmallTurretMount(pos);
			mount.AutoReturn = true;
			mount.ArcMax = arcMax;

			BaseGun gun = new Cannon50mm(new Vector2(-0, -0));
			GimbalTargetController aimer = new GimbalTargetController(AmmoType.Shell50mm, (float)Math.PI / 8, true, true, true);
			aimer.AddControlledComponent(gun);

			baseComponent.AddAttachmentToThis(mount);
			mount.AddAttachmentToThis(gun);
			mount.AddAttachmentToThis(aimer);
			gun.BindA(new Binding(MouseButtons.LeftClick));
			return gun;
		}

		public static BaseGun StickOnARailTurretAI(Component baseComponent, Vector2 pos, float arcMax)
		{
			SmallTurretMount mount = new SmallTurretMount(pos);
			mount.AutoReturn = true;
			mount.ArcMax = arcMax;

			BaseGun gun = new Railgun(new Vector2(-0, -0));
			GimbalTargetController aimer = new GimbalTargetController(AmmoType.RailShot, (float)Math.PI / 8, true, true, false);
			aimer.AddControlledComponent(gun);

			baseComponent.AddAttachmentToThis(mount);
			mount.AddAttachmentToThis(gun);
			mount.AddAttachmentToThis(aimer);
			gun.BindA(new Binding(MouseButtons.LeftClick));

			return gun;
		}

		public static BaseGun StickOnAShredderTurretAI(Component baseComponent, Vector2 pos, float arcMax)
		{
			SmallTurretMount mount = new SmallTurretMount(pos);
			mount.AutoReturn = true;
			mount.ArcMax = arcMax;

			BaseGun gun = new ShredderAAA(new Vector2(-0, -0));
			GimbalTargetController aimer = new GimbalTargetController(AmmoType.AirBurst, (float)Math.PI / 4, true, true, true);
			aimer.AddControlledComponent(gun);

			baseComponent.AddAttachmentToThis(mount);
			mount.AddAttachmentToThis(gun);
			mount.AddAttachmentToThis(aimer);
			gun.BindA(new Binding(MouseButtons.LeftClick));

			return gun;
		}

		public static BaseGun StickOnAShredderTurretAI(Component baseComponent, Vector2 pos)
		{
			SmallTurretMount mount = new SmallTurretMount(pos);
			mount.AutoReturn = true;

			BaseGun gun = new ShredderAAA(new Vector2(-0, -0));
			GimbalTargetController aimer = new GimbalTargetController(AmmoType.AirBurst, (float)Math.PI / 4, true, true, false);
			aimer.AddControlledComponent(gun);

			baseComponent.AddAttachmentToThis(mount);
			mount.AddAttachmentToThis(gun);
			mount.AddAttachmentToThis(aimer);
			gun.BindA(new Binding(MouseButtons.LeftClick));

			return gun;
		}

		#endregion Stick on a whole bunch of shit

		/// <summary>
		/// True for the six fixed GUIDs that MakeAIFighterA to MakeAIFighterF stamp on their
		/// vehicles; any change to those builders must be mirrored here.
		/// </summary>
		public static bool IsBotGuid(Guid vehicleGuid)
		{
			return (vehicleGuid == new Guid("F249C9D8-BBC4-44d0-BA29-866361450494")
				|| vehicleGuid == new Guid("164677AF-C161-4589-B089-3399628AAB83")
				|| vehicleGuid == new Guid("2095C8CB-A3AA-499b-8329-54B24B746098")
				|| vehicleGuid == new Guid("467200E9-F988-40c8-BC94-2B9AC8264CED")
				|| vehicleGuid == new Guid("FF41BA0F-EA5E-4d2e-B660-0B31EADB9990")
				|| vehicleGuid == new Guid("24F7C1BD-6D4C-4eb9-8D83-0FD043B0BA64"));
		}

		/// <summary>
		/// Picks one of the six stock bot designs by a roll from 1 to 6; any roll outside those
		/// cases returns null. The player returned is not yet in the world or on a team.
		/// </summary>
		public Player MakeRandomFighter(Team team)
		{
			switch (Utility.Random.Next_i(1, 6))
			{
				case 1:
					return MakeAIFighterA(team);
				case 2:
					return MakeAIFighterB(team);
				case 3:
					return MakeAIFighterC(team);
				case 4:
					return MakeAIFighterD(team);
				case 5:
					return MakeAIFighterE(team);
				case 6:
					return MakeAIFighterF(team);
			}

			return null;
		}

		/// <summary>
		/// Builds a stock bot on a Springtail hull: radar, two medium thrusters, four fins, and a
		/// spin controller steering with two maneuvering thrusters at opposite ends of the hull
		/// pointing opposite ways. The AI guidance drives the spinner and thrusters, and two fixed
		/// bomb launchers fire within pi/32 of the target bearing. The caller must introduce the
		/// player.
		/// </summary>
		private Player MakeAIFighterA(Team team)
		{
			Player theFighter = new Player(team);
			theFighter.IsBot = true;
			theFighter.AssignPrimaryVehicle(new Vehicle("Bot Type A", theFighter, ClippingType.ActiveVehicle));
			theFighter.PrimaryVehicle.VehicleGuid = new Guid("F249C9D8-BBC4-44d0-BA29-866361450494");
			theFighter.PrimaryVehicle.IsStockDesign = true;

			// Components are attached to the core after it is assigned, and positions are offsets
			// from the core, which sits at the origin facing angle 0.
			theFighter.PrimaryVehicle.AssignCoreComponent(new Springtail());
			Component core = theFighter.PrimaryVehicle.CoreComponent;
			core.Physics.Angle = 0;
			core.Physics.Position = new Vector2(0, 0);

			BaseSensor radar = new BasicRadar(new Vector2(0, -30));
			radar.BindA(new Binding(Keys.Space));
			core.AddAttachmentToThis(radar);

			BaseThruster t1 = StickOnForwardMediumThruster(core, new Vector2(-7, 30));
			BaseThruster t2 = StickOnForwardMediumThruster(core, new Vector2(7, 30));

			// Twin stabilization fins on the front.
			core.AddAttachmentToThis(new Fin(new Vector2(-8, -5)));
			core.AddAttachmentToThis(new Fin(new Vector2(8, -5)));

			//twin stabilizing fins on the back
			core.AddAttachmentToThis(new Fin(new Vector2(-14, 9)));
			core.AddAttachmentToThis(new Fin(new Vector2(14, 9)));

			BaseThruster left = new ManueveringThruster(new Vector2(0, -20), -MathHelper.PiOver2);
			BaseThruster right = new ManueveringThruster(new Vector2(0, 55), +MathHelper.PiOver2);
			SpinController spinner = new SpinController();
			spinner.MaxAngularVelocity = 1.4f;
			spinner.BindA(new Binding(Keys.Left));
			spinner.BindB(new Binding(Keys.Right));
			spinner.AddSteeringThruster(left);
			spinner.AddSteeringThruster(right);
			core.AddAttachmentToThis(spinner);
			core.AddAttachmentToThis(left);
			core.AddAttachmentToThis(right);

			// The AI only drives the spinner and thrusters it is given here; the fixed weapons get
			// their own controllers in StickOnAIFixed.
			AIGuidance ai = new AIGuidance();
			ai.AddSteering(spinner);
			ai.AddForwardThruster(t1);
			ai.AddForwardThruster(t2);
			core.AddAttachmentToThis(ai);

			StickOnAIFixed(core, new Vector2(20, 10), MathHelper.PiOver4 / 8, new FinBombLauncher());
			StickOnAIFixed(core, new Vector2(-20, 10), MathHelper.PiOver4 / 8, new FinBombLauncher());

			return theFighter;
		}

		/// <summary>
		/// Louse hull with one forward thruster and two unrotated side thrusters for turning.
		/// ProjectileSpeed 2960 sets the lead the AI uses for its twin 38mm guns.
		/// </summary>
		private Player MakeAIFighterB(Team team)
		{
			Player theFighter = new Player(team);
			theFighter.IsBot = true;
			theFighter.AssignPrimaryVehicle(new Vehicle("Bot Type B", theFighter, ClippingType.ActiveVehicle));
			theFighter.PrimaryVehicle.VehicleGuid = new Guid("164677AF-C161-4589-B089-3399628AAB83");
			theFighter.PrimaryVehicle.IsStockDesign = true;

			theFighter.PrimaryVehicle.AssignCoreComponent(new Louse());
			Component core = theFighter.PrimaryVehicle.CoreComponent;
			core.Physics.Angle = 0;
			core.Physics.Position = new Vector2(0, 0);

			BaseSensor radar = new BasicRadar(new Vector2(0, 10));
			radar.BindA(new Binding(Keys.Space));
			core.AddAttachmentToThis(radar);

			BaseThruster main = StickOnForwardThruster(core, new Vector2(0, 20));

			// Twin stabilization fins on the front.
			core.AddAttachmentToThis(new Fin(new Vector2(-4, 0)));
			core.AddAttachmentToThis(new Fin(new Vector2(4, 0)));

			//Non gimballed sides - for easier rotation
			BaseThruster left = new AdvancedManueveringThruster(new Vector2(24, 0), 0);
			BaseThruster right = new AdvancedManueveringThruster(new Vector2(-24, 0), 0);
			SpinController spinner = new SpinController();
			spinner.MaxAngularVelocity = 3.0f;
			spinner.BindA(new Binding(Keys.Left));
			spinner.BindB(new Binding(Keys.Right));
			spinner.AddSteeringThruster(left);
			spinner.AddSteeringThruster(right);
			core.AddAttachmentToThis(spinner);
			core.AddAttachmentToThis(left);
			core.AddAttachmentToThis(right);

			AIGuidance ai = new AIGuidance();
			ai.AddSteering(spinner);
			ai.AddForwardThruster(main);
			ai.ProjectileSpeed = 2960;
			core.AddAttachmentToThis(ai);

			StickOnAIFixed(core, new Vector2(-24, -18), MathHelper.PiOver4 / 8, new Auto38mm());
			StickOnAIFixed(core, new Vector2(24, -18), MathHelper.PiOver4 / 8, new Auto38mm());

			return theFighter;
		}

		/// <summary>
		/// Deacon hull with two heavy thrusters, two reaction wheels for turning, and two twin-gun
		/// turrets with a quarter-turn arc and a tolerance of 2pi/128, about 0.049 rad.
		/// </summary>
		private Player MakeAIFighterC(Team team)
		{
			Player theFighter = new Player(team);
			theFighter.IsBot = true;
			theFighter.AssignPrimaryVehicle(new Vehicle("Bot Type C", theFighter, ClippingType.ActiveVehicle));
			theFighter.PrimaryVehicle.VehicleGuid = new Guid("2095C8CB-A3AA-499b-8329-54B24B746098");
			theFighter.PrimaryVehicle.IsStockDesign = true;
			theFighter.PrimaryVehicle.AssignCoreComponent(new Deacon());
			Component core = theFighter.PrimaryVehicle.CoreComponent;
			core.Physics.Angle = 0;
			core.Physics.Position = new Vector2(0, 0);

			BaseSensor radar = new GoodRadar(new Vector2(0, 10));
			radar.BindA(new Binding(Keys.Space));
			core.AddAttachmentToThis(radar);

			BaseThruster t1 = StickOnForwardHeavyThruster(core, new Vector2(14, 42));
			BaseThruster t2 = StickOnForwardHeavyThruster(core, new Vector2(-14, 42));

			// Twin stabilization fins on the front.
			core.AddAttachmentToThis(new Fin(new Vector2(-4, 0)));
			core.AddAttachmentToThis(new Fin(new Vector2(4, 0)));

			Component left = new ReactionWheel(new Vector2(20, -36), 0);
			Component right = new ReactionWheel(new Vector2(-20, -36), 0);
			SpinController spinner = new SpinController();
			spinner.MaxAngularVelocity = 1.0f;
			spinner.BindA(new Binding(Keys.Left));
			spinner.BindB(new Binding(Keys.Right));
			spinner.AddSteeringThruster(left);
			spinner.AddSteeringThruster(right);
			core.AddAttachmentToThis(spinner);
			core.AddAttachmentToThis(left);
			core.AddAttachmentToThis(right);

			AIGuidance ai = new AIGuidance();
			ai.AddSteering(spinner);
			ai.AddForwardThruster(t1);
			ai.AddForwardThruster(t2);
			core.AddAttachmentToThis(ai);

			StickOnAITurret(core, new Vector2(-32, -71), MathHelper.PiOver2, MathHelper.TwoPi / 128, new TwinGun());
			StickOnAITurret(core, new Vector2(32, -71), MathHelper.PiOver2, MathHelper.TwoPi / 128, new TwinGun());

			return theFighter;
		}

		/// <summary>
		/// Centaur hull with one heavy thruster and one reaction wheel. It carries a fixed
		/// long-range missile launcher and a light launcher placed by its own constructor at (-22,
		/// 20) and facing backwards at pi.
		/// </summary>
		private Player MakeAIFighterD(Team team)
		{
			Player theFighter = new Player(team);
			theFighter.IsBot = true;
			theFighter.AssignPrimaryVehicle(new Vehicle("Bot Type D", theFighter, ClippingType.ActiveVehicle));
			theFighter.PrimaryVehicle.VehicleGuid = new Guid("467200E9-F988-40c8-BC94-2B9AC8264CED");
			theFighter.PrimaryVehicle.IsStockDesign = true;
			theFighter.PrimaryVehicle.AssignCoreComponent(new Centaur());
			Component core = theFighter.PrimaryVehicle.CoreComponent;
			core.Physics.Angle = 0;
			core.Physics.Position = new Vector2(0, 0);

			BaseSensor radar = new BasicRadar(new Vector2(0, -10));
			radar.BindA(new Binding(Keys.Space));
			core.AddAttachmentToThis(radar);

			BaseThruster t1 = StickOnForwardHeavyThruster(core, new Vector2(0, 36));

			// Twin stabilization fins on the front.
			core.AddAttachmentToThis(new LargeFin(new Vector2(-4, 0)));
			core.AddAttachmentToThis(new LargeFin(new Vector2(4, 0)));

			Component left = new ReactionWheel(new Vector2(10, 10), 0);
			SpinController spinner = new SpinController();
			spinner.MaxAngularVelocity = 1.0f;
			spinner.BindA(new Binding(Keys.Left));
			spinner.BindB(new Binding(Keys.Right));
			spinner.AddSteeringThruster(left);
			core.AddAttachmentToThis(spinner);
			core.AddAttachmentToThis(left);

			AIGuidance ai = new AIGuidance();
			ai.AddSteering(spinner);
			ai.AddForwardThruster(t1);
			core.AddAttachmentToThis(ai);

			StickOnAIFixed(core, new Vector2(30, -30), MathHelper.PiOver4 / 8, new LRMissileLauncher());
			StickOnAIFixed(core, MathHelper.PiOver4 / 8, new LightMissileLauncher(new Vector2(-22, 20), MathHelper.Pi));

			return theFighter;
		}

		/// <summary>
		/// Bullfrog hull with one forward thruster and a single nose maneuvering thruster for
		/// turning. ProjectileSpeed 3280 sets lead for the two 120mm cannons, which fire within
		/// pi/64.
		/// </summary>
		private Player MakeAIFighterE(Team team)
		{
			Player theFighter = new Player(team);
			theFighter.IsBot = true;
			theFighter.AssignPrimaryVehicle(new Vehicle("Bot Type E", theFighter, ClippingType.ActiveVehicle));
			theFighter.PrimaryVehicle.VehicleGuid = new Guid("FF41BA0F-EA5E-4d2e-B660-0B31EADB9990");
			theFighter.PrimaryVehicle.IsStockDesign = true;
			theFighter.PrimaryVehicle.AssignCoreComponent(new Bullfrog());
			Component core = theFighter.PrimaryVehicle.CoreComponent;
			core.Physics.Angle = 0;
			core.Physics.Position = new Vector2(0, 0);

			BaseSensor radar = new BasicRadar(new Vector2(0, -25));
			radar.BindA(new Binding(Keys.Space));
			core.AddAttachmentToThis(radar);

			BaseThruster t1 = StickOnForwardThruster(core, new Vector2(0, 20));

			// Twin stabilization fins on the front.
			core.AddAttachmentToThis(new LargeFin(new Vector2(-4, 0)));
			core.AddAttachmentToThis(new LargeFin(new Vector2(4, 0)));

			Component left = new ManueveringThruster(new Vector2(0, -65), +MathHelper.PiOver2);
			SpinController spinner = new SpinController();
			spinner.MaxAngularVelocity = 1.2f;
			spinner.BindA(new Binding(Keys.Left));
			spinner.BindB(new Binding(Keys.Right));
			spinner.AddSteeringThruster(left);
			core.AddAttachmentToThis(spinner);
			core.AddAttachmentToThis(left);

			AIGuidance ai = new AIGuidance();
			ai.AddSteering(spinner);
			ai.AddForwardThruster(t1);
			ai.ProjectileSpeed = 3280;
			core.AddAttachmentToThis(ai);

			StickOnAIFixed(core, new Vector2(18, 20), MathHelper.Pi / 64, new Cannon120mm());
			StickOnAIFixed(core, new Vector2(-18, 20), MathHelper.Pi / 64, new Cannon120mm());

			return theFighter;
		}

		/// <summary>
		/// Same hull, thrusters, fins and steering as type A, but with two flak turrets that can
		/// turn a full circle, in place of the bombs.
		/// </summary>
		private Player MakeAIFighterF(Team team)
		{
			Player theFighter = new Player(team);
			theFighter.IsBot = true;
			theFighter.AssignPrimaryVehicle(new Vehicle("Bot Type F", theFighter, ClippingType.ActiveVehicle));
			theFighter.PrimaryVehicle.VehicleGuid = new Guid("24F7C1BD-6D4C-4eb9-8D83-0FD043B0BA64");
			theFighter.PrimaryVehicle.IsStockDesign = true;

			theFighter.PrimaryVehicle.AssignCoreComponent(new Springtail());
			Component core = theFighter.PrimaryVehicle.CoreComponent;
			core.Physics.Angle = 0;
			core.Physics.Position = new Vector2(0, 0);

			BaseSensor radar = new BasicRadar(new Vector2(0, -30));
			radar.BindA(new Binding(Keys.Space));
			core.AddAttachmentToThis(radar);

			BaseThruster t1 = StickOnForwardMediumThruster(core, new Vector2(-7, 30));
			BaseThruster t2 = StickOnForwardMediumThruster(core, new Vector2(7, 30));

			// Two stabilization fins on the front
			core.AddAttachmentToThis(new Fin(new Vector2(-8, -5)));
			core.AddAttachmentToThis(new Fin(new Vector2(8, -5)));

			core.AddAttachmentToThis(new Fin(new Vector2(-14, 9)));
			core.AddAttachmentToThis(new Fin(new Vector2(14, 9)));

			BaseThruster left = new ManueveringThruster(new Vector2(0, -20), -MathHelper.PiOver2);
			BaseThruster right = new ManueveringThruster(new Vector2(0, 55), +MathHelper.PiOver2);
			SpinController spinner = new SpinController();
			spinner.MaxAngularVelocity = 1.4f;
			spinner.BindA(new Binding(Keys.Left));
			spinner.BindB(new Binding(Keys.Right));
			spinner.AddSteeringThruster(left);
			spinner.AddSteeringThruster(right);
			core.AddAttachmentToThis(spinner);
			core.AddAttachmentToThis(left);
			core.AddAttachmentToThis(right);

			AIGuidance ai = new AIGuidance();
			ai.AddSteering(spinner);
			ai.AddForwardThruster(t1);
			ai.AddForwardThruster(t2);
			core.AddAttachmentToThis(ai);

			StickOnAITurret(core, new Vector2(20, 10), MathHelper.TwoPi, MathHelper.PiOver4 / 4, new FlakGun());
			StickOnAITurret(core, new Vector2(-20, 10), MathHelper.TwoPi, MathHelper.PiOver4 / 4, new FlakGun());

			return theFighter;
		}

		/// <summary>
		/// Set only by SetLandTexture; DrawBelowPlayfield uses it without a check, so a map must
		/// call SetLandTexture before drawing.
		/// </summary>
		public CloudLayer GroundLayer
		{
			get;
			protected set;
		}



		#endregion Utility Filling-Centric Functions

		/// <summary>
		/// Draws back to front: ground, anti-air sites under the terrain-depth camera transform,
		/// their rounds in a separate batch with no transform, then each cloud layer, then the
		/// background dust at depth 0. Each group gets its own additive batch. Cloud and ground
		/// layers are updated here, once per frame, and not in DrawAbovePlayfield.
		/// </summary>
		public void DrawBelowPlayfield(GameTime gameTime, SpriteBatch spriteBatch)
		{
			GroundLayer.Update(gameTime);
			GroundLayer.Draw(gameTime, spriteBatch, true);

			if (AntiAirSites.Count > 0)
			{
				spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, this.Camera.GetCameraTransform(TerrainDepth));

				foreach (AntiAirSite aas in AntiAirSites)
				{
					aas.Draw(gameTime, spriteBatch, 0, false);
				}

				spriteBatch.End();

				spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None);

				foreach (AntiAirSite aas in AntiAirSites)
				{
					aas.DrawRounds(gameTime, spriteBatch, 0, false);
				}

				spriteBatch.End();
			}

			foreach (CloudLayer layer in CloudLayers)
			{
				layer.Update(gameTime);
				layer.Draw(gameTime, spriteBatch, true);
			}

            if (GimbalGameManager.ClientOptions.BackgroundDustOn)
            {
                if (this.BackgroundGlowyParticles.Count > 0)
                {
                    spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, this.Camera.GetCameraTransform(0));

                    foreach (BaseDecal d in BackgroundGlowyParticles)
                    {
                        d.Draw(gameTime, spriteBatch, 0, false);
                    }

                    spriteBatch.End();
                }
            }
		}

		/// <summary>
		/// Draws the same cloud layers again with false passed where the lower pass passes true; no
		/// update happens here.
		/// </summary>
		internal void DrawAbovePlayfield(GameTime gameTime, SpriteBatch spriteBatch)
		{
			foreach (CloudLayer layer in CloudLayers)
			{
				layer.Draw(gameTime, spriteBatch, false);
			}
		}

		/// <summary>
		/// Picks a random chunk texture by name, with a small random initial upward speed between
		/// -0.4 and -0.1.
		/// </summary>
		internal FallingSprite GetChunk(Vector2 position)
		{
			return new FallingSprite(position, "chunk" + Utility.Random.Next_i(1, 10)) {InitialUpVelocity = Utility.Random.Next_f(-0.4f, -0.1f)};
		}

		/// <summary>
		/// Circle test against every vehicle core: a part of radius 50 with a margin of 100 near a
		/// core of radius 200 needs more than 350 units between centres. Returns false at the first
		/// conflict.
		/// </summary>
		public bool CheckRoughPlacementGood(Component testComp, float margin)
		{
			foreach (Vehicle v in mVehicles)
			{
				Vector2 delta = testComp.AbsolutePosition - v.CoreComponent.AbsolutePosition;

				if (delta.Length() < margin + testComp.OuterRadius + v.CoreComponent.OuterRadius)
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Same test for a bare point: only the margin and the vehicle's radius count.
		/// </summary>
		public bool CheckRoughPlacementGood(Vector2 testPos, float margin)
		{
			foreach (Vehicle v in mVehicles)
			{
				Vector2 delta = testPos - v.CoreComponent.AbsolutePosition;

				if (delta.Length() < margin + v.CoreComponent.OuterRadius)
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Exact test using full component trees; returns false at the first overlap with any
		/// vehicle.
		/// </summary>
		public bool CheckExactPlacementGood(Component testComp)
		{
			Vector2 zzz;
			Component zz;

			foreach (Vehicle v in mVehicles)
			{
				if (Component.ComponentTreeCollisionCheck(testComp, v.CoreComponent, out zzz, out zz, out zz))
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Adds a nature-team HugeObject only if it overlaps no vehicle and does not sit within
		/// 3000 units ahead of any mothership along its facing. A rejected relict is simply not
		/// added and is not retried.
		/// </summary>
		protected void PlaceRelict(Component coreComp, Vector2 pos, float angle)
		{
			Player player = new Player(TeamNature);
			player.Name = "Relict";
			player.AssignPrimaryVehicle(new Vehicle("Relict", player, ClippingType.HugeObject));
			player.PrimaryVehicle.AssignCoreComponent(coreComp);
			player.PrimaryVehicle.CoreComponent.Physics.Position = pos;
			player.PrimaryVehicle.CoreComponent.Physics.Angle = angle;

			bool add = true;
			foreach (Vehicle v in this.Vehicles)
			{
				Component theCore = player.PrimaryVehicle.CoreComponent;
				Component compCore = v.CoreComponent;
				Vector2 worldCollision; Component zzz;

				if (Component.ComponentTreeCollisionCheck(theCore, compCore, out worldCollision, out zzz, out zzz))
				{
					add = false;
					break;
				}

				if (v.IsMothership)
				{
					if (Component.CollisionCheckSweptLineIterative(theCore, compCore.Physics.Position, compCore.Physics.Position + compCore.Physics.Direction * 3000, out zzz, out worldCollision))
					{
						add = false;
						break;
					}
				}
			}

			if (add)
			{
				IntroduceNewPlayer(player, PlayerType.Insignificant, true);
			}
		}

		/// <summary>
		/// Spawns one of four debris pieces with random spin and a speed up to 100, aimed within
		/// half the cone either side of the given direction. Each gib gets its own nature player
		/// that is never introduced, so it has no player ID. Destructors are attached only after
		/// the vehicle is in the world.
		/// </summary>
		internal Component SpawnGib(Vector2 position, Vector2 direction, float cone)
		{
			// Rolls a case from 1 to 4; any other value falls through to the first gib type.
			int sel = Utility.Random.Next_i(1, 4);
			Component dirty = null;

			switch (sel)
			{
				case 1:
					dirty = new Gib1();
					break;
				case 2:
					dirty = new Gib2();
					break;
				case 3:
					dirty = new Gib3();
					break;
				case 4:
					dirty = new Gib4();
					break;
				default:
					dirty = new Gib1();
					break;
			}

			dirty.Physics.Position = position;
			float ang = Utility.GetAngle(direction) + Utility.Random.Next_f(-cone / 2, cone / 2);
			dirty.Physics.Velocity = Utility.Rotate(new Vector2(0, -Utility.Random.Next_f(0, 100)), ang);
			dirty.Physics.AngularVelocity = Utility.Random.Next_f(-5, 5);

			Vehicle gob = new Vehicle("gib", new Player(TeamNature), ClippingType.Flotsam);
			gob.AssignCoreComponent(dirty);
			this.IntroduceNewVehicle(gob, true);

			dirty.AttachDestructors();
			dirty.DeSynchFromNetwork();

			return dirty;
		}

		/// <summary>
		/// Returns null for a dead vehicle and throws for spectators. The landing aims at the
		/// team's mothership when there is one, otherwise at the vehicle's own position, and uses
		/// the team's insertion angle.
		/// </summary>
		internal Vehicle PutOnInsertionChassis(Player playerToInsert)
		{
			if (!playerToInsert.PrimaryVehicle.Alive) return null;

			if (playerToInsert.PrimaryVehicle == null || !playerToInsert.PrimaryVehicle.Alive)
				throw new ArgumentException("This player cannot be inserted because their vehicle is not ready");
			if (playerToInsert.Team.Num == TeamNum.Spectators)
				throw new ArgumentException("This player cannot be inserted because they are spectating");

			Vector2 directionTarget = playerToInsert.PrimaryVehicle.CoreComponent.Physics.Position;
			if (playerToInsert.Team.Mothership != null)
				directionTarget = playerToInsert.Team.Mothership.CoreComponent.Physics.Position;

			return PutOnInsertionChassis(playerToInsert, directionTarget, playerToInsert.Team.InsertionAngle);
		}

        /// <summary>
        /// Picks a landing point 1000 to 5000 units from the target on one side, places the chassis
        /// 32000 to 50000 units out from it at nearly the insertion angle, and launches it straight
        /// back at 11400 units per second. The payload core copies that pose, the part tree and
        /// controller are built, the chassis enters the world and the payload is flagged as riding.
        /// </summary>
        private Vehicle PutOnInsertionChassis(Player playerToInsert, Vector2 targetPosition, float targetAngle)
		{
            Component core = playerToInsert.PrimaryVehicle.CoreComponent;
            Vehicle rvehicle = playerToInsert.PrimaryVehicle;

            float minGap = UniversalGravityConstant;
            float maxGap = 5000;

            // Samples x between -5000 and 5000 and y between 0 and 5000, turned by the insertion
            // angle, so landing points always fall on one side of the target.
            Vector2 deviation = Vector2.Transform(new Vector2(Utility.Random.Next_f(-maxGap, maxGap), Utility.Random.Next_f(0, maxGap)), Matrix.CreateRotationZ(targetAngle));
            // Samples are redrawn until the length lies between 1000 and 5000, which leaves a half
            // ring around the target.
            while (deviation.Length() > maxGap || deviation.Length() < minGap)
            {
                deviation = Vector2.Transform(new Vector2(Utility.Random.Next_f(-maxGap, maxGap), Utility.Random.Next_f(0, maxGap)), Matrix.CreateRotationZ(targetAngle));
            }

            targetPosition += deviation;

            // Adds up to 0.13 rad of random spread so drops do not all come in along the same
            // line.
            float deviationAngle = targetAngle + Utility.Random.Next_f(-0.13f, 0.13f);

            Vehicle fvehicle = null;
            Component noseCone = new InsertionChassisNoseCone();
            fvehicle = new Vehicle("Insertion Chassis Vehicle", playerToInsert, ClippingType.InsertionChassis);
            fvehicle.AssignCoreComponent(noseCone);
            noseCone.Physics.Position = Vector2.Transform(new Vector2(0, Utility.Random.Next_i(32 * 1000, 50 * 1000)), Matrix.CreateRotationZ(deviationAngle));
            noseCone.Physics.Position += targetPosition;
            // The velocity runs opposite to the offset used for the start position, so the chassis
            // heads back toward the landing point.
            noseCone.Physics.Velocity = Vector2.Transform(new Vector2(0, -38 * 300), Matrix.CreateRotationZ(deviationAngle));
            noseCone.Physics.Angle = deviationAngle;

            // The payload starts with the nose cone's pose; DoDockingsAndInsertions keeps it
            // pinned to the controller after that.
            core.Physics.Position = (noseCone.Physics.Position);
            core.Physics.Velocity = (noseCone.Physics.Velocity);
            core.Physics.Angle = (noseCone.Physics.Angle);

            // flaps and stuff

            Component leftSide = new InsertionChassisLeft(new Vector2(-10, 103));
            Component rightSide = new InsertionChassisRight(new Vector2(10, 103));
            Component leftHinge = new InsertionChassisHinge(new Vector2(-17, 53));
            Component rightHinge = new InsertionChassisHinge(new Vector2(17, 53));
            Component leftDrogue = new InsertionChassisDrogueLeft(new Vector2(-2, -43), 0);
            Component rightDrogue = new InsertionChassisDrogueRight(new Vector2(2, -43), 0);

            // Each drogue hangs from a hinge, each hinge from a side panel and each panel from the
            // nose cone.
            leftHinge.AddAttachmentToThis(leftDrogue);
            rightHinge.AddAttachmentToThis(rightDrogue);
            leftSide.AddAttachmentToThis(leftHinge);
            rightSide.AddAttachmentToThis(rightHinge);

            noseCone.AddAttachmentToThis(leftSide);
            noseCone.AddAttachmentToThis(rightSide);

            InsertionChassisController ctrler = new InsertionChassisController();
            ctrler.Physics.Position = new Vector2(0, 100);
            noseCone.AddAttachmentToThis(ctrler);

            ctrler.SetTargetPosition(targetPosition);
            ctrler.SetLeft(leftSide);
            ctrler.SetRight(rightSide);
            ctrler.SetLeftGimbal(leftHinge);
            ctrler.SetRightGimbal(rightHinge);
            ctrler.SetNoseCone(noseCone);
            // The controller holds every part it steers and the payload it carries; the payload
            // also points back to the controller.
            ctrler.SetPayload(rvehicle);

            rvehicle.InsertionVehicleController = ctrler;

            // Insertion is started before the chassis enters the world.
            ctrler.InitiateInsertion();
            IntroduceNewVehicle(fvehicle, true);
            rvehicle.IsOnInsertionVehicle = true;
            // The payload stays uncleared for clipping while it rides, so DoCollisions does not
            // bounce it.
            rvehicle.ClearedForClipping = false;

            return fvehicle;		
		}

		/// <summary>
		/// Removes the player from its team, kills every vehicle it owns, then strips its vehicles,
		/// bullets, beams, explosions and flares from the lists at once, without waiting for
		/// DoCleanup.
		/// </summary>
		internal void RemovePlayer(Player player)
		{
			player.Team.Remove(player);

			foreach (Vehicle v in this.Vehicles)
			{
				if (v.OwnerPlayer == player)
				{
					VanishVehicle(v);
				}
			}
			
			// Clean up every element in the list controlled by the player, which otherwise does not exit and gets rendered despite being void.
			this.mVehicles.RemoveAll((item) => { return item.OwnerPlayer == player; });
			this.mBullets.RemoveAll((item) => { return item.Owner == player; });
			this.mLaserBeams.RemoveAll((item) => { return item.Owner == player; });
			this.mExplosions.RemoveAll((item) => { return item.OwnerPlayer == player; });
			this.mFlares.RemoveAll((item) => { return item.OwnerPlayer == player; });
		}

		/// <summary>
		/// Sends the notice to every player in the game instance that has a Soul; players without
		/// one are skipped.
		/// </summary>
		internal void PushNotification(Notification notification)
		{
			foreach(Player player in this.mGimbalInstance.Players)
			{
				if (player.Soul != null)
					player.Soul.PushNotification(notification);
			}
		}

		/// <summary>
		/// Burst of 4 bright fire sprites, each using one of three textures at random, growing to
		/// 2.5 times the given scale. It is followed by 3 slower dark puffs at three quarters of
		/// the scale that grow to 3.5 times. All are frustum-tested.
		/// </summary>
		internal void MakeSmallFireBall(Vector2 worldImpactPosition, float scale = 1f)
		{
			// This is the fire spray
			for (int i = 0; i <= 3; i++)
			{
				// Each sprite lives 1 to 2 seconds; speed is 60 times the scale, so a scale of 1
				// gives up to 60.
				float particleLife = 1 + Utility.Random.Next_f() * 1f;
				float scaleActuallyIsMyStartScale = scale;
				SpriteProperties spStart = new SpriteProperties();
				spStart.Color = new Color(255, 255, 255, 100);
				spStart.Scale = new Vector2(1 * scaleActuallyIsMyStartScale, 1 * scaleActuallyIsMyStartScale);
				SpriteProperties spEnd = new SpriteProperties();
				spEnd.Color = new Color(255, 200, 200, 0);
				spEnd.Scale = new Vector2(2.5f * scaleActuallyIsMyStartScale, 2.5f * scaleActuallyIsMyStartScale);

				TransitionSprite fireballSprite = null;
				int sel = Utility.Random.Next_i(0, 2);
				switch (sel)
				{
					case 0: 
						fireballSprite = new TransitionSprite(worldImpactPosition, "fireball_a", particleLife, spStart, spEnd);
						break;
					case 1:
						fireballSprite = new TransitionSprite(worldImpactPosition, "fireball_b", particleLife, spStart, spEnd);
						break;
					case 2:
						fireballSprite = new TransitionSprite(worldImpactPosition, "fireball_c", particleLife, spStart, spEnd);
						break;
				}

				fireballSprite.BoostCurve = true;
				fireballSprite.IsGlowy = true;
				fireballSprite.Physics.Velocity = Utility.GetRandomRadialVelocity(60 * scaleActuallyIsMyStartScale);
				fireballSprite.Physics.AngularVelocity = Utility.GetRandomInterval(-0.7f, 0.7f);
				fireballSprite.Scale = Utility.Random.Next_f() * 0.8f;
				IntroduceNewParticle(fireballSprite, true);
			}

			// This is the fire glow
			for (int i = 0; i <= 2; i++)
			{
				float particleLife = 1.5f + Utility.Random.Next_f() * 1f;
				float scaleActuallyIsMyStartScale = scale * 0.75f;
				SpriteProperties spStart = new SpriteProperties();
				spStart.Color = new Color(30, 30, 30, 30);
				spStart.Scale = new Vector2(1 * scaleActuallyIsMyStartScale, 1 * scaleActuallyIsMyStartScale);
				SpriteProperties spEnd = new SpriteProperties();
				spEnd.Color = new Color(30, 30, 30, 0);
				spEnd.Scale = new Vector2(3.5f * scaleActuallyIsMyStartScale, 3.5f * scaleActuallyIsMyStartScale);
				TransitionSprite fireballSprite = new TransitionSprite(worldImpactPosition, "fireball", particleLife, spStart, spEnd);

				fireballSprite.Physics.Velocity = Utility.GetRandomRadialVelocity(6 * scaleActuallyIsMyStartScale);
				fireballSprite.Physics.AngularVelocity = Utility.GetRandomInterval(-0.7f, 0.7f);
				fireballSprite.Scale = Utility.Random.Next_f() * 0.8f;
				IntroduceNewParticle(fireballSprite, true);
			}
		}

		/// <summary>
		/// The dark-puff half of MakeSmallFireBall on its own, with 4 puffs instead of 3 and no
		/// default scale.
		/// </summary>
		internal void MakeSmallSmokeBall(Vector2 worldImpactPosition, float scale)
		{
			for (int i = 0; i < 4; i++)
			{
				float particleLife = 1.5f + Utility.Random.Next_f() * 1f;
				float scaleActuallyIsMyStartScale = scale * 0.75f;
				SpriteProperties spStart = new SpriteProperties();
				spStart.Color = new Color(30, 30, 30, 30);
				spStart.Scale = new Vector2(1 * scaleActuallyIsMyStartScale, 1 * scaleActuallyIsMyStartScale);
				SpriteProperties spEnd = new SpriteProperties();
				spEnd.Color = new Color(30, 30, 30, 0);
				spEnd.Scale = new Vector2(3.5f * scaleActuallyIsMyStartScale, 3.5f * scaleActuallyIsMyStartScale);
				TransitionSprite fireballSprite = new TransitionSprite(worldImpactPosition, "fireball", particleLife, spStart, spEnd);

				fireballSprite.Physics.Velocity = Utility.GetRandomRadialVelocity(6 * scaleActuallyIsMyStartScale);
				fireballSprite.Physics.AngularVelocity = Utility.GetRandomInterval(-0.7f, 0.7f);
				fireballSprite.Scale = Utility.Random.Next_f() * 0.8f;
				IntroduceNewParticle(fireballSprite, true);
			}
		}

        /// <summary>
        /// Checks in a fixed order, A, B, Spectators, Nature, so if two teams share a number the
        /// first match wins; returns null when none matches.
        /// </summary>
        internal Team ResolveTeam(TeamNum teamNum)
        {
            if (teamNum == TeamA.Num) return TeamA;
            if (teamNum == TeamB.Num) return TeamB;
            if (teamNum == TeamSpectators.Num) return TeamSpectators;
            if (teamNum == TeamNature.Num) return TeamNature;
            return null;
        }

		/// <summary>
		/// Host only: rebuilds, repairs and refills the vehicle, then broadcasts its world ID so
		/// other machines apply the same resupply. Calls made on a client have no effect.
		/// </summary>
		internal void ResupplyVehicle(Vehicle vehicle)
		{
			if (this.GimbalGameInstance.IsGameHost)
			{
				vehicle.Rebuild();
				vehicle.Repair();
				vehicle.ReloadAndRefuel();

				ResupplyData resupply = new ResupplyData();
				resupply.VehicleID = vehicle.VehicleWorldID;
				this.GimbalGameInstance.Broadcast(new ResupplyMessage(resupply));
			}
		}

		/// <summary>
		/// Host-only refill without repair; the message sets JustReloadWeapons so receivers skip
		/// the rebuild and repair.
		/// </summary>
		internal void ReloadVehicle(Vehicle vehicle)
		{
			if (this.GimbalGameInstance.IsGameHost)
			{
				vehicle.ReloadAndRefuel();

				ResupplyData resupply = new ResupplyData();
				resupply.VehicleID = vehicle.VehicleWorldID;
				resupply.JustReloadWeapons = true;
				this.GimbalGameInstance.Broadcast(new ResupplyMessage(resupply));
			}
		}

		/// <summary>
		/// False whenever there is no game instance, so offline worlds skip every host-only step.
		/// </summary>
		internal bool IsGameHost
		{
			get 
			{
				return this.GimbalGameInstance != null && this.GimbalGameInstance.IsGameHost;
			}
		}

		/// <summary>
		/// Maps each Maps value to its world subclass; any value not listed falls back to
		/// FlightTestWorld.
		/// </summary>
		internal static World GetWorld(GimbalGameInstance gimbalInstance, Maps map)
		{
			switch (map)
			{
				case Maps.Debug:
					return new DebugWorld(gimbalInstance, map);
				case Maps.BoxArt:
					return new BoxArtWorld(gimbalInstance, map);
				case Maps.FlightTest:
					return new FlightTestWorld(gimbalInstance, map);
				case Maps.Glacier:
					return new SnowWorld(gimbalInstance, map);
                case Maps.GlacierMini:
                    return new SnowWorldMini(gimbalInstance, map);
                case Maps.Rift:
                    return new BlueWorld(gimbalInstance, map);
                case Maps.RiftMini:
                    return new BlueWorldMini(gimbalInstance, map);
                case Maps.Sol:
                    return new DesertWorld(gimbalInstance, map);
                case Maps.SolMini:
                    return new DesertWorldMini(gimbalInstance, map);
                case Maps.Meridian:
                    return new GreenWorld(gimbalInstance, map);
                case Maps.MeridianMini:
                    return new GreenWorldMini(gimbalInstance, map);
                case Maps.Biome:
                    return new PurpleWorld(gimbalInstance, map);
                case Maps.BiomeMini:
                    return new PurpleWorldMini(gimbalInstance, map);
                case Maps.TheEdge:
                    return new OrangeWorld(gimbalInstance, map);
                case Maps.TheEdgeMini:
                    return new OrangeWorldMini(gimbalInstance, map);
                case Maps.Fray:
                    return new FrayWorld(gimbalInstance, map);
				default:
					return new FlightTestWorld(gimbalInstance, map);
			}
		}

		/// <summary>
		/// Human-readable map names for menus; DisplayName in the constructor uses the enum name
		/// instead.
		/// </summary>
		internal static string GetMapDisplayName(Maps map)
		{
			switch (map)
			{
				case Maps.Debug:
					return "Debug Map";
				case Maps.BoxArt:
					return "Box Art Map";
				case Maps.FlightTest:
					return "Flight Test";
				case Maps.Glacier:
					return "Glacier";
                case Maps.GlacierMini:
                    return "Glacier Mini";
                case Maps.Rift:
                    return "Rift";
                case Maps.RiftMini:
                    return "Rift Mini";
                case Maps.Sol:
                    return "Sol";
                case Maps.SolMini:
                    return "Sol Mini";
                case Maps.Meridian:
                    return "Meridian";
                case Maps.MeridianMini:
                    return "Meridian Mini";
                case Maps.Biome:
                    return "Biome";
                case Maps.BiomeMini:
                    return "Biome Mini";
                case Maps.TheEdge:
                    return "The Edge";
                case Maps.TheEdgeMini:
                    return "The Edge Mini";
                case Maps.Fray:
                    return "Fray";
				default:
					return "Unknown";
			}
		}
	}
}
