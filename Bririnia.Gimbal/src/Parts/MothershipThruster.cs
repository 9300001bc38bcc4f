/*
 * Defines the thruster fitted to the mothership: its shared stats, its thrust plume and lens-flare
 * visuals, and how those visuals follow the spool output each frame. LoadStaticData fills one
 * ComponentStaticData shared by every instance, while InstantiateMembers and Initialize set the
 * per-instance spooler and thrust. VirtualBuildDecals creates the two decals, and Update drives
 * them. The decals are not serialized, so they exist only after VirtualBuildDecals has run, and
 * Update reads them whenever the part is alive.
 */
using System;
using System.Runtime.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;

namespace Bririnia.Gimbal.Parts
{
    [Serializable]
    public sealed class MothershipThruster : BaseThruster, IDeserializationCallback
    {
        /// <summary>
        /// Also feeds EditorThrust: 0.016 × 80000 rounds to 1280.
        /// </summary>
        private const float MaxThrust = 80000f;

        private static ComponentStaticData Data;

        [NonSerialized]
        private BaseDecal mForThrust;

        [NonSerialized]
        private BaseDecal mFlareForward;

        public MothershipThruster()
            : base()
        {
        }

        public MothershipThruster(Vector2 inPos, float inAngle)
            : base(inPos, inAngle)
        {
        }

        protected override Component GetNewInstance()
        {
            return new MothershipThruster();
        }

        protected override void InstantiateMembers()
        {
            base.InstantiateMembers();
            mSpooler = new CubicSpooler(20, 20, true);
        }

        protected override ComponentStaticData ComponentLevelStaticData
        {
            get { return MothershipThruster.Data; }
        }

        public override void Initialize()
        {
            base.Initialize();
            mThrust = MaxThrust;
        }

        public override void VirtualBuildDecals()
        {
            base.VirtualBuildDecals();

            mForThrust = new BaseDecal(0, 2f, 0, "thrust5");
            mForThrust.On = false;
            mForThrust.Alpha = ThrustSpriteFollowAngleFactor;
            mForThrust.FudgeScaleWithZoomFactor = 0.1f;
            AddGlowyDecalToThis(mForThrust);

            mFlareForward = new LensFlareDecal(new Vector2(0, 7), "engine_flare");
            mFlareForward.Color = new Color(219, 253, 255);
            mFlareForward.Alpha = 0.02f;
            mFlareForward.Scale = 0.5f;
            AddGlowyDecalToThis(mFlareForward);
        }

        protected override void LoadStaticData()
        {
            // Data must be assigned first, because every following line writes through
            // ComponentLevelStaticData, which returns Data. In the same way, OriginalPhysics is
            // created before its Mass and Moment are set.
            Data = new ComponentStaticData(this);
            ComponentLevelStaticData.OriginalPhysics = new Physics();
            ComponentLevelStaticData.DisplayName = "Mothership Thruster";
            ComponentLevelStaticData.Description = "This only goes on the mothership.";
            ComponentLevelStaticData.DescFunctionA = "Forward";
            ComponentLevelStaticData.DescFunctionB = "Reverse";
            ComponentLevelStaticData.UnitPrice = 9999;
            ComponentLevelStaticData.EditorThrust = (int)Math.Round((double)(0.016f * MaxThrust));
            ComponentLevelStaticData.MaxHitPoints = 400f;
            ComponentLevelStaticData.OriginalPhysics.Mass = 10f;
            ComponentLevelStaticData.OriginalPhysics.Moment = 40000;
            ComponentLevelStaticData.MaxFuel = 0f;
            ComponentLevelStaticData.RadarCrossSection = 0.04f;
            ComponentLevelStaticData.ForwardAeroFactor = 3f;
            ComponentLevelStaticData.SideAeroFactor = 3f;
            ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Vector2(11.50f, 0f);
            LoadBaseTexture("mothership_thruster");
            base.LoadStaticData();
        }

        public override void Update(GameTime gameTime)
        {
            // A dead thruster has both functions forced off before the base update runs. Its
            // decals are left as they were.
            if (!Alive)
            {
                FunctionA = false;
                FunctionB = false;
                base.Update(gameTime);
                return;
            }

            // The plume and flare show only for a positive spool output, so reverse thrust draws
            // neither.
            mForThrust.On = (this.Active && this.ShowThrust && mSpooler.SpoolOutput > 0f);
            mFlareForward.On = mForThrust.On;
            // Both axes scale with the spool magnitude plus per-frame jitter. At an output of 1
            // with the factors at their bounds, width lies between 0.72×0.7=0.504 and 0.8×0.7=0.56
            // and height between 0.63 and 0.77. At 0 the plume shrinks to nothing.
            mForThrust.ScaleV = new Vector2(Utility.Random.Next_f(0.72f, 0.8f) * (Math.Abs(mSpooler.SpoolOutput)),
                                                     Utility.Random.Next_f(0.9f, 1.1f) * (Math.Abs(mSpooler.SpoolOutput))) * 0.7f;

            base.Update(gameTime);
        }        
    }
}
