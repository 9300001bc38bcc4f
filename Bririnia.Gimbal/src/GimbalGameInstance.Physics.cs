/*
 * Runs one multithreaded physics step for the game instance and provides its screen flags and
 * stored input state. Each participant in the step works on every mNumThreads-th item of each
 * world list, starting at its own thread ID. Five gates, A to E, split the step into stages:
 * entity updates, a first flush of dead items, collisions, doom and drop handling with a second
 * flush, and a final wait. One-off tasks such as flushes run only when TryGetJob succeeds on a job
 * object that was Reset earlier in the step. ResetInput clears the three input states and hands
 * fresh copies to the client player's soul.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Bririnia.Gimbal.Parts;
using System.ServiceModel.Syndication;
using Lidgren.Network;
using System.Windows.Forms;

namespace Bririnia.Gimbal
{
    public sealed partial class GimbalGameInstance : IScreen
    {
        public bool LoadAsynchronously => true;
        /// <summary>
        /// Each read builds a new HeavyLoadingScreen for this instance.
        /// </summary>
        public IScreen LoadingScreen => new HeavyLoadingScreen(this);
        public bool LoadIsComplete
        {
            get
            {
                return mLoadIsComplete;
            }
            set
            {
                mLoadIsComplete = value;
            }
        }
        public bool ShowsThrough => false;

        public bool ShowsMouse
        {
            get
            {
                // Example cases. When the primary vehicle is alive and the player is not
                // spectating, the cursor shows only while hovering over a button. When the player
                // is spectating with an unscoped camera and machinima mode off, the cursor always
                // shows. When the vehicle is dead and the player is not spectating, the cursor
                // also always shows.
                return ((World.ClientPlayer.PrimaryVehicle.Alive || IsSpectating) && !(IsSpectating && !World.Camera.IsScoped && !mMachinimaMode)) ? mHoveringOverAButton : true;
            }
        }

        //##############################################################################//
        //------------------------------------PHYSICS-----------------------------------//

        private void DoPhysics2(GameTime gameTime)
        {
            // Frames are counted against mLocalGameTime, the same clock passed to every Update in
            // this step.
            mPhysicsFPSCounter.TriggerCount(mLocalGameTime);


            // Every job is re-armed before gate A, so each TryGetJob later in this step can
            // succeed once more.
            mJobFlushVehicles.Reset();
            mJobFlushBullets.Reset();
            mJobFlushBeams.Reset();
            mJobFlushFlares.Reset();

            mJobFlushExplosions.Reset();

            mJobFlushParticles.Reset();
            mJobFlushGlowyParticles.Reset();
            mJobFlushTrails.Reset();
            mJobFlushGlowyTrails.Reset();
            mJobFlushBackgroundClouds.Reset();
            mJobFlushBackgroundGlowyParticles.Reset();
            mJobUpdateDebris.Reset();
            mJobUpdateClouds.Reset();
            mJobUpdateCamera.Reset();

            mJobCollisions.Reset();
            mJobDoom.Reset();
            mJobDrop.Reset();

            mJobFlushAntiAirSites.Reset();

            // After gate A, each loop takes this thread's share by striding from its ID. For
            // example, with mNumThreads 4 and ID 1, it visits indices 1, 5, 9 and so on.
            mThreadGateA.WaitForOtherThreads(mMainThreadIDA);
            for (int i = mMainThreadIDA; i < World.Bullets.Count; i += mNumThreads)
            {
                World.Bullets[i].Update(mLocalGameTime);
            }
            for (int i = mMainThreadIDA; i < World.Vehicles.Count; i += mNumThreads)
            {
                World.Vehicles[i].Update(mLocalGameTime);
                // Records which thread ID last updated this vehicle.
                World.Vehicles[i].ThreadID = mMainThreadIDA;
            }
            for (int i = mMainThreadIDA; i < World.BackgroundGlowyParticles.Count; i += mNumThreads)
            {
                World.BackgroundGlowyParticles[i].Update(mLocalGameTime);
            }
            for (int i = mMainThreadIDA; i < World.Particles.Count; i += mNumThreads)
            {
                // Particles with a ParentAttachment are skipped here and are not updated by this
                // loop.
                if (World.Particles[i].ParentAttachment == null)
                {
                    World.Particles[i].Update(mLocalGameTime);
                }
            }
            for (int i = mMainThreadIDA; i < World.GlowyParticles.Count; i += mNumThreads)
            {
                if (World.GlowyParticles[i].ParentAttachment == null)
                {
                    World.GlowyParticles[i].Update(mLocalGameTime);
                }
            }
            for (int i = mMainThreadIDA; i < World.Trails.Count; i += mNumThreads)
            {
                World.Trails[i].Update(mLocalGameTime);
            }
            for (int i = mMainThreadIDA; i < World.GlowyTrails.Count; i += mNumThreads)
            {
                World.GlowyTrails[i].Update(mLocalGameTime);
            }
            for (int i = mMainThreadIDA; i < World.Vehicles.Count; i += mNumThreads)
            {
                // The clipping clearance is written to a temporary flag first. It is copied into
                // ClearedForClipping only in the second vehicle flush, after gate D.
                World.Vehicles[i].TempClearedForClipping = true;
            }

            // Gate B makes sure every update has finished before Flush compacts the lists that the
            // strided loops index.
            mThreadGateB.WaitForOtherThreads(mMainThreadIDB);
            if (mJobFlushBullets.TryGetJob()) { World.Bullets.Flush(Item => !Item.Alive); }
            if (mJobFlushBeams.TryGetJob()) { World.LaserBeams.Flush(Item => !Item.Alive); }
            if (mJobFlushVehicles.TryGetJob()) { World.Vehicles.Flush(Item => !Item.Alive); }
            if (mJobFlushFlares.TryGetJob()) { World.Flares.Flush(Item => !Item.Alive); }

            // Gate C waits for the first flushes to finish before these four jobs are re-armed and
            // collisions start, so list counts stay fixed during collision tests.
            mThreadGateC.WaitForOtherThreads(mMainThreadIDC);
            mJobFlushBullets.Reset();
            mJobFlushBeams.Reset();
            mJobFlushVehicles.Reset();
            mJobFlushFlares.Reset();

            if (mJobUpdateCamera.TryGetJob()) { World.Camera.Update(mLocalGameTime); }
            if (GimbalGameManager.ClientOptions.BackgroundDustOn && mJobUpdateDebris.TryGetJob()) { World.DebrisField.Update(mLocalGameTime); }

            // Each vehicle i is tested only against later vehicles j, so each unordered pair is
            // checked once. With 3 vehicles the pairs are (0,1), (0,2) and (1,2), and the stride
            // splits the rows between threads.
            for (int i = mMainThreadIDA; i < World.Vehicles.Count; i += mNumThreads)
            {
                for (int j = i + 1; j < World.Vehicles.Count; j++)
                {
                    World.DoCollisions(World.Vehicles[i], World.Vehicles[j], mLocalGameTime);
                }
            }
            for (int i = mMainThreadIDA; i < World.Bullets.Count; i += mNumThreads)
            {
                World.DoBulletCollisions(World.Bullets[i], mLocalGameTime);
            }
            for (int i = mMainThreadIDA; i < World.LaserBeams.Count; i += mNumThreads)
            {
                World.DoBeamCollisions(World.LaserBeams[i], mLocalGameTime);
            }
            for (int i = mMainThreadIDA; i < World.Explosions.Count; i += mNumThreads)
            {
                World.DoExplosions(World.Explosions[i]);
            }

            // Gate D waits for all collision work to end before components are doomed or dropped
            // and lists are compacted again.
            mThreadGateD.WaitForOtherThreads(mMainThreadIDD);

            if (mJobDoom.TryGetJob())
            {
                // This Flush uses a predicate that is false for every item, and it runs before
                // DoomDoomedComponents. The drop pair below follows the same order.
                World.DoomedComponents.Flush((Component Item) => { return false; });
                World.DoomDoomedComponents();
                World.DroppingComponents.Flush((Component Item) => { return false; });
                World.DropDroppingComponents();
            }

            // This second vehicle and bullet flush uses jobs that were reset after gate C. It
            // removes items that died during collisions in this step. The vehicle flush first
            // commits every vehicle's clipping flag, so no thread indexes the list it compacts.
            if (mJobFlushVehicles.TryGetJob())
            {
                for (int i = 0; i < World.Vehicles.Count; i++)
                {
                    World.Vehicles[i].ClearedForClipping = World.Vehicles[i].TempClearedForClipping;
                }
                World.Vehicles.Flush(Item => !Item.Alive);
            }
            if (mJobFlushBullets.TryGetJob()) { World.Bullets.Flush(Item => !Item.Alive); }
            if (mJobFlushExplosions.TryGetJob()) { World.Explosions.Flush(Item => !Item.Alive); }

            if (mJobFlushBackgroundGlowyParticles.TryGetJob()) { World.BackgroundGlowyParticles.Flush(Item => !Item.Alive); }
            if (mJobFlushParticles.TryGetJob()) { World.Particles.Flush(Item => !Item.Alive); }
            if (mJobFlushGlowyParticles.TryGetJob()) { World.GlowyParticles.Flush(Item => !Item.Alive); }
            if (mJobFlushTrails.TryGetJob()) { World.Trails.Flush(Item => !Item.Alive); }
            if (mJobFlushGlowyTrails.TryGetJob()) { World.GlowyTrails.Flush(Item => !Item.Alive); }

            if (mJobFlushAntiAirSites.TryGetJob()) { World.AntiAirSites.Flush(Item => !Item.Alive); }

            // Gate E holds every participant until all final flushes are done, so no thread starts
            // on lists that are still being compacted.
            mThreadGateE.WaitForOtherThreads(mMainThreadIDE);

        }

        //##############################################################################//
        //-----------------------------EXPOSED INPUT DATA-------------------------------//

        private Microsoft.Xna.Framework.Input.KeyboardState KeyboardState
        {
            get; set;
        }

        private BririniaPadState BririniaPadState
        {
            get; set;
        }

        private Microsoft.Xna.Framework.Input.MouseState MouseState
        {
            get; set;
        }

        /// <summary>
        /// All three states are replaced with default values, and the client player's soul gets an
        /// InputTrio built from them, so input read earlier does not carry over.
        /// </summary>
        private void ResetInput()
        {
            KeyboardState = new KeyboardState();
            BririniaPadState = new BririniaPadState();
            MouseState = new MouseState();
            World.ClientPlayer.Soul.InputData = new InputTrio(KeyboardState, BririniaPadState, MouseState);
        }
    }
}
