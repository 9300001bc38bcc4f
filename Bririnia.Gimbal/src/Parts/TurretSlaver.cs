/*
 * Makes turret mounts follow a master. The part sits on one turret mount, and on each active frame
 * it gives every linked mount the master's aim, converted into that mount's own frame. Links are
 * added in the editor through EditorOkayToLink and AddSlave, dropped when a linked part is removed
 * or all links are cleared, and rebuilt by component ID when a design tree is copied. Slaves
 * exposes the live list, while GetControlledComponents hands out a copy.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Xml.Serialization;


using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Runtime.Serialization;

namespace Bririnia.Gimbal.Parts
{
    [Serializable()]
    public sealed class TurretSlaver : BaseSoftwareComponent, System.Runtime.Serialization.IDeserializationCallback
    {
        /// <summary>
        /// Static data shared by all instances and filled by LoadStaticData.
        /// </summary>
        private static ComponentStaticData Data;

        /// <summary>
        /// Linked mounts. Entries must be BaseTurretMount, because FixMyReferences and Update cast
        /// each one in their foreach loops, which would throw on any other type.
        /// </summary>
        private List<Component> mSlaves;
        
        public TurretSlaver()
        {
        }

        protected override Component GetNewInstance()
        {
            return new TurretSlaver();
        }

        protected override void FixMyReferences(Component originalComponentFromAnotherTree)
        {
            // Only a TurretSlaver original carries slave links; any other source leaves the list
            // untouched.
            TurretSlaver tsOriginal = originalComponentFromAnotherTree as TurretSlaver;
            if (tsOriginal == null)
                return;

            if (tsOriginal != null)
            {
                foreach (BaseTurretMount slave in tsOriginal.mSlaves)
                {
                    // Each link is remapped by ComponentID into this tree's root. One that does
                    // not resolve to a BaseTurretMount is silently dropped.
                    BaseTurretMount newResolved = RootParentAttachment.ResolveIDReference(slave.ComponentID)
                        as BaseTurretMount;
                    if (newResolved != null)
                        AddSlave(newResolved);
                }
            }
        }

        protected override void VirtualNotifyRemoval(Component removedComponent)
        {
            // Removes the first matching entry; a component that was never linked leaves the list
            // unchanged.
            mSlaves.Remove(removedComponent);
        }

        protected override void VirtualRemoveAllLinks()
        {
            mSlaves.Clear();
        }

        protected override void InstantiateMembers()
        {
            base.InstantiateMembers();
            // Created here so the list exists before any link, removal or update touches it.
            mSlaves = new List<Component>();
        }

        protected override ComponentStaticData ComponentLevelStaticData
        {
            get
            {
                return Data;
            }
            }

        public override bool EditorOkayToLink(Component proposedLink)
        {
            // Allows only turret mounts, never the mount this part sits on, and no duplicates, so
            // a single Remove is enough to unlink.
            return proposedLink is BaseTurretMount && proposedLink != ParentAttachment && !Slaves.Contains(proposedLink);
        }

        public override bool EditorOkayToMount(Component proposedParent, out string msg)
        {
            // Only a turret mount can host the slaver, and that mount becomes the master read in
            // Update.
            if (proposedParent is BaseTurretMount)
            {
                msg = "";
                return true;
            }

            msg = "Must be mounted to a Turret Base";
            return false;
        }

        internal override void AssignDefaultControls()
        {
            // Default keys are bound only for functions that have a description, using the first
            // binding of the designer's weapon A and B mappings.
            if (!string.IsNullOrEmpty(StaticData.DescFunctionA))
                InputMappingA.Bind(GimbalGameManager.ClientOptions.InputMappings.DesignerDefaultWeaponA.Bindings[0], true);
            if (!string.IsNullOrEmpty(StaticData.DescFunctionB))
                InputMappingB.Bind(GimbalGameManager.ClientOptions.InputMappings.DesignerDefaultWeaponB.Bindings[0], true);

        }

        protected override void LoadStaticData()
        {
            Data = new ComponentStaticData(this);
            ComponentLevelStaticData.DisplayName = "Turret Slaver";
            ComponentLevelStaticData.Description = "Mount this to your designated \"master\" turret. All slaved turrets will follow.";
            ComponentLevelStaticData.UnitPrice = 80;
            ComponentLevelStaticData.OriginalPhysics = new Physics();
            ComponentLevelStaticData.MaxHitPoints = 2000;
            ComponentLevelStaticData.OriginalPhysics.Mass = 1;
            ComponentLevelStaticData.OriginalPhysics.Moment = 4000;
            ComponentLevelStaticData.RadarCrossSection = 0;
            ComponentLevelStaticData.ForwardAeroFactor = 1;
            ComponentLevelStaticData.SideAeroFactor = 1;
            ComponentLevelStaticData.OriginalPhysics.ImageCenterOfMass = new Vector2(15, 15);
            // NoImage is set instead of loading a texture.
            ComponentLevelStaticData.NoImage = true;
            base.LoadStaticData();
        }

        public void AddSlave(Component slave)
        {
            // Adds without checks; the type and duplicate rules live in EditorOkayToLink.
            mSlaves.Add(slave);
        }

        public List<Component> Slaves
        {
            get
            {
                // Returns the live list, so any change a caller makes alters the links directly.
                return mSlaves;
            }
            
        }

        private void CullDeadSlaves()
        {
            // Drops every slave whose Alive is false.
            mSlaves.RemoveAll(item => !item.Alive);
        }

        internal override void VirtualAudit()
        {
            // An empty link list only raises a warning notification.
            if (Slaves.Count == 0)
                GimbalGameManager.ScreenManager.PushNotification(new Notification("Warning: " + StaticData.DisplayName + " is not controlling any other turrets."));
        }

        public override void Update(GameTime gameTime)
        {

            // While inactive, the functions are cleared and slaves keep their last target angles.
            if (!mActive)
            {
                FunctionA = false;
                FunctionB = false;
                base.Update(gameTime);
                return;
            }

            // If the parent is not a turret mount, no slave is steered this frame.
            BaseTurretMount master = ParentAttachment as BaseTurretMount;
            if (master != null)
            {
                // The master's aim is turned into a shared frame by adding its mount angle, and
                // each slave then subtracts its own. For example, a master target of 0.2 at mount
                // 0.5 gives 0.7, and a slave mounted at 1.0 gets -0.3, so both point at 0.7.
                float targetAngle = master.TargetAngle + master.MountAngle;
                foreach (BaseTurretMount slave in mSlaves)
                {
                    slave.TargetAngle = targetAngle - slave.MountAngle;
                }
            }

            base.Update(gameTime);
        }

        public override List<Component> GetControlledComponents()
        {
            // Returns a copy, so callers can change the result without touching mSlaves.
            List<Component> result = new List<Component>();
            result.AddRange(mSlaves);
            return result;
        }

    }
}
