/*
 * Builds two playable maps, an explosion effect object, a game-time rate limiter and a 41mm
 * projectile. Each map subclass of World fills in clouds, the opening camera view, the round
 * layout and its land texture. A round places two opposing carriers whose shared flight-zone
 * outline is copied and then rotated to each side, and it can also scatter relics when the server
 * option allows. Explosion derives one magnitude from its radius and damage, and that value scales
 * its camera shake and every particle it spawns through World.IntroduceNewParticle. Bullet41mm
 * sets its launch values in the constructor and adds decals to the hit component and world
 * particles on impact.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Bririnia.Gimbal.Parts;

namespace Bririnia.Gimbal
{
    /// <summary>
    /// Small map whose carriers sit 6000 units from the center, with an optional field of amoeba
    /// relics within the area given by a 7000 radius.
    /// </summary>
    public sealed class PurpleWorldMini : World
    {
        public PurpleWorldMini(GimbalGameInstance gimbalInstance, Maps map)
            : base(gimbalInstance, map)
        {
        }
        protected override void SetupCloudLayers()
        {
            // One tint shared by both cloud layers.
            Color cloudColor = new Color(188, 246, 233);
            // RandomizeCloudSpeeds fills three drift direction vectors from the 90 value; each
            // layer below is handed one of them.
            Vector2 cloudDirectionA, cloudDirectionB, cloudDirectionC;  RandomizeCloudSpeeds(90f, out cloudDirectionA, out cloudDirectionB, out cloudDirectionC);

            // Both layers draw additively, so their colors brighten what lies beneath rather than
            // covering it.
            CloudLayers.Add(new CloudLayer(mCamera, "cloud_sheet_2", 50f, cloudColor, .15f, SpriteBlendMode.Additive, 22f, cloudDirectionA));
            CloudLayers.Add(new CloudLayer(mCamera, "vapor_sheet", 32f, cloudColor, .1f, SpriteBlendMode.Additive, 15f, cloudDirectionB));
        }
        internal override void SetupInitialCameraView()
        {
            // Opening view is centered on the world origin, which is the midpoint between the two
            // carriers.
            Camera.Physics.Position = Vector2.Zero;
            Camera.ForceZoom(3.5f);
        }
        /// <summary>
        /// Lays out one round: a random axis through the origin, one carrier at each end of it,
        /// each with its own rotated copy of a common flight zone, then optional relics.
        /// </summary>
        public override void SetupRound()
        {
            // Random base direction; Team A sits along it and Team B along the opposite direction,
            // so the pair straddles the origin.
            float carrierOrientation = Utility.GetRandomAngle();
            float teamCarrierPositionRadius = 6000f;

            // Each carrier may drift up to pi/16 (11.25 degrees) either way from its exact end of
            // the axis, drawn independently per team.
            float carrierOffsetAngle =  (float)(Math.PI / 16);
            // Outline is written for an unrotated layout and is turned to each carrier's side
            // below.
            TeamA.CarrierFlightZone = new Polygon("-2562.846,-5253.835|3139.488,-5253.835|5958.62,-4260.732|9290.32,-7880.753|4292.769,-10828.03|-4870.337,-10988.27|-8585.523,-8297.623|-5190.244,-4388.686");
            // Team B gets a copy taken before Team A's zone is rotated; copying after the rotation
            // would carry Team A's angle into Team B's zone as well.
            TeamB.CarrierFlightZone = new Polygon(TeamA.CarrierFlightZone);

            Player teamAPlayer = new Player(TeamA);
            WildNamer.SetRandomMothershipName(teamAPlayer);
            teamAPlayer.AssignPrimaryVehicle(new Vehicle("Carrier", teamAPlayer, ClippingType.ActiveVehicle));

            teamAPlayer.PrimaryVehicle.AssignCoreComponent(new Mothership());

            // Example: orientation 1.0 rad with a draw of 0.1 gives 1.1 rad, so the carrier sits
            // 6000 units out at 1.1 rad.
            float teamABorderAngle = carrierOrientation + (Utility.Random.Next_f(-carrierOffsetAngle, carrierOffsetAngle)); //carriers are symmetrically placed about the center
            Vector2 teamACarrierPosition = Utility.GetRadialVector(teamCarrierPositionRadius, teamABorderAngle);

            teamAPlayer.PrimaryVehicle.CoreComponent.Physics.Position = teamACarrierPosition;
            // Adding pi turns the carrier to face back toward the origin, that is, toward the
            // other team.
            teamAPlayer.PrimaryVehicle.CoreComponent.Physics.Angle = teamABorderAngle + (float)Math.PI;
            // Rotating about the origin by the same angle used for the carrier's position keeps
            // the zone on that carrier's side.
            TeamA.CarrierFlightZone.Rotate(teamABorderAngle, Vector2.Zero); //rotate the mothership flight zone


            // Registered only after position, heading and flight zone are all set.
            IntroduceMothershipPlayer(teamAPlayer);
            #region Build Team B Players
            Player player2 = new Player(TeamB);
            WildNamer.SetRandomMothershipName(player2);
            player2.AssignPrimaryVehicle(new Vehicle("Carrier", player2, ClippingType.ActiveVehicle));

            player2.PrimaryVehicle.AssignCoreComponent(new Mothership());

            // Same as Team A but pi further round, so with both offsets at zero the carriers are
            // exactly opposite; independent offsets allow up to pi/8 of asymmetry.
            float teamBOrientationAngle = carrierOrientation + (float)Math.PI + (Utility.Random.Next_f(-carrierOffsetAngle, carrierOffsetAngle)); //carriers are symmetrically placed about the center
            Vector2 teamBCarrierPosition = Utility.GetRadialVector(teamCarrierPositionRadius, teamBOrientationAngle);

            player2.PrimaryVehicle.CoreComponent.Physics.Position = teamBCarrierPosition;
            player2.PrimaryVehicle.CoreComponent.Physics.Angle = teamBOrientationAngle + (float)Math.PI;

            // Rotated from the unrotated copy made earlier, so only Team B's own angle applies.
            TeamB.CarrierFlightZone.Rotate(teamBOrientationAngle, Vector2.Zero); //rotate the mothership flight zone

            IntroduceMothershipPlayer(player2);
            #endregion

            // Relics are placed only when the server options enable them; the carrier setup above
            // runs regardless.
            if (mServerOptions.Relicts)
            {
                // Every relic's rotation is this shared angle plus up to pi/4 either way, so the
                // field looks loosely aligned.
                float relicAngle = Utility.GetRandomAngle();
                float relicOffsetAngle = (float)(Math.PI / 4);

                // A large amoeba relic always anchors the center.
                PlaceRelict(new RelictAmeobaThree(), Vector2.Zero, relicAngle + Utility.Random.Next_f(-relicOffsetAngle, relicOffsetAngle));

                Component relicToPlace = null;
                // Twelve more relics, each chosen independently: type Two with chance 0.5,
                // otherwise One or Three with chance 0.25 each, since the second roll is reached
                // only half the time.
                for (int i = 0; i < 12; ++i)
                {
                    if (Utility.Chance(.5f))
                        relicToPlace = new RelictAmeobaTwo();
                    else if (Utility.Chance(.5f))
                        relicToPlace = new RelictAmeobaOne();
                    else
                        relicToPlace = new RelictAmeobaThree();

                    // Position comes from Utility.GetRandomCircleVector with 7000, independent of
                    // the carriers, so relics are not kept clear of the carrier positions by this
                    // code.
                    PlaceRelict(relicToPlace, Utility.GetRandomCircleVector(7000f), relicAngle + Utility.Random.Next_f(-relicOffsetAngle, relicOffsetAngle));
                }
            }
        }
        /// <summary>
        /// Texture and bounds are set after base.LoadContent, so these assignments override
        /// anything the base wrote to them.
        /// </summary>
        public override void LoadContent()
        {
            base.LoadContent();
            SetLandTexture("purple_terrain");
            // World boundary radius for this map.
            BoundsRadius = 32000f;
            
        }
    }

    /// <summary>
    /// Larger map whose optional relics form three concentric rings around a central relic; without
    /// relics the carriers and their flight zones are pulled in.
    /// </summary>
    public sealed class BlueWorld : World
    {
        public BlueWorld(GimbalGameInstance gimbalInstance, Maps map)
            : base(gimbalInstance, map)
        {
        }
        protected override void SetupCloudLayers()
        {
            Vector2 cloudDirectionA, cloudDirectionB, cloudDirectionC; 
            // Lower value than the purple map's 90 is passed here; each layer below takes one of
            // the returned drift directions.
            RandomizeCloudSpeeds(60f, out cloudDirectionA, out cloudDirectionB, out cloudDirectionC);

            // Denser white cloud layer; the second layer uses the same texture as the purple map
            // at a lower opacity value.
            CloudLayers.Add(new CloudLayer(mCamera, "cloud_sheet_6", 25f, Color.White, .45f, SpriteBlendMode.Additive, 10f, cloudDirectionA));
            CloudLayers.Add(new CloudLayer(mCamera, "cloud_sheet_2", 25f, Color.White, .1f, SpriteBlendMode.Additive, 3f, cloudDirectionB));
        }
        internal override void SetupInitialCameraView()
        {
            // Opening view starts 2300 units left of the origin.
            Camera.Physics.Position = new Vector2(-2300f, 0f);
            Camera.ForceZoom(3.5f);
        }
        /// <summary>
        /// Lays out a round: prize shark, optional relic rings, then two carriers on opposite sides
        /// whose distance depends on whether relics are present.
        /// </summary>
        public override void SetupRound()
        {
            AddPrizeShark();
            // Ring radii below are multiplied by this factor, e.g. 2736 * 0.75 = 2052.
            float relicScale = 0.75f;
            float teamCarrierPositionRadius = 5000f * relicScale;

            float carrierOrientation = Utility.GetRandomAngle();
            Vector2 carrierChunkPosition = Utility.GetRadialVector(teamCarrierPositionRadius, carrierOrientation);

            #region Build Relicts

            #region Upper Zero

            if (mServerOptions.Relicts)
            {
                // Central relic at the origin with a random rotation.
                PlaceRelict(new RelictCircleZero(), Vector2.Zero, Utility.GetRandomAngle());

                #region Upper Središte
                // Inner ring at 2052 units with ten slots 36 degrees apart, starting at a random
                // angle.
                float relictRadius = 2736f * relicScale;
                int rows = 10;
                float randomRotationOffset = Utility.GetRandomAngle();
                float angularSpacing = (2f * (float)Math.PI) / rows;

                for (int i = 0; i < rows; ++i)
                {
                    // Slot 0 is always filled and each other slot independently with chance 0.3,
                    // so this ring holds 1 to 10 relics.
                    if (!(i < 1 || Utility.Chance(0.30f)))
                    continue;

                    float rotation = randomRotationOffset + (float)i * angularSpacing;
                    // Each relic is turned to its own polar angle, so the half-circle pieces line
                    // up around the ring.
                    PlaceRelict(new RelictCircleHalf(), Utility.GetRadialVector(relictRadius, rotation), rotation);
                }
                #endregion


                #region Upper Krug

                // Middle ring at 7000 * 0.75 = 5250 units, again ten slots of 36 degrees with a
                // fresh random start.
                relictRadius = 7000f * relicScale;
                rows = 10;
                randomRotationOffset = Utility.GetRandomAngle();
                angularSpacing = (2f * (float)Math.PI) / rows;

                for (int i = 0; i < rows; ++i)
                {
                    // Slots 0 to 3 are always filled, giving a solid arc of four adjacent relics;
                    // the remaining six appear with chance 0.2 each.
                    if (!(i < 4 || Utility.Chance(0.20f)))
                        continue;

                    float rotation = randomRotationOffset + (float)i * angularSpacing;
                    PlaceRelict(new RelictCircleOne(), Utility.GetRadialVector(relictRadius, rotation), rotation);
                }
                #endregion

                #region Upper Dva

                // Outer ring at 10700 * 0.75 = 8025 units with nine slots, so spacing is 40
                // degrees.
                relictRadius = 10700 * relicScale;
                rows = 9;
                randomRotationOffset = Utility.GetRandomAngle();
                angularSpacing = (2 * (float)Math.PI) / rows;

                for (int i = 0; i < rows; ++i)
                {
                    // As with the middle ring, slots 0 to 3 form a guaranteed arc and the other
                    // five appear with chance 0.2 each.
                    if (!(i < 4 || Utility.Chance(0.20f)))
                        continue;

                    float rotation = randomRotationOffset + (float)i * angularSpacing;
                    PlaceRelict(new RelictCircleTwo(), Utility.GetRadialVector(relictRadius, rotation), rotation);
                }
                #endregion
            }
            #endregion

            #endregion

            // Flight-zone outline for an unrotated layout; it is scaled and rotated per team
            // below.
            TeamA.CarrierFlightZone = new Polygon("-324.846,-10100.24|5421.07,-8843.325|7979.799,-7721.076|12064.79,-8349.535|14399.07,-12883.42|7261.56,-17955.99|-380.8734,-20853.13|-9224.198,-17845.5|-15374.12,-13536.06|-12276.72,-8687.946|-9313.978,-7835.036|-5902.34,-8957.286");
            // Copied before any scaling or rotation so Team B starts from the same untransformed
            // outline.
            TeamB.CarrierFlightZone = new Polygon(TeamA.CarrierFlightZone);

            // Each carrier may drift up to pi/8 (22.5 degrees) from its exact end of the axis.
            float carrierOffsetAngle = (float)(Math.PI / 8); //the borders are symmetrically placed about the center
            float teamCarrierPositionRadius2 = 16000f;
            // Without relics the map is emptier, so carriers move in from 16000 to 8000 units and
            // both zones shrink to 70 percent about the origin before rotation.
            if (!mServerOptions.Relicts)
            {

                teamCarrierPositionRadius2 *= .5f;
                TeamA.CarrierFlightZone.Scale(.7f, Vector2.Zero);
                TeamB.CarrierFlightZone.Scale(.7f, Vector2.Zero);
            }
                #region Build Team A Players
                Player teamAPlayer = new Player(TeamA);
                WildNamer.SetRandomMothershipName(teamAPlayer);
                teamAPlayer.AssignPrimaryVehicle(new Vehicle("Carrier", teamAPlayer, ClippingType.ActiveVehicle));

                teamAPlayer.PrimaryVehicle.AssignCoreComponent(new Mothership());

                // Uses the orientation drawn at the top of the method, so both carriers share one
                // axis.
                float teamABorderAngle = carrierOrientation + (Utility.Random.Next_f(-carrierOffsetAngle, carrierOffsetAngle)); //the borders are symmetrically placed about the center
                Vector2 teamACarrierPosition = Utility.GetRadialVector(teamCarrierPositionRadius2, teamABorderAngle);

                teamAPlayer.PrimaryVehicle.CoreComponent.Physics.Position = teamACarrierPosition;
                // Facing pi from the position angle points the carrier back toward the origin.
                teamAPlayer.PrimaryVehicle.CoreComponent.Physics.Angle = teamABorderAngle + (float)Math.PI;
                // Rotated about the origin by the same angle as the carrier position, after any
                // 0.7 scaling.
                TeamA.CarrierFlightZone.Rotate(teamABorderAngle, Vector2.Zero); //rotate the mothership flight zone
                
                IntroduceMothershipPlayer(teamAPlayer);
                #endregion
                #region Build Team B Players
                Player player2 = new Player(TeamB);
                WildNamer.SetRandomMothershipName(player2);
                player2.AssignPrimaryVehicle(new Vehicle("Carrier", player2, ClippingType.ActiveVehicle));

                player2.PrimaryVehicle.AssignCoreComponent(new Mothership());

                // Opposite end of the axis, plus an independent offset of up to pi/8.
                float teamBOrientationAngle = carrierOrientation + (float)Math.PI + (Utility.Random.Next_f(-carrierOffsetAngle, carrierOffsetAngle)); //the borders are symmetrically placed about the center
                Vector2 teamBCarrierPosition = Utility.GetRadialVector(teamCarrierPositionRadius2, teamBOrientationAngle);

                player2.PrimaryVehicle.CoreComponent.Physics.Position = teamBCarrierPosition;
                player2.PrimaryVehicle.CoreComponent.Physics.Angle = teamBOrientationAngle + (float)Math.PI;

                // Rotated from its own untransformed copy, so only Team B's angle applies.
                TeamB.CarrierFlightZone.Rotate(teamBOrientationAngle, Vector2.Zero); //rotate the mothership flight zone

                IntroduceMothershipPlayer(player2);
                #endregion
        }
        public override void LoadContent()
        {
            base.LoadContent();
            SetLandTexture("blue_terrain");
        }
    }

    /// <summary>
    /// Short-lived blast record holding radius, damage, force factor, owner and weapon, plus a
    /// magnitude derived from those values that sizes its visuals; it draws itself only through
    /// particles it spawns in DoEffects.
    /// </summary>
    public sealed class Explosion : IGameObject
    {
        #region Private Members

        /// <summary>
        /// World whose camera, sound listener and particle list the effects use.
        /// </summary>
        private World mWorld;
        private bool mAlive;
        /// <summary>
        /// Derived in the constructor; scales camera shake, particle counts, speeds and sprite
        /// sizes.
        /// </summary>
        private float mMagnitude;
        /// <summary>
        /// Exposed as Radius; also sets the camera shake range as five times this value.
        /// </summary>
        private float mPeakRadius;
        private float mPeakDamage;
        /// <summary>
        /// When false, DoEffects still shakes the camera but spawns no sound or visuals.
        /// </summary>
        private bool mShowEffects;
        private float mForceMultiplier;
        private Player mOwnerPlayer;
        private Component mMurderWeapon;
        private Physics mPhysics;

        #endregion
        /// <summary>
        /// Magnitude blends radius and damage, with damage weighted four times: radius 200 and
        /// damage 100 give (200 + 400) / 240 = 2.5.
        /// </summary>
        public Explosion(World containingWorld, Player inOwnerPlayer, Component inMurderWeapon, Vector2 inPos, float inPeakRadius, float inPeakDamage, float inForceMultiplier, bool inShowEffects)
        {
            mAlive = true;
            mPhysics = new Physics(inPos);
            mPeakRadius = inPeakRadius;
            mPeakDamage = inPeakDamage;
            mForceMultiplier = inForceMultiplier;
            mMagnitude = (inPeakRadius + 4f*inPeakDamage)/240f;
            mShowEffects = inShowEffects;
            mOwnerPlayer = inOwnerPlayer;
            mMurderWeapon = inMurderWeapon;
            mWorld = containingWorld;
        }

        /// <summary>
        /// Same as the first constructor, but the derived magnitude is multiplied by the given
        /// factor, e.g. 2.5 * 0.5 = 1.25.
        /// </summary>
        public Explosion(World containingWorld, Player inOwnerPlayer, Component inMurderWeapon, Vector2 inPos, float inPeakRadius, float inPeakDamage, float inForceMultiplier, bool inShowEffects, float magnitude)
        {
            mAlive = true;
            mPhysics = new Physics(inPos);
            mPeakRadius = inPeakRadius;
            mPeakDamage = inPeakDamage;
            mForceMultiplier = inForceMultiplier;
            mMagnitude = (inPeakRadius + 4f * inPeakDamage) / 240f * magnitude;
            mShowEffects = inShowEffects;
            mOwnerPlayer = inOwnerPlayer;
            mMurderWeapon = inMurderWeapon;
            mWorld = containingWorld;
        }

        public World World { get { return mWorld; } }

        /// <summary>
        /// Spawns the blast's feedback in tiers: camera shake always, sound when effects are on,
        /// sprites only if the point is near the view, and the particle showers only if the client
        /// enables particles.
        /// </summary>
        public void DoEffects()
        {
            // Shake reaches five times the blast radius with strength four times the magnitude, so
            // a magnitude 2.5 blast of radius 200 shakes out to 1000 units at strength 10.
            World.Camera.ExplosiveShake(Physics.Position, mPeakRadius * 5f, mMagnitude * 4f);
            if (mShowEffects)
            {
                Utility.ReRange(mMagnitude, 10f, 800f, 1.3f, 0.7f);
                Utility.ReRange(mMagnitude, 10f, 800f, 0.2f, 2f);
                GimbalGameManager.SoundManager.Play3D("deep_hit", World.Camera.Sound3DListener, World.Camera.GetAdjustedSoundPosition(Physics.Position), .7f, 2f);
                // The 1000 margin lets blasts just off screen still spawn sprites that can reach
                // into view.
                if (World.Camera.GetIsInViewFrustum(Physics.Position, 1000f))
                {
                    if (GimbalGameManager.ClientOptions.ShowParticles)
                    {
                        // Smoke slots scale with magnitude: magnitude 2.5 gives (int)12.5 + 1 = 13
                        // slots; the +1 keeps at least one slot for tiny blasts.
                        int smokes = (int)(mMagnitude * 5f) + 1;
                        for (int i = 0; i < smokes; ++i)
                        {
                            // Each slot spawns smoke only when Next_i(0, 5) returns 0, so only a
                            // fraction of the 13 slots produce a puff.
                            if (Utility.Random.Next_i(0, 5) != 0) continue;
                            // Smoke lives 4 to 8 seconds and fades from opaque gray to
                            // transparent.
                            float lifetime = Utility.Random.Next_f() * 4f + 4f;
                            Spark smoke = new Spark(Physics.Position, "smoke", lifetime, new Color(100, 100, 100, 255), new Color(100, 100, 100, 0));
                            float speed = Utility.Random.Next_f() * 30f;
                            float angle = Utility.GetRandomAngle();
                            smoke.Physics.Angle = angle;
                            // Rotating the vector (speed, 0) by the angle gives a velocity in that
                            // direction with the given speed; the same pattern is used for every
                            // particle below.
                            smoke.Physics.Velocity = Vector2.Transform(new Vector2(speed, 0), Matrix.CreateRotationZ(angle));
                            smoke.Scale = Utility.Random.Next_f() * 2f + 1f;
                            smoke.FudgeScaleWithZoomFactor = 0.2f;

                            World.IntroduceNewParticle(smoke);
                        }

                        // Loop runs from 0 through this count inclusive, so magnitude 2.5 yields
                        // (int)30 + 1 = 31 sparks and a tiny blast still yields one.
                        int sparks = (int)(12f * mMagnitude);
                        for (int i = 0; i <= sparks; ++i)
                        {
                            // Larger blasts keep sparks alive longer: base lifetime is the
                            // magnitude plus up to one second.
                            float lifetime = Utility.Random.Next_f(0f, 1f) + mMagnitude;
                            Spark spark = new Spark(Physics.Position, "particle", lifetime, new Color(255, 233, 173, 255), new Color(128, 0, 0, 0));
                            spark.IsGlowy = true;
                            spark.BlurOn = true;
                            // Sparks start scattered within a disc of radius magnitude * 10 around
                            // the center instead of all at one point.
                            float positionOffset = Utility.Random.Next_f() * mMagnitude * 10f;
                            float positionAngle = Utility.GetRandomAngle();
                            spark.Physics.Position += Vector2.Transform(new Vector2(positionOffset, 0), Matrix.CreateRotationZ(positionAngle));
                            // Top speed grows with magnitude: 400 + 200 * 2.5 = 900 for the worked
                            // example.
                            float speed = Utility.Random.Next_f(0f, 400f + 200f * mMagnitude);
                            float angle = Utility.GetRandomAngle();
                            spark.Physics.Velocity = Vector2.Transform(new Vector2(speed, 0), Matrix.CreateRotationZ(angle));
                            spark.FudgeScaleWithZoomFactor = 0.2f;
                            spark.Scale = Utility.Random.Next_f(0.2f, 0.9f);
                            World.IntroduceNewParticle(spark);
                        }

                        // White sparkles, again inclusive of the count: magnitude 2.5 gives
                        // (int)12.5 + 1 = 13.
                        int sparkles = (int)(5f * mMagnitude);
                        for (int i = 0; i <= sparkles; ++i)
                        {
                            float lifetime = Utility.Random.Next_f() * 4f;
                            Spark spark = new Spark(Physics.Position, "particle", lifetime, new Color(255, 255, 255, 255), new Color(128, 0, 0, 0));
                            spark.IsGlowy = true;
                            spark.BlurOn = true;
                            float positionOffset = Utility.Random.Next_f() * mMagnitude * 10f;
                            float positionAngle = Utility.GetRandomAngle();
                            spark.Physics.Position += Vector2.Transform(new Vector2(positionOffset, 0), Matrix.CreateRotationZ(positionAngle));
                            // Sparkles move much slower than sparks, at most magnitude * 30.
                            float speed = Utility.Random.Next_f() * mMagnitude * 30f;
                            float angle = Utility.GetRandomAngle();
                            spark.Physics.Velocity = Vector2.Transform(new Vector2(speed, 0), Matrix.CreateRotationZ(angle));
                            spark.Scale = Utility.Random.Next_f(0.4f, 1f);
                            spark.FudgeScaleWithZoomFactor = 0.3f;
                            World.IntroduceNewParticle(spark);
                        }
                    }

                    // Shockwave grows from 1.3 to 2.0 times magnitude while fading from alpha 40
                    // to 0 over 0.4 seconds.
                    SpriteProperties centerSprite = new SpriteProperties();
                    centerSprite.Color = new Color(255, 255, 255, 40);
                    centerSprite.Scale = new Vector2(1.3f, 1.3f) * mMagnitude;

                    SpriteProperties outerSprite = new SpriteProperties();
                    outerSprite.Color = new Color(255, 255, 255, 0);
                    outerSprite.Scale = new Vector2(2f, 2f) * mMagnitude;

                    BaseDecal shockwave = new TransitionSprite(Physics.Position, "shockwave", 0.4f, centerSprite, outerSprite);
                    shockwave.FudgeScaleWithZoomFactor = 0.05f;
                    shockwave.IsGlowy = true;

                    World.IntroduceNewParticle(shockwave);

                    // Animated fireball decal, rotated randomly so repeated blasts do not look
                    // identical.
                    AnimatedDecal splode5 = new AnimatedDecal(this.Physics.Position, "splode5", 1, 64, 64, 5, 25, 1);
                    splode5.IsGlowy = true;
                    splode5.Physics.Angle = Utility.GetRandomAngle();
                    splode5.Scale = mMagnitude;
                    splode5.FudgeScaleWithZoomFactor = 0.05f;
                    World.IntroduceNewParticle(splode5);

                    // Very brief full-white flash of 0.08 seconds; flash2 below lingers 1.5
                    // seconds and fades toward orange.
                    Spark flash = new Spark(Physics.Position, "flash", 0.08f, new Color(255, 255, 255, 255), new Color(255, 255, 255, 0));
                    flash.IsGlowy = true;
                    flash.Scale = 1.6f * mMagnitude;
                    World.IntroduceNewParticle(flash);

                    Spark flash2 = new Spark(Physics.Position, "flash", 1.5f, new Color(255, 255, 255, 30), new Color(200, 80, 0, 0));
                    flash2.IsGlowy = true;
                    flash2.Scale = 2.2f * mMagnitude;
                    World.IntroduceNewParticle(flash2);

                    SpriteProperties spriteProperties3 = new SpriteProperties();
                    spriteProperties3.Color = new Color(255, 255, 200, 30);
                    spriteProperties3.Scale = new Vector2(1f, 1f) * 4f * mMagnitude;

                    SpriteProperties spriteProperties4 = new SpriteProperties();
                    spriteProperties4.Color = new Color(255, 255, 200, 0);
                    spriteProperties4.Scale = new Vector2(1f, 1f) * 3f * mMagnitude;

                    // Large glow that shrinks from 4 to 3 times magnitude while fading out over
                    // 0.3 seconds.
                    TransitionSprite bigFlash = new TransitionSprite(Physics.Position, "engine_flare", 0.3f, spriteProperties3, spriteProperties4);
                    bigFlash.IsGlowy = true;
                    World.IntroduceNewParticle(bigFlash);
                }
            }
        }
        

        /// <summary>
        /// Settable so the owner of the explosion can mark it finished.
        /// </summary>
        public bool Alive
        {
            get { return mAlive; }
            set { mAlive = value; }
        }

        public Physics Physics
        {
            get { return mPhysics; }
        }

        public Player OwnerPlayer
        {
            get { return mOwnerPlayer; }
        }

        public Component MurderWeapon
        {
            get { return mMurderWeapon; }
        }

        public float Magnitude
        {
            get { return mMagnitude; }
        }

        public float Radius
        {
            get { return mPeakRadius; }
        }

        public float PeakDamage
        {
            get { return mPeakDamage; }
        }

        public float ForceMultiplier
        {
            get { return mForceMultiplier; }
        }


        public void Update(GameTime gameTime)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch, int iteration, bool isGlowyDraw)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Constant hash; every explosion reports the same value.
        /// </summary>
        public int TextureHash
        {
            get { return 0; }
        }
    }

    /// <summary>
    /// Rate limiter over game time: TryUseGate returns true at most once per period and records
    /// when it last opened.
    /// </summary>
    public sealed class PeriodicTimeGate
    {
        private long mPeriodInTicks;
        /// <summary>
        /// Total game time, in ticks, of the last successful use; 0 lets the first use succeed once
        /// game time exceeds one period.
        /// </summary>
        private long mLastReading;

        public PeriodicTimeGate(TimeSpan period)
        {
            mPeriodInTicks = period.Ticks;
            mLastReading = 0;
        }

        /// <summary>
        /// Opens only when strictly more than one period has passed since the last opening. With a
        /// one-second period: false at 0.5 s and at exactly 1.0 s, true at 1.2 s, then the next
        /// opening needs more than 2.2 s. Because the stored reading is the actual call time, late
        /// calls push later openings back.
        /// </summary>
        public bool TryUseGate(GameTime gameTime)
        {
            TimeSpan t = gameTime.TotalGameTime;

            if (t.Ticks > mLastReading + mPeriodInTicks)
            {
                mLastReading = gameTime.TotalGameTime.Ticks;
                return true;
            }

            return false;
        }

    }

    /// <summary>
    /// Heavy bullet projectile: the constructor sets damage, speed, lifetime and a muzzle flare; on
    /// impact it may attach fire, vapor or burn decals to the hit component and spawns sparks and
    /// flashes near the camera.
    /// </summary>
    public sealed class Bullet41mm : BaseProjectile
    {
        #region Technical Details

        private object mTextureHashLock = new object();

        #endregion
        #region Tweakables

        /// <summary>
        /// Added along the normalized aim direction on top of the inherited velocity.
        /// </summary>
        public const float MuzzleVelocity = 3280f;
        public const float Mass = 1;

        #endregion
        public Bullet41mm(World containingWorld, Vector2 inPos, Vector2 inVel, Vector2 inDir, Player inOwner, Component inMurderWeapon)
            : base(containingWorld, inPos, inVel, inDir, inOwner, inMurderWeapon)
        {
            // Set here as well as in the base constructor, which receives the same arguments.
            mAlive = true;

            mStandardDamage = 11.2f;
            mMuzzleVelocity = MuzzleVelocity;
            mMass = Mass;
            
            mBaseTexture = Utility.LoadTexture("Bullet41mm");
            // Hash of the texture's name, kept alongside the loaded texture.
            mTextureHash = "Bullet41mm".GetHashCode();
            

            Scale = 1f;

            // Pivot point within the bullet image, in pixels.
            Physics.ImageCenterOfMass = new Vector2(16, 15);

            mAppearTime = 0.01f;
            // At speed 3280 this lifetime covers about 3280 * 1.26, roughly 4133 units before
            // expiry, ignoring the inherited velocity.
            mLifeTime = 1.26f;

            // Normalized so the aim vector's length cannot change the muzzle speed.
            inDir = Utility.SafeNormalize(inDir);

            // Muzzle speed adds to the velocity passed in, so a shooter's own motion carries into
            // the bullet.
            Physics.Velocity += inDir * mMuzzleVelocity;

            mFlare = new LensFlareDecal(Vector2.Zero, "flash");
            mFlare.IsGlowy = true;
            mFlare.Color = new Color(221, 255, 147);
            mFlare.Scale = GlobalRangeAdjustment;
            mFlare.WanderOn = false;

            // Flare starts invisible; mFlareAlpha holds the alpha value set for it.
            mFlare.Alpha = 0f;
            mFlareAlpha = 0.04f;
            World.IntroduceNewParticle(mFlare);
        }

        public override void DoImpactSound()
        {
            GimbalGameManager.SoundManager.Play3D("bullet_hit_deep", World.Camera.Sound3DListener, World.Camera.GetAdjustedSoundPosition(Physics.Position));
        }

        /// <summary>
        /// Base impact handling runs first; the rest is cosmetic and independent random rolls
        /// decide which extras appear.
        /// </summary>
        public override void DoImpact(Component affectedComponent, Vector2 worldImpactPosition, Vector2 targetImpactPosition, Vector2 normal)
        {
            base.DoImpact(affectedComponent, worldImpactPosition, targetImpactPosition, normal);

            //nudge the imapct position a little bit towards the center of mass of the object
            Vector2 offset = -targetImpactPosition;
            // Moves the local hit point two units toward the component's local origin: a hit at
            // (6, 8) becomes (4.8, 6.4), so attached decals sit slightly inside the edge.
            offset = Utility.SafeNormalize(offset);
            offset *= 2;

            targetImpactPosition += offset;

            // Fire and vapor together with chance 0.15; skipped when nothing was hit because they
            // attach to the component.
            if (Utility.Random.Next_f() < 0.15f && affectedComponent != null)
            {
                // Fire burns for one second at the nudged local point.
                FireEmitter fire = new FireEmitter(new TimeSpan(0, 0, 1), .1f, targetImpactPosition.X, targetImpactPosition.Y, false);
                affectedComponent.AddShortLivedDecalToThis(fire);

                VaporEmitter vapor = new VaporEmitter(2f, 3f, targetImpactPosition.X, targetImpactPosition.Y);
                // Vapor emission is started for two seconds before it is attached.
                vapor.Vapate(new TimeSpan(0, 0, 2));
                affectedComponent.AddShortLivedDecalToThis(vapor);
            }

            // Separate 0.4 roll for a glowing burn mark that lasts seven seconds, so a single hit
            // can get fire, a burn mark, both or neither.
            if (Utility.Random.Next_f() < 0.4f && affectedComponent != null)
            {
                Spark burnHole = new Spark(targetImpactPosition, "burninghole", 7f, Color.White, new Color(255, 180, 0, 0));
                burnHole.Physics.Angle = Utility.GetRandomAngle();
                burnHole.Scale = .5f;
                burnHole.WanderOn = false;
                affectedComponent.AddGlowyShortLivedDecalToThis(burnHole);
            }


            // World-space effects only for impacts within the view plus a 1000 margin.
            if (World.Camera.GetIsInViewFrustum(worldImpactPosition, 1000f))
            {
                if (Utility.Chance(0.2f))
                {
                    // Debris piece taken from the world at the impact point, then given random
                    // size, spin between -10 and 10, and a speed of 10 to 160.
                    FallingSprite wreckage = World.GetChunk(worldImpactPosition);
                    float speed = Utility.Random.Next_f() * 150f + 10f;
                    float angle = Utility.GetRandomAngle();
                    wreckage.Scale = Utility.Random.Next_f(1f, 2.5f);
                    wreckage.Physics.Angle = angle;
                    wreckage.Physics.AngularVelocity = Utility.Random.Next_f() * 20f - 10f;
                    wreckage.Physics.Velocity = Vector2.Transform(new Vector2(speed, 0), Matrix.CreateRotationZ(angle));
                    World.IntroduceNewParticle(wreckage);
                }
                if (GimbalGameManager.ClientOptions.ShowParticles)
                {
                    float lifetime = Utility.Random.Next_f(0.3f, 2f);
                    Spark spark = new Spark(worldImpactPosition, "particle", lifetime, new Color(255, 210, 71, 255), new Color(128, 0, 0, 0));
                    spark.BlurOn = true;
                    spark.IsGlowy = true;
                    // Sparks fly within an arc around the surface normal rather than in all
                    // directions.
                    spark.Physics.Velocity = Utility.GetRandomRadialVelocityInArc(700f, Utility.GetAngle(normal), ImpactNormalSpread);
                    spark.FudgeScaleWithZoomFactor = 0.05f;
                    spark.Scale = Utility.Random.Next_f(.4f, .9f);
                    World.IntroduceNewParticle(spark);

                    // One impact in five, on average, adds a slower glowing puff that shrinks and
                    // fades over 2 to 2.8 seconds.
                    if (Utility.Chance(0.2f))
                    {
                        float lifetime2 = Utility.Random.Next_f() * .8f + 2f;
                        SpriteProperties properties1 = new SpriteProperties();
                        properties1.Color = new Color(255, 240, 210, 255);
                        properties1.Scale = new Vector2(0.7f, 0.7f);
                        SpriteProperties properties2 = new SpriteProperties();
                        properties2.Color = new Color(255, 240, 210, 0);
                        properties2.Scale = new Vector2(0.3f, 0.3f);

                        TransitionSprite compSmoke = new TransitionSprite(worldImpactPosition, "particle", lifetime2, properties1, properties2);
                        compSmoke.IsGlowy = true;
                        compSmoke.BlurOn = true;
                        compSmoke.Physics.Velocity = Utility.GetRandomRadialVelocityInArc(100f, Utility.GetAngle(normal), ImpactNormalSpread);
                        compSmoke.FudgeScaleWithZoomFactor = 0.3f;
                        compSmoke.Scale = Utility.Random.Next_f(.4f, .9f);
                        World.IntroduceNewParticle(compSmoke);
                    }
                }

                // Fireball decal like the explosion's, but at a fixed small random scale since a
                // bullet has no magnitude.
                AnimatedDecal splode5 = new AnimatedDecal(worldImpactPosition, "splode5", 1, 64, 64, 5, 25, 1);
                splode5.IsGlowy = true;
                splode5.Physics.Angle = Utility.GetRandomAngle();
                splode5.Scale = Utility.Random.Next_f(.5f, .8f);
                splode5.FudgeScaleWithZoomFactor = 0.05f;
                World.IntroduceNewParticle(splode5);

                // Shared size factor that keeps bullet flashes at a fifth of their base scale.
                float scaleUp = 0.2f;

                Spark flash = new Spark(worldImpactPosition, "flash", 0.03f, new Color(255, 255, 255, 255), new Color(255, 255, 255, 0));
                flash.IsGlowy = true;
                flash.Scale = 1.5f*scaleUp;
                World.IntroduceNewParticle(flash);

                // Longer 0.5 second afterglow that fades toward orange, following the brief 0.03
                // second white flash.
                Spark flash2 = new Spark(worldImpactPosition, "flash", 0.5f, new Color(255, 255, 255, 20), new Color(200, 80, 0, 0));
                flash2.IsGlowy = true;
                flash2.Scale = 2f*scaleUp;
                World.IntroduceNewParticle(flash2);
            }
        }
    }
}
