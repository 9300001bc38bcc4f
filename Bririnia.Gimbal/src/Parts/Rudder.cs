/*
 * A steerable fin part. When one of its two function inputs is held, it turns its physics angle
 * away from its base angle by a fixed deflection. It returns to the base angle when neither input
 * is held, or when both are. Update sets that target angle, then moves a separate draw angle
 * toward it at a capped rate. Draw and the fin-tip position subtract the remaining gap from the
 * absolute angle, so the sprite turns smoothly rather than snapping. When trails are enabled,
 * Update also spawns vapour trails at the fin tip whenever sideways airflow is strong enough,
 * linking each new trail to the previous one. Every rudder shares one static data object, which
 * LoadStaticData fills.
 */
using System;
using System.Xml.Serialization;

using Bririnia.Gimbal;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Bririnia.Gimbal.Parts
{
    [Serializable]
    public sealed class Rudder : Component
    {
        public Rudder() { }
        /// <summary>
        /// The deflection is in radians, because Update adds it to or subtracts it from BaseAngle.
        /// </summary>
        public Rudder(Vector2 inPos, float deflection)
            : base(inPos)
        {
            mDeflection = deflection;
        }
        /// <summary>
        /// The as-cast means a non-Rudder target skips the deflection copy but still receives the
        /// base characteristics.
        /// </summary>
        public override void DuplicateSpecialCharacteristics(Component newComponent)
        {
            Rudder rudder = newComponent as Rudder;
            if (rudder != null)
            {
                rudder.mDeflection = mDeflection;
            }
            base.DuplicateSpecialCharacteristics(newComponent);
        }
        protected override Component GetNewInstance()
        {
            return new Rudder();
        }
        protected override void InstantiateMembers()
        {
            base.InstantiateMembers();
            // 300000 ticks is 30 ms, since one tick is 100 ns.
            mPeriodA = new TimeSpan(300000L);
            mFinTip = new Vector2(0, 16);
            // Starting at zero lets the first trail spawn as soon as game time passes the shot
            // delay.
            mLastShotTimeA = new TimeSpan(0);
        }
        protected override ComponentStaticData ComponentLevelStaticData
        {
            get
            {
                return Data;
            }
        }

        private static ComponentStaticData Data;
        protected override void LoadStaticData()
        {
            // Data must be assigned first, because ComponentLevelStaticData returns Data and every
            // following line writes through it.
            Data = new ComponentStaticData(this);
            ComponentLevelStaticData.DisplayName = "Rudder";
            ComponentLevelStaticData.Description = "This rudder functions as a moveable fin. Place it forward or aft of the center of your airframe, and it can assist in steering at high speed.";
            ComponentLevelStaticData.DescFunctionA = "Deflect Left";
            ComponentLevelStaticData.DescFunctionB = "Deflect Right";
            ComponentLevelStaticData.UnitPrice = 50;
            ComponentLevelStaticData.OriginalPhysics = new Physics();
            ComponentLevelStaticData.MaxHitPoints = 15;
            ComponentLevelStaticData.OriginalPhysics.Mass = 4;
            ComponentLevelStaticData.OriginalPhysics.Moment = 16000f;

            ComponentLevelStaticData.RadarCrossSection = 0.15f;
            ComponentLevelStaticData.ForwardAeroFactor = 4;
            ComponentLevelStaticData.SideAeroFactor = 60;
            ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Vector2(8, 23);

            LoadBaseTexture("rudder");

            base.LoadStaticData();
        }
        /// <summary>
        /// The default is PI/18 × 2 = PI/9, about 0.349 rad or 20 degrees.
        /// </summary>
        private float mDeflection = (float)(Math.PI / 18) * 2f;
        public float Deflection { get { return mDeflection; } set { mDeflection = value; } }
        private const float AestheticTransitionTimeInSeconds = 0.3f;
        [NonSerialized]
        private VaporTrail mLastVaporTrail;
        [NonSerialized]
        private Vector2 mFinTip;
        public Vector2 AbsoluteFinTipPosition
        {
            get
            {
                // The fin-tip offset plus the centre-of-mass adjustment is rotated by the drawn
                // angle rather than the physics angle, so trails start where the sprite's tip
                // actually appears.
                return AbsolutePosition + Vector2.Transform(mFinTip + mPhysics.CoMAdjustment, Matrix.CreateRotationZ(AbsoluteAngle - mDrawAngleDelta));
            }
        }
        [NonSerialized]
        private TimeSpan mPeriodA;
        [NonSerialized]
        private TimeSpan mLastShotTimeA;
        [NonSerialized]
        private float mDrawAngleDelta;
        [NonSerialized]
        private float mDrawAngle;

        internal override void VirtualAudit()
        {
            // The warning fires only when neither input is bound and no other component controls
            // this one.
            if (!InputMappingA.IsBound && !InputMappingB.IsBound && this.FindControllingComponents().Count == 0)
            {
                    GimbalGameManager.ScreenManager.PushNotification(new Notification("Warning: " + StaticData.DisplayName + " has no controls bound."));
            }
        }

        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch, int iteration, bool isGlowyDraw)
        {
            if (IsInViewFrustum)
            {
                if (Alive && StaticData.BaseTexture != null)
                {
                    if (OwnerVehicle == null)
                    {
                        spriteBatch.Draw(StaticData.BaseTexture, AbsolutePosition, null, mRenderColor, AbsoluteAngle - mDrawAngleDelta, StaticData.OriginalPhysics.ImageCenterOfMass, StaticData.Scale, SpriteEffects.None, 0);
                    }
                    else
                    {
                        // At full visibility the part draws normally. Between 0 and 1 it draws a
                        // silhouette tinted with the world's average colour at three times the
                        // visibility, capped at 1, under the texture at the visibility itself. For
                        // example, 0.2 gives a silhouette alpha of 0.6 and a texture alpha of 0.2.
                        // At 0 or below, the rudder itself is not drawn.
                        if (OwnerVehicle.RenderVisibility >= 1)
                        {
                            spriteBatch.Draw(StaticData.BaseTexture, AbsolutePosition, null, mRenderColor, AbsoluteAngle - mDrawAngleDelta, StaticData.OriginalPhysics.ImageCenterOfMass, StaticData.Scale, SpriteEffects.None, 0);
                        }
                        else if (OwnerVehicle.RenderVisibility > 0)
                        {
                            float invisibility = OwnerVehicle.RenderVisibility * 3f;
                            invisibility = MathHelper.Clamp(invisibility, 0f, 1f);
                            spriteBatch.Draw(StaticData.WhiteTexture, AbsolutePosition, null, new Color(this.World.AverageColor, invisibility), AbsoluteAngle - mDrawAngleDelta, StaticData.OriginalPhysics.ImageCenterOfMass, StaticData.Scale, SpriteEffects.None, 0);
                            spriteBatch.Draw(StaticData.BaseTexture, AbsolutePosition, null, new Color(mRenderColor, OwnerVehicle.RenderVisibility), AbsoluteAngle - mDrawAngleDelta, StaticData.OriginalPhysics.ImageCenterOfMass, StaticData.Scale, SpriteEffects.None, 0);
                        }
                    }
                }
                // Children and decals are drawn whenever the part is in view, even if it is dead
                // or invisible.
                if (mChildAttachments != null)
                {
                    foreach (Component component in mChildAttachments)
                    {
                        component.Draw(gameTime, spriteBatch, iteration, isGlowyDraw);
                    }
                }
                if (mDecals != null)
                {
                    foreach (BaseDecal decal in mDecals)
                    {
                        decal.Draw(gameTime, spriteBatch, iteration, isGlowyDraw);
                    }
                }
                if (mShortLivedDecals != null)
                {
                    foreach (BaseDecal decals in mShortLivedDecals)
                    {
                        decals.Draw(gameTime, spriteBatch, iteration, isGlowyDraw);
                    }
                }
            }
        }
        public override void Update(GameTime gameTime)
        {
            if (!IsCoreComponent)
            {
                // Holding both inputs cancels them, so the fin returns to its base angle.
                if (FunctionA && FunctionB)
                {
                    FunctionA = false;
                    FunctionB = false;
                }
                if (FunctionA)
                {
                    // Function A ("Deflect Left") subtracts the deflection and function B adds it.
                    // Core components skip this block but still run the draw-angle easing.
                    Physics.Angle = BaseAngle - mDeflection;
                }
                else if (FunctionB)
                {
                    Physics.Angle = BaseAngle + mDeflection;
                }
                else
                {
                    Physics.Angle = BaseAngle;
                }
            }
            // The gap is measured before the draw angle steps, and Draw subtracts this value from
            // AbsoluteAngle.
            mDrawAngleDelta = Physics.Angle - mDrawAngle;
            // This caps the turn rate at 1/0.3, about 3.33 rad/s. A full 0.349 rad deflection
            // therefore takes about 0.1 s, or roughly 6 to 7 frames at 60 fps.
            float maxDrawAngleDelta = (float)gameTime.ElapsedGameTime.TotalSeconds / AestheticTransitionTimeInSeconds;
            mDrawAngle += MathHelper.Clamp(mDrawAngleDelta, (float)-maxDrawAngleDelta, (float)maxDrawAngleDelta);
            if (GimbalGameManager.ClientOptions.ShowTrails)
            {
                TimeSpan totalGameTime = gameTime.TotalGameTime;
                // At a ScaleAdjustment of 1, the delay is 400000 + 50000 = 450000 ticks, or 45 ms.
                // A smaller ScaleAdjustment lengthens the delay.
                TimeSpan minimumDelayBetweenShots = TimeSpan.FromTicks(400000 + (int)(50000f / World.Camera.ScaleAdjustment));
                Vector2 startPosition = AbsoluteFinTipPosition;
                startPosition += -Utility.ForceLength(AbsoluteVelocity, 2f);
                if (totalGameTime > mLastShotTimeA + minimumDelayBetweenShots)
                {
                    Vector2 totalVelocity = TotalVelocity;
                    // Sideways airflow is the X velocity times SideAeroFactor (60) times air
                    // density, scaled by 3e-5. For example, X = 200 at density 1 gives 200 × 60 ×
                    // 3e-5 = 0.36, which is above the 0.15 threshold.
                    float zAeroForce = Math.Abs(-totalVelocity.X * StaticData.SideAeroFactor * World.AirDensity);
                    zAeroForce *= 3e-5f;
                    float zAeroForceMinThreshold = 0.15f;
                    if (zAeroForce > zAeroForceMinThreshold)
                    {
                        float size = Utility.Random.Next_f() * 2.5f + 0.5f;
                        float bonusZAero = ((Utility.Random.Next_f() * 0.6f) + 0.7f);
                        // Continuing that example with a random bonus of 1: (0.36 - 0.15) × 1 ×
                        // 0.5 = 0.105. The result is then capped at 0.8.
                        float intensity = (zAeroForce - zAeroForceMinThreshold) * bonusZAero * 0.5f;
                        if (intensity > 0.8f)
                        {
                            intensity = 0.8f;
                        }
                        // Alpha is the total speed divided by 10, clamped to 0–255. For example, a
                        // speed of 1000 gives an alpha of 100.
                        byte alpha = (byte)MathHelper.Clamp(totalVelocity.Length() / 10f, 0f, 255f);
                        VaporTrail trail = new VaporTrail(startPosition, size, new Color((byte)255, (byte)255, (byte)255, alpha), new Color((byte)255, (byte)255, (byte)255, (byte)0), intensity, intensity * 3, mLastVaporTrail);
                        trail.OwnerVehicle = OwnerVehicle;
                        // A trail outside the 1000-unit margin is not added to the world, but it
                        // is still kept as the last trail so the chain continues.
                        if (World.Camera.GetIsInViewFrustum(startPosition, 1000))
                        {
                            World.IntroduceNewTrail(trail);
                        }
                        mLastVaporTrail = trail;
                        mLastShotTimeA = totalGameTime;
                    }
                    else
                    {
                        // Weak airflow breaks the chain, so the next trail starts unlinked. The
                        // shot time is left unchanged, so the next frame checks again straight
                        // away.
                        mLastVaporTrail = null;
                    }
                }
                else if (mLastVaporTrail != null)
                {
                    // Between spawns, the newest trail's position tracks the current start point,
                    // so its head stays on the moving fin.
                    mLastVaporTrail.Physics.Position = startPosition;
                }
            }
            // The base update runs last, after the angle for this frame has been set.
            base.Update(gameTime);
        }
    }
}
