using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;

namespace Bririnia.Gimbal.Parts
{
    /// <summary>
    /// An aerodynamic brake; a large multi-axis control surface.
    /// </summary>    
    [Serializable]
    public sealed class AirBrake : Component
    {
        #region Static Member Variables

        /// <summary>
        /// The STATIC ComponentLevelStaticData; class level.
        /// </summary>
        private static ComponentStaticData Data;

        #endregion

        #region Member Variables

        /// <summary>
        /// The spooler that controls the opening and shutting of the brakes.
        /// </summary>
        [NonSerialized]
        Spooler mSpooler;

        /// <summary>
        /// The brake flap texture.
        /// </summary>
        [NonSerialized]
        Texture2D mFlapTexture;

        /// <summary>
        /// The under-side reverse thruster texture.
        /// </summary>
        [NonSerialized]
        Texture2D mUnderTexture;


        #endregion

        #region Contructors

        /// <summary>
        /// Default Constructor.
        /// </summary>
        public AirBrake() : base() { }

        /// <summary>
        /// Preferred constructor.
        /// </summary>
        /// <param name="inPos">The position this object will be constructed at.</param>
        public AirBrake(Vector2 inPos) : base(inPos) { }

        /// <summary>
        /// Constructor for loading from Prefabs.
        /// </summary>
        /// <param name="inPos">The position to be at on the parent vehicle.</param>
        /// <param name="inAng">The angle to be at on the parent vehicle.</param>
        public AirBrake(Vector2 inPos, float inAng) : base(inPos, inAng) { }

        #endregion Constructors

        #region Override Methods

        /// <summary>
        /// Instantiates empty child instances of this class.
        /// </summary>
        /// <returns>A child of this class.</returns>
        protected override Component GetNewInstance()
        {
            return new AirBrake();
        }
        
        /// <summary>
        /// A one time method. This is used for instantiating class level members.
        /// </summary>
        /// <remarks>AbsolutePosition has not been set here. This method comes before position reference is attached.</remarks>
        protected override void InstantiateMembers()
        {
            base.InstantiateMembers();

            // These textures are per instance and not serialized, so they are reloaded here, not
            // in the static data.
            mUnderTexture = Utility.LoadTexture("airbrake_under");
            mFlapTexture = Utility.LoadTexture("airbrake_flap");

            // Not serialized, so a deserialized brake needs this method to run before Update or
            // Draw.
            mSpooler = new EagerSpooler(4f, 3.5f, false);
        }

        /// <summary>
        /// Gets the STATIC ComponentLevelStaticData.
        /// </summary>
        protected override ComponentStaticData ComponentLevelStaticData { get { return Data; } }

        /// <summary>
        /// A one time method. This is used for loading class level static data.
        /// </summary>
        protected override void LoadStaticData()
        {
            Data = new ComponentStaticData(this);

            ////Load data
            ComponentLevelStaticData.DisplayName = "Air Brake";
            ComponentLevelStaticData.Description = "This large control surface can slow a fast moving vehicle in seconds.";
            ComponentLevelStaticData.DescFunctionA = "Deploy";
            ComponentLevelStaticData.UnitPrice = 70;
            ComponentLevelStaticData.RequiredRank = PlayerRank.Captain;

            //Physics
            ComponentLevelStaticData.OriginalPhysics = new Physics();

            ComponentLevelStaticData.MaxHitPoints = 12;
            ComponentLevelStaticData.OriginalPhysics.Mass = 8f;
            ComponentLevelStaticData.OriginalPhysics.Moment = 32000f;
            ComponentLevelStaticData.RadarCrossSection = 0.2f;
            ComponentLevelStaticData.ForwardAeroFactor = 4f;
            ComponentLevelStaticData.SideAeroFactor = 4f;

            ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Vector2(16, 16);


            //Load Resources
            LoadBaseTexture("airbrake");


            base.LoadStaticData();
        }

        /// <summary>
        /// Warns the user when the brake has no controls bound and nothing controls it.
        /// </summary>
        internal override void VirtualAudit()
        {
            // The warning is shown only when no key is bound and no other component controls the
            // brake.
            if (!InputMappingA.IsBound && FindControllingComponents().Count == 0)
            {
                GimbalGameManager.ScreenManager.PushNotification(
                    new Notification("Warning: " + StaticData.DisplayName + " has no controls bound."));
            }
        }

        /// <summary>
        /// Binds the default designer controls to this component.
        /// </summary>
        internal override void AssignDefaultControls()
        {
            if (!string.IsNullOrEmpty(StaticData.DescFunctionA))
            {
                // Reuses the designer's default thruster-B binding for deploy.
                InputMappingA.Bind(GimbalGameManager.ClientOptions.InputMappings.DesignerDefaultThrusterB.Bindings[0], true);
            }
        }

        /// <summary>
        /// Does core logic to deflect aerodynamic forces based on the eagering state.
        /// </summary>
        /// <param name="gameTime">GameTime object to determine timing across updates.</param>
        public override void Update(GameTime gameTime)
        {
            //Brakes give additional drag
            mForwardAeroMultiplier = 1f + mSpooler.SpoolOutput * 40f;
            // Drag scales with spool output: fully deployed gives 41x forward and 31x side drag.
            mSideAeroMultiplier = 1f + mSpooler.SpoolOutput * 30;

            //Zero it out
            if (!Active || (FunctionA && FunctionB))
            {
                // Inactive, or both functions pressed at once, clears the inputs. The spooler
                // still updates, so the brake settles without input.
                FunctionA = false;
                FunctionB = false;

                mSpooler.Update(gameTime);
                base.Update(gameTime);
                return;
            }

            //Else, fire
            if (Active)
            {
                if (FunctionA)
                {
                    // A wins over B; the earlier return already handles both at once.
                    mSpooler.ApplySpoolUp();
                }

                else if (FunctionB)
                {
                    mSpooler.ApplySpoolDown();
                }
            }

            // The spooler updates every frame so SpoolOutput follows the applied direction.
            mSpooler.Update(gameTime);

            base.Update(gameTime);
        }

        /// <summary>
        /// Draws the component in a fake-3D layered perspective.
        /// </summary>
        /// <param name="gameTime">GameTime object to determine timing across updates.</param>
        /// <param name="spriteBatch">The Sprite batch to use to draw traditionally.</param>
        /// <param name="iteration">The iteration of fake-3D draw for this object.</param>
        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch, int iteration, bool isGlowyDraw)
        {
            if (IsInViewFrustum && Alive)
            {
                if (StaticData.BaseTexture != null)
                {
                    //Rudder offset
                    Vector2 controlOffset = new Vector2(16, 0);


                    // Flap anchor sits 13 px from the part origin, turned with the part.
                    Vector2 rotatedCO = Utility.Rotate(new Vector2(0, -13), AbsoluteAngle);



                    // At full deploy the flap tilts 0.7 of a right angle (about 63 degrees).
                    // Cosine shrinks its height to about 0.45 and dark reaches about 0.44.
                    float wander = mSpooler.SpoolOutput * (float)Math.PI / 2f * 0.7f;
                    Vector2 Scaler = new Vector2(1f, (float)Math.Cos(wander));
                    float dark = (1f - Scaler.Y) * 0.8f;


                    // With no owner vehicle, such as a loose part, there is no visibility alpha to
                    // apply.
                    if (OwnerVehicle == null)
                    {
                        spriteBatch.Draw(mUnderTexture, AbsolutePosition, null,
                            mRenderColor, AbsoluteAngle, StaticData.OriginalPhysics.ImageCenterOfMass, StaticData.Scale, SpriteEffects.None, 0f);

                        spriteBatch.Draw(mFlapTexture, AbsolutePosition + rotatedCO, null,
                            Utility.Darken(mRenderColor, dark), AbsoluteAngle, controlOffset, StaticData.Scale * Scaler, SpriteEffects.None, 0f);
                    }
                    else
                    {
                        spriteBatch.Draw(mUnderTexture, AbsolutePosition, null,
                            new Color(mRenderColor, OwnerVehicle.RenderVisibility), AbsoluteAngle, StaticData.OriginalPhysics.ImageCenterOfMass,
                            StaticData.Scale, SpriteEffects.None, 0f);

                        spriteBatch.Draw(mFlapTexture, AbsolutePosition + rotatedCO, null,
                            new Color(Utility.Darken(mRenderColor, dark), OwnerVehicle.RenderVisibilityForLatePopIn),
                            AbsoluteAngle, controlOffset, StaticData.Scale * Scaler, SpriteEffects.None, 0f);
                    }
                }
            }
        }
        #endregion
    }
}
