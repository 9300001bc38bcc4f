/*
 * Runs a ground anti-aircraft battery that fires up to three salvos of thirteen rounds. It aims at
 * a vehicle or, in dummy mode, at a fixed point, then stays alive only while its own rounds are
 * still flying. Update paces shots with mLastFiredTime, predicts an intercept point from the
 * target's motion, adds AntiAirRound objects to mRoundsInFlight, and updates and prunes them each
 * frame. Draw renders the site and a muzzle flash timed from the same mLastFiredTime. DrawRounds
 * is a separate pass for the rounds, so callers must invoke both to see everything.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

namespace Bririnia.Gimbal
{
    public sealed class AntiAirSite : IGameObject
    {
        /// <summary>
        /// Used both as the lookahead time for the intercept prediction and as the flight time
        /// handed to each round, so changing it changes the aim and the round travel together.
        /// </summary>
        public const float ClosingDurationInSeconds = 3.0f;
        public const int RoundsPerSalvo = 13;
        public const int NumSalvos = 3;

        private World mWorld;
        /// <summary>
        /// Time of the most recent shot. It sets the spacing between rounds, the cooling wait after
        /// a salvo and the flash in Draw. It starts at zero, so the first round leaves once game
        /// time passes FiringPeriod.
        /// </summary>
        private TimeSpan mLastFiredTime;
        private int mRoundsFired;
        private int mSalvo;
        /// <summary>
        /// Rounds this site owns: they are updated and pruned in Update and drawn only through
        /// DrawRounds.
        /// </summary>
        private List<AntiAirRound> mRoundsInFlight;
        private Texture2D mFlashTexture;
        private Texture2D mGlareTexture;

        public static TimeSpan FiringPeriod = Utility.GetTimeSpanInSeconds(.08f);
        public static TimeSpan CoolingPeriod = Utility.GetTimeSpanInSeconds(2);

        public Team Team { get; set; }
        public bool IsDummy { get; set; }
        public Vector2 DummyTarget { get; set; }

        public bool Alive { get; set; }
        public Vector2 Position { get; set; }
        public Vehicle Target { get; set; }

        public static TimeSpan FlashDuration = Utility.GetTimeSpanInSeconds(.08f);

        public AntiAirSite(World world, Team team, Vector2 position, Vehicle target)
        {
            mWorld = world;
            Team = team;
            Position = position;
            Target = target;

            Alive = true;

            mRoundsInFlight = new List<AntiAirRound>();

            mFlashTexture = Utility.LoadTexture("flash");
            mGlareTexture = Utility.LoadTexture("engine_flare");
        }

        #region IGameObject Members

        public void Update(GameTime gameTime)
        {
            TimeSpan totalGameTime = gameTime.TotalGameTime;

            // A site with no target keeps firing. Once a set target dies, firing stops and the
            // site lingers only for its rounds.
            if (Target == null || Target.Alive)
            {
                if (mSalvo < NumSalvos)
                {
                    if (mRoundsFired < RoundsPerSalvo)
                    {
                        // Strict greater-than and at most one shot per call: at 60 updates per
                        // second a 0.08 s period gives a shot every fifth frame, so a 13-round
                        // salvo takes about a second.
                        if (totalGameTime > mLastFiredTime + FiringPeriod)
                        {
                            mLastFiredTime = totalGameTime;

                            Vector2 intercept = Vector2.Zero;

                            // Maps the site into screen space at terrain depth and back out at
                            // depth zero, so the shot sound is placed where the site appears on
                            // the depth-zero plane.
                            Vector2 transformed = Vector2.Transform(Position, mWorld.Camera.GetCameraTransform(mWorld.TerrainDepth));
                            Vector2 untransformed = Vector2.Transform(transformed, mWorld.Camera.GetInvertedCameraTransform(0.0f));

                            GimbalGameManager.SoundManager.Play3D("aaa", mWorld.Camera.Sound3DListener, mWorld.Camera.GetAdjustedSoundPosition(untransformed));

                            if (IsDummy)
                            {
                                intercept = DummyTarget;

                                // Dummy rounds aim at DummyTarget, scattered in a random direction
                                // by 1600 times Curve_Parabola of a random value.
                                intercept += Utility.Rotate(new Vector2(Utility.Curve_Parabola(Utility.Random.Next_f(0, 1)) * 1600, 0), Utility.GetRandomAngle());
                            }
                            else
                            {
                                intercept = Target.CoreComponent.Physics.Position;

                                float accFactor = 1 * (1 - Utility.Curve_Parabola(Utility.Random.Next_f()));

                                // Predicts the position after the closing time as p + v*t +
                                // k*a*t*t/2, with k random in [0, 0.5). For p=(0,0), v=(100,0),
                                // a=(10,0), k=0.25 and t=3 this gives 300 + 0.25*10*0.5*9 = 311.25
                                // along x, before the scatter below.
                                intercept += Target.CoreComponent.Physics.Velocity * ClosingDurationInSeconds;
                                accFactor = 0.5f * Utility.Random.Next_f();
                                intercept += accFactor * Target.CoreComponent.Physics.Acceleration * 0.5f * ClosingDurationInSeconds * ClosingDurationInSeconds;

                                intercept += Utility.Rotate(new Vector2(Utility.Curve_Parabola(Utility.Random.Next_f(0, 1)) * 1600, 0), Utility.GetRandomAngle());
                            }

                            AntiAirRound aaRound = new AntiAirRound(mWorld, Team, Target, Utility.GetTimeSpanInSeconds(AntiAirSite.ClosingDurationInSeconds), Position, intercept, mWorld.TerrainDepth);
                            aaRound.IsDummy = IsDummy;

                            mRoundsInFlight.Add(aaRound);

                            mRoundsFired++;
                        }
                    }
                    else
                    {
                        // Cooling is measured from the last round of the salvo. Resetting
                        // mRoundsFired and advancing mSalvo starts the next salvo on a later
                        // Update.
                        if (totalGameTime > mLastFiredTime + CoolingPeriod)
                        {
                            mRoundsFired = 0;
                            mSalvo++;
                        }
                    }
                }
                else
                {
                    // With all salvos spent, the site reports dead unless a round in the list is
                    // still alive, so it outlives its last shot by its rounds' flight.
                    Alive = false;

                    foreach (AntiAirRound roundInFlight in mRoundsInFlight)
                    {
                        if (roundInFlight.Alive)
                        {
                            Alive = true;
                        }
                    }
                }
            }
            else
            {
                Alive = false;

                foreach (AntiAirRound roundInFlight in mRoundsInFlight)
                {
                    if (roundInFlight.Alive)
                    {
                        Alive = true;
                    }
                }
            }

            // Rounds are updated after the Alive decision above, so a round that dies this frame
            // still keeps the site alive for one more Update.
            foreach (AntiAirRound round in mRoundsInFlight)
            {
                round.Update(gameTime);
            }

            // Dead rounds are pruned after the update loop rather than inside it, so the list is
            // not changed while it is being enumerated.
            mRoundsInFlight.RemoveAll(item => item.Alive == false);
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch, int iteration, bool isGlowyDraw)
        {
            if (gameTime.TotalGameTime < mLastFiredTime + FlashDuration)
            {
                // percentDone runs from 0 to 1 across FlashDuration. The flash and glare scales
                // are 4 and 10 times one minus FuncHermiteUp of that fraction.
                float percentDone = (float)((gameTime.TotalGameTime.TotalSeconds - mLastFiredTime.TotalSeconds) / FlashDuration.TotalSeconds);
                float invertedPercentDone = 1.0f - Utility.FuncHermiteUp(percentDone);

                spriteBatch.Draw(mFlashTexture, Position, null, new Color((byte)255, (byte)250, (byte)220), 0.0f, Utility.TextureCenter(mFlashTexture), 4 * invertedPercentDone, SpriteEffects.None, 0.0f);
                spriteBatch.Draw(mGlareTexture, Position, null, new Color((byte)255, (byte)250, (byte)220, (byte)70), 0.0f, Utility.TextureCenter(mFlashTexture), 10 * invertedPercentDone, SpriteEffects.None, 0.0f);
            }

            // These two small reddish sprites are drawn every frame, marking the site whether or
            // not it is firing.
            spriteBatch.Draw(mFlashTexture, Position, null, new Color((byte)255, (byte)50, (byte)0), 0.0f, Utility.TextureCenter(mFlashTexture), 0.5f, SpriteEffects.None, 0.0f);
            spriteBatch.Draw(mFlashTexture, Position, null, new Color((byte)255, (byte)150, (byte)100), 0.0f, Utility.TextureCenter(mFlashTexture), 0.2f, SpriteEffects.None, 0.0f);
        }

        internal void DrawRounds(GameTime gameTime, SpriteBatch spriteBatch, int iteration, bool isGlowyDraw)
        {
            foreach (AntiAirRound round in mRoundsInFlight)
            {
                round.Draw(gameTime, spriteBatch, iteration, isGlowyDraw);
            }
        }

        /// <summary>
        /// Returns a constant zero for every site.
        /// </summary>
        public int TextureHash
        {
            get { return 0; }
        }

        #endregion
    }
}
