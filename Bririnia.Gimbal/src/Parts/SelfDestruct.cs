/*
 * Defines a weightless part with no image that destroys the part it is attached to, either at once
 * on function A or when a countdown passes Duration. Update advances a nullable timer by each
 * frame's elapsed time. Function B and ResetTimer restart the timer at zero. The part marks itself
 * dead as soon as its parent is missing or dead.
 */
namespace Bririnia.Gimbal.Parts
{
    using Microsoft.Xna.Framework;
    using System;
    using System.Collections.Generic;

    [Serializable]
    public sealed class SelfDestruct : BaseSoftwareComponent
    {
        [NonSerialized]
        private TimeSpan mDuration;
        /// <summary>
        /// While this has no value, the countdown never fires and stays empty, because the lifted
        /// addition in Update keeps null as null. Both fields are skipped by serialization.
        /// </summary>
        [NonSerialized]
        private TimeSpan? mTimer;
        private static ComponentStaticData Data;

        /// <summary>
        /// Leaves Duration at zero. Unless it is set, the parent is destroyed on the second update,
        /// because 0 &gt; 0 fails first and then one frame's time is added.
        /// </summary>
        public SelfDestruct()
        {
            this.mTimer = new TimeSpan?(new TimeSpan(0L));
        }

        public SelfDestruct(TimeSpan duration)
        {
            this.mDuration = duration;
            this.mTimer = new TimeSpan?(new TimeSpan(0L));
        }

        protected override Component GetNewInstance()
        {
            return new SelfDestruct();
        }

        protected override ComponentStaticData ComponentLevelStaticData
        {
            get
            {
                return Data;
            }
        }

        public TimeSpan Duration
        {
            get
            {
                return this.mDuration;
            }
            set
            {
                this.mDuration = value;
            }
        }

        /// <summary>
        /// Restarts the countdown at zero. gameTime is not read.
        /// </summary>
        public void ResetTimer(GameTime gameTime)
        {
            this.mTimer = new TimeSpan?(new TimeSpan(0L));
        }

        protected override void LoadStaticData()
        {
            Data = new ComponentStaticData(this)
            {
                DisplayName = "Self Destructo 1000BILLION",
                Description = "",
                UnitPrice = 1,
                OriginalPhysics = new Physics(),
                MaxHitPoints = 500f
            };
            ComponentLevelStaticData.OriginalPhysics.Mass = 0f;
            ComponentLevelStaticData.OriginalPhysics.Moment = 0f;
            ComponentLevelStaticData.RadarCrossSection = 0f;
            ComponentLevelStaticData.ForwardAeroFactor = 0f;
            ComponentLevelStaticData.SideAeroFactor = 0f;
            ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Vector2(15f, 14f);
            ComponentLevelStaticData.NoImage = true;
            base.LoadStaticData();
        }

        public override void Update(GameTime gameTime)
        {
            // With no live parent, the part only marks itself dead and skips base.Update.
            if ((base.mParentAttachment == null) || !base.mParentAttachment.Alive)
            {
                base.Alive = false;
            }
            else
            {
                if (base.FunctionA)
                {
                    // A core part is left intact, but the parent is destroyed either way.
                    if (!base.IsCoreComponent)
                    {
                        base.Destroy();
                    }
                    base.mParentAttachment.Destroy();
                }
                else if (base.FunctionB)
                {
                    this.mTimer = new TimeSpan?(new TimeSpan(0L));
                }
                // The comparison is strict, so a timer exactly equal to Duration does not fire
                // yet.
                if ((this.mTimer != null) && (this.mTimer.Value > this.mDuration))
                {
                    base.mParentAttachment.Destroy();
                }
                SelfDestruct destruct = this;
                TimeSpan? nullable3 = destruct.mTimer;
                TimeSpan elapsedGameTime = gameTime.ElapsedGameTime;
                // The frame time is added after the check, so a reset earlier in this frame still
                // counts this frame's time.
                destruct.mTimer = nullable3.HasValue ? new TimeSpan?(nullable3.GetValueOrDefault() + elapsedGameTime) : null;
                base.Update(gameTime);
            }
        }

        public override List<Component> GetControlledComponents()
        {
            // Returns a new empty list, so the part reports no controlled components.
            return new List<Component>();
        }
    }
}
