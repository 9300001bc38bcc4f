/*
 * A thruster part used on bombs. It is build-only in virtual form, has no image and no clipping,
 * and has a mass of 0.0001. LoadStaticData fills one ComponentStaticData shared by every
 * BombThruster and then hands off to the base class. Initialize fixes the thrust at 100. DoDamage
 * ignores damage unless the part is the core component. While the part is alive and sound is on,
 * each Update keeps a single 3D whistle cue playing at the part's position, and the cue's pitch
 * falls from 1 to 0 over 20 seconds.
 */
using System;
using System.Runtime.Serialization;
using Bririnia.Crude;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Bririnia.Gimbal.Parts
{
    [Serializable]
    public sealed class BombThruster : BaseThruster, IDeserializationCallback
    {
        /// <summary>
        /// Shared by all instances; it stays null until LoadStaticData assigns it.
        /// </summary>
        private static ComponentStaticData Data = null;

        /// <summary>
        /// Pitch value fed to the cue: starts at 1 and is clamped to the range 0 to 1.
        /// </summary>
        private float mPitch;

        public BombThruster()
        {
        }
        public BombThruster(Vector2 inPos)
            : base(inPos)
        {
        }
        public BombThruster(Vector2 inPos, float inAng)
            : base(inPos, inAng)
        {
        }

        protected override Component GetNewInstance()
        {
            return new BombThruster();
        }

        protected override void InstantiateMembers()
        {
            base.InstantiateMembers();
            mSpooler = new InstantSpooler(1f, 1f, true);
            mPitch = 1f;
        }

        protected override ComponentStaticData ComponentLevelStaticData
        {
            get
            {
                return Data;
            }
        }

        protected override void LoadStaticData()
        {
            // Data must be assigned first, because every following line writes through
            // ComponentLevelStaticData, which returns Data.
            Data = new ComponentStaticData(this);
            ComponentLevelStaticData.DisplayName = "Missile Thruster";
            ComponentLevelStaticData.OriginalPhysics = new Physics();
            ComponentLevelStaticData.VirtualBuildOnly = true;
            ComponentLevelStaticData.MaxHitPoints = 20;
            ComponentLevelStaticData.OriginalPhysics.Mass = 0.0001f;
            ComponentLevelStaticData.OriginalPhysics.Moment = 0.4f;
            ComponentLevelStaticData.MaxFuel = 7;
            ComponentLevelStaticData.RadarCrossSection = 2.0f;
            ComponentLevelStaticData.ForwardAeroFactor = 0.01f;
            ComponentLevelStaticData.SideAeroFactor = 0.01f;
            ComponentLevelStaticData.NoClip = true;
            ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Vector2(128, 134);
            ComponentLevelStaticData.NoImage = true;
            ComponentLevelStaticData.NoUnderglow = true;

            // Runs after all fields above are set, so the base sees these values.
            base.LoadStaticData();
        }

        ///<summary>This will be called after all the components have been deserialized and
        ///loaded into the world.</summary>
        public override void Initialize()
        {
            base.Initialize();

            // Overwrites any thrust set by base.Initialize with 100.
            mThrust = 100f;
        }

        public override void DoDamage(float dmg, Player killer, Vector2 worldPosition, Component murderWeapon, bool isCollision)
        {
            // A part that is not the core ignores all damage; the core part is destroyed by any
            // amount, even zero.
            if (IsCoreComponent)
                Destroy();
        }

        ///<summary>Client or Server, it gets called</summary>
        public override void Update(GameTime gameTime)
        {
            // A dead part turns off both functions and skips the sound logic, but it still runs
            // the base update.
            if (!Alive)
            {
                FunctionA = false;
                FunctionB = false;
                base.Update(gameTime);
                return;
            }

            // At 60 frames per second each frame lowers the pitch by about 0.00083, reaching 0
            // after 20 seconds.
            mPitch -= (float)gameTime.ElapsedGameTime.TotalSeconds / 20f;
            mPitch = MathHelper.Clamp(mPitch, 0f, 1f);

            if (GimbalGameManager.ClientOptions.SoundOn)
            {
                // A new cue starts when there is none or the last one has stopped; the emitter is
                // updated first so the sound starts at the current position.
                if (mCueThrust == null || mCueThrust.IsStopped)
                {
                    UpdateSoundEmitter();
                    mCueThrust = GimbalGameManager.SoundManager.Play3D(
                        "bomb_whistle",
                        World.Camera.Sound3DListener,
                        SoundEmitter);
                }
                else
                {
                    // A cue that is still playing only follows the emitter and takes the current
                    // pitch.
                    mCueThrust.Apply3D(World.Camera.Sound3DListener, SoundEmitter);
                    mCueThrust.SetVariable("pitch", mPitch);
                }
            }
            else
            {
                // Turning sound off in the options stops any running cue through StopSounds.
                StopSounds();
            }

            base.Update(gameTime);
        }
    }
}
