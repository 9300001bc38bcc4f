/*
 * Runs one game session's chat input callbacks, shutdown, player and vehicle lookups and player
 * dropping, plus the per-frame physics step that the main thread shares with helper threads.
 * DoPhysics runs on the main thread each frame while the helper loops repeat the same stages, with
 * thread gates A to E separating them: entity updates, removal of dead bullets, beams, vehicles
 * and flares, camera and collision passes, then dooming and the remaining removals. Between gates,
 * list work is shared out either by claiming chunks with TryGetChunk or, in the second helper, by
 * striding through indices by thread ID. One-off jobs run on whichever thread's TryGetJob
 * succeeds, after DoPhysics has reset them for the frame. StartThreads must run before the first
 * DoPhysics so the main thread holds an ID in every gate, and EndThreads walks the main thread
 * through the gates once more so the helpers leave their loops.
 */
using System;
using System.Threading;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Lidgren.Network;
using Bririnia.Crude;
using Bririnia.Gimbal.Parts;

namespace Bririnia.Gimbal
{
    public sealed partial class GimbalGameInstance : IScreen
    {
        /// <summary>
        /// Called when team chat input is confirmed; the sender must be the Typey control, or the
        /// cast throws. The control is queued in mControlsRemovalList and input is disabled until
        /// ready, then its OutputString goes through ChatSay as a team message from the client
        /// player.
        /// </summary>
        public void TeamChatEnterCallback(object sender, EventArgs e)
        {
            Typey typey = (Typey)sender;
            mControlsRemovalList.Add(typey);
            DisableInputUntilReady();
            ChatSay(new ChatMessage(this.World.ClientPlayer, typey.OutputString, MessageType.TeamChat, true));
        }

        /// <summary>
        /// Same steps as the team chat callback, but the text is sent as a game-wide message.
        /// </summary>
        public void GameChatEnterCallback(object sender, EventArgs e)
        {
            Typey typey = (Typey)sender;
            mControlsRemovalList.Add(typey);
            DisableInputUntilReady();
            ChatSay(new ChatMessage(this.World.ClientPlayer, typey.OutputString, MessageType.GameChat, true));
        }

        /// <summary>
        /// Same steps as the team chat callback, but the text is sent as an admin message.
        /// </summary>
        public void AdminChatEnterCallback(object sender, EventArgs e)
        {
            Typey typey = (Typey)sender;
            mControlsRemovalList.Add(typey);
            DisableInputUntilReady();
            ChatSay(new ChatMessage(this.World.ClientPlayer, typey.OutputString, MessageType.AdminChat, true));
        }

        /// <summary>
        /// Sends msg through the same ChatSay path as typed chat, tagged AdminChat and attributed
        /// to the client player, with no control to queue for removal.
        /// </summary>
        public void Announce(string msg)
        {
            ChatSay(new ChatMessage(this.World.ClientPlayer, msg, MessageType.AdminChat, true));
        }

        /// <summary>
        /// Closing chat without sending only queues the control for removal and disables input; the
        /// cast to IGUIControl throws if the sender is not one.
        /// </summary>
        public void ChatCloseCallback(object sender, EventArgs e)
        {
            mControlsRemovalList.Add((IGUIControl)sender);
            DisableInputUntilReady();
        }

        /// <summary>
        /// Sets the same Off state that CloseGameInstance sets, and nothing else.
        /// </summary>
        public void InitiateOpeningFadeIn()
        {
            mGameScreenState = GameScreenState.Off;
        }

        /// <summary>
        /// Tears the session down in order: the network first, then the helper threads are walked
        /// through the gates so they exit. After that the screen gives up control, notifications
        /// and sounds are cleared, and the console gets a termination line that is saved only when
        /// client logging is on.
        /// </summary>
        public void CloseGameInstance()
        {
            ShutdownNetwork();
            EndThreads();
            mGameScreenState = GameScreenState.Off;
            GimbalGameManager.ScreenManager.RelinquishControl(this, false);
            GimbalGameManager.ScreenManager.ClearNotifications();
            StopSounds();
            GimbalGameManager.Console.Push("Game Terminated.");
            if (GimbalGameManager.ClientOptions.Logging)
            {
                GimbalGameManager.Console.Save();
            }
        }

        /// <summary>
        /// Reflects mIsRunning, which StartThreads sets true and EndThreads sets false; the helper
        /// loops test the same flag after each pass through gate E.
        /// </summary>
        public bool IsRunning
        {
            get { return mIsRunning; }
        }

        public string MusicTrackName
        {
            get { return null; }
        }

        /// <summary>
        /// Stops the sounds held by every vehicle and projectile currently in the world lists, then
        /// the three cues held by this instance.
        /// </summary>
        public void StopSounds()
        {
            foreach (Vehicle vehicle in this.World.Vehicles)
            {
                vehicle.StopSounds();
            }
            foreach (BaseProjectile bullet in this.World.Bullets)
            {
                bullet.StopSounds();
            }
            GimbalGameManager.SoundManager.Stop(mScopeHumCue);
            GimbalGameManager.SoundManager.Stop(mWindSongCue);
            GimbalGameManager.SoundManager.Stop(mMusic);
        }

        public void ScreenWakeUpDudeYoureOn(GameTime gameTime)
        {
        }

        public World World
        {
            get { return mTheWorld; }
            private set { mTheWorld = value; }
        }

        #region [Gimbal Networking]

        #region [All]

        public CrudeServer NetServer
        {
            get { return mNetServer; }
        }

        public CrudeClient NetClient
        {
            get { return mNetClient; }
        }

        public string NetIP
        {
            get; set;
        }

        public System.Collections.Generic.List<Player> Players
        {
            get { return mPlayers; }
            private set { mPlayers = value; }
        }

        /// <summary>
        /// Linear search that returns the first player whose Soul has this serial number; players
        /// with no Soul are skipped, and null means no match.
        /// </summary>
        private Player GetPlayerBySerialNumber(uint serialNumber)
        {
            foreach (Player aPlatyer in Players)
            {
                if (aPlatyer.Soul!=null && aPlatyer.Soul.SerialNumber == serialNumber)
                {
                    return aPlatyer;
                }
            }
            return null;
        }

        /// <summary>
        /// Searches Players rather than the world, so a player with no vehicle can still be found;
        /// returns the first match or null.
        /// </summary>
        public Player GetPlayerByIDFromPlayers(int playerID)
        {
            foreach (Player player in Players)
            {
                if (player.PlayerID == playerID)
                {
                    return player;
                }
            }
            return null;
        }

        /// <summary>
        /// Finds a player only through a vehicle they own: returns the owner of the first world
        /// vehicle whose owner has this ID, or null if no vehicle matches.
        /// </summary>
        public Player GetPlayerByIDFromVehicles(int id)
        {
            foreach (var v in this.World.Vehicles)
            {
                if (v.OwnerPlayer.PlayerID == id)
                {
                    return v.OwnerPlayer;
                }
            }
            return null;
        }

        /// <summary>
        /// Compares the given connection with == against each player's Soul connection; players
        /// with no Soul are skipped, so null is returned for them just as for an unknown
        /// connection.
        /// </summary>
        public Player GetPlayerByConnection(NetConnection connection)
        {
            foreach (Player aPlatyer in Players)
            {
                if (aPlatyer.Soul != null && aPlatyer.Soul.Connection == connection)
                {
                    return aPlatyer;
                }
            }
            return null;
        }

        /// <summary>
        /// Vehicles flagged DeSynchedFromNetwork are never returned, even when their VehicleWorldID
        /// matches, so null can mean either no vehicle or only a desynched one.
        /// </summary>
        public Vehicle GetVehicleByID(int vehicleID)
        {

            foreach (Vehicle vehicle in this.World.Vehicles)
            {
                if (!vehicle.DeSynchedFromNetwork && vehicle.VehicleWorldID == vehicleID)
                {
                    return vehicle;
                }
            }
            return null;
        }

        /// <summary>
        /// Removes a player from this instance and from the world. On the host it also disconnects
        /// the player if their connection is ready, then tells every other ready remote player to
        /// drop them.
        /// </summary>
        private void DropPlayer(Player targetPlayer)
        {
            // If the camera was following a vehicle owned by this player, it is detached and its
            // drift is stopped by zeroing its velocity.
            if (this.World.Camera.Target != null)
            {
                if (this.World.Camera.Target.OwnerPlayer == targetPlayer)
                {
                    this.World.Camera.Target = null;
                    this.World.Camera.Physics.Velocity = Vector2.Zero;
                }
            }

            // Removal from Players happens before the broadcast loop, so the dropped player is
            // never sent their own drop message.
            Players.Remove(targetPlayer);
            this.World.RemovePlayer(targetPlayer);
            if (IsGameHost)
            {
                if (targetPlayer.ConnectionIsReady)
                {
                    targetPlayer.Soul.Connection.Disconnect("");
                }

                PlayerDropMessage msg = new PlayerDropMessage(new PlayerDropData(targetPlayer.PlayerID));

                // The client player is skipped because it is this host, which has already removed
                // the player above; players whose connection isn't ready get no message.
                foreach (Player player in Players)
                {
                    if (!player.IsClientPlayer && player.ConnectionIsReady)
                    {
                        NetServer.SendMessage(msg, player.Soul.Connection);
                    }
                    
                }
            }
        }

        #endregion [All]

        #endregion [Gimbal Networking]

        public GameLogicHandler GameLogicHandler
        {
            get { return mGameLogicHandler; }
            private set { mGameLogicHandler = value; }
        }

        public ServerOptions ServerOptions
        {
            get { return mServerOptions; }
            private set { mServerOptions = value; }
        }

        public HUD HUD
        {
            get { return mHUD; }
            private set { mHUD = value; }
        }

        public Chat Chat
        {
            get { return mChat; }
            private set { mChat = value; }
        }

        public ToolTipOverlay ToolTipOverlay
        {
            get { return mToolTipOverlay; }
            private set { mToolTipOverlay = value; }
        }

        #region Helper Threads

        /// <summary>
        /// The main thread takes its ID in each of the five gates before any helper starts.
        /// mIsRunning is set before the helpers start, so their while loops are entered at least
        /// once, and each thread in mHelperThreads is then started.
        /// </summary>
        private void StartThreads()
        {


            mMainThreadIDA = mThreadGateA.AddThread();
            mMainThreadIDB = mThreadGateB.AddThread();
            mMainThreadIDC = mThreadGateC.AddThread();
            mMainThreadIDD = mThreadGateD.AddThread();
            mMainThreadIDE = mThreadGateE.AddThread();

            mIsRunning = true;

            foreach (System.Threading.Thread thread in mHelperThreads)
            {
                thread.Start();
            }

        }

        /// <summary>
        /// Passes the main thread through gates A to D without doing any stage work, so helpers
        /// waiting there finish their current pass. mIsRunning is cleared before gate E, so after
        /// meeting there each helper's loop test fails and the helper returns; the threads are not
        /// joined here.
        /// </summary>
        private void EndThreads()
        {
            //Make sure no helper threads are inside a barrier
            mThreadGateA.WaitForOtherThreads(mMainThreadIDA);
            mThreadGateB.WaitForOtherThreads(mMainThreadIDB);
            mThreadGateC.WaitForOtherThreads(mMainThreadIDC);
            mThreadGateD.WaitForOtherThreads(mMainThreadIDD);

            //Signal that thread should kill themselves
            mIsRunning = false;

            //Trigger last run of all threads so they can exit
            mThreadGateE.WaitForOtherThreads(mMainThreadIDE);


        }

        /// <summary>
        /// Helper loop that mirrors DoPhysics stage by stage, sharing list work through TryGetChunk
        /// and one-off jobs through TryGetJob. Its gate IDs are taken on this thread at start, and
        /// threadIDA also indexes this thread's stopwatch and duration entry. Each pass runs from
        /// gate A to gate E.
        /// </summary>
        private void DoPhysicsHelper()
        {
            int threadIDA = mThreadGateA.AddThread();
            int threadIDB = mThreadGateB.AddThread();
            int threadIDC = mThreadGateC.AddThread();
            int threadIDD = mThreadGateD.AddThread();
            int threadIDE = mThreadGateE.AddThread();

            while (mIsRunning)
            {
                mThreadGateA.WaitForOtherThreads(threadIDA);
                // Times this thread's work from gate A until just before gate E, including its
                // waits at gates B to D.
                mThreadStopwatches[threadIDA].Reset();
                mThreadStopwatches[threadIDA].Start();

                List<BaseProjectile> bullets;
                // Each thread keeps claiming chunks of WORKCHUNKSIZE items until TryGetChunk
                // returns false, so the bullets are split among whichever threads reach this loop,
                // the main thread in DoPhysics included.
                while (this.World.Bullets.TryGetChunk(WORKCHUNKSIZE, out bullets))
                {
                    foreach (BaseProjectile bullet in bullets)
                    {
                        bullet.Update(mLocalGameTime);
                    }
                }

                List<Vehicle> vehicles;
                while (this.World.Vehicles.TryGetChunk(WORKCHUNKSIZE, out vehicles))
                {
                    foreach (Vehicle vehicle in vehicles)
                    {
                        vehicle.Update(mLocalGameTime);
                    }
                }

                List<BaseDecal> decals;
                while (this.World.BackgroundGlowyParticles.TryGetChunk(WORKCHUNKSIZE, out decals))
                {
                    foreach (BaseDecal decal in decals)
                    {
                        decal.Update(mLocalGameTime);
                    }
                }
                // The particle, glowy particle and trail lists are claimed in chunks of
                // WORKCHUNKSIZE2 instead.
                while (this.World.Particles.TryGetChunk(WORKCHUNKSIZE2, out decals))
                {
                    foreach (BaseDecal decal in decals)
                    {
                        // Decals attached to a parent are skipped in this pass.
                        if (decal.ParentAttachment == null)
                        {
                            decal.Update(mLocalGameTime);
                        }
                    }
                }
                while (this.World.GlowyParticles.TryGetChunk(WORKCHUNKSIZE2, out decals))
                {
                    foreach (BaseDecal decal in decals)
                    {
                        if (decal.ParentAttachment == null)
                        {
                            decal.Update(mLocalGameTime);
                        }
                    }
                }
                while (this.World.Trails.TryGetChunk(WORKCHUNKSIZE2, out decals))
                {
                    foreach (BaseDecal decal in decals)
                    {
                        decal.Update(mLocalGameTime);
                    }
                }
                while (this.World.GlowyTrails.TryGetChunk(WORKCHUNKSIZE2, out decals))
                {
                    foreach (BaseDecal decal in decals)
                    {
                        decal.Update(mLocalGameTime);
                    }
                }
                // Gate B: every thread has finished the update pass before any dead bullets,
                // beams, vehicles or flares are removed from their lists.
                mThreadGateB.WaitForOtherThreads(threadIDB);

                // Flushing changes lists that other threads chunk through, so it sits between
                // gates B and C, where no thread iterates those lists; each flush runs only on the
                // thread whose TryGetJob succeeds.
                if (mJobFlushBullets.TryGetJob())
                {
                    this.World.Bullets.Flush(delegate (BaseProjectile item)
                    {
                        return !item.Alive;
                    });
                }
                if (mJobFlushBeams.TryGetJob())
                {
                    this.World.LaserBeams.Flush((item) => !item.Alive);
                }
                if (mJobFlushVehicles.TryGetJob())
                {
                    this.World.Vehicles.Flush((item) => !item.Alive);
                }
                if (mJobFlushFlares.TryGetJob())
                {
                    this.World.Flares.Flush((item) => !item.Alive);
                }
                // Gate C: the lists are compacted before the camera update and the collision
                // passes read them.
                mThreadGateC.WaitForOtherThreads(threadIDC);


                if (mJobUpdateCamera.TryGetJob())
                {
                    this.World.Camera.Update(mLocalGameTime);
                }
                if (GimbalGameManager.ClientOptions.BackgroundDustOn)
                {
                    if (mJobUpdateDebris.TryGetJob())
                    {
                        this.World.DebrisField.Update(mLocalGameTime);
                    }
                }


                // The vehicle pair pass runs whole on the thread that claims the job. All flags
                // are set true, then each unordered pair is checked once: with four vehicles,
                // index 0 pairs with 1, 2 and 3, index 1 with 2 and 3, and index 2 with 3, six
                // calls. Only then is TempClearedForClipping copied to ClearedForClipping, so
                // readers during the pass still see the previous frame's value.
                if (mJobCollisions.TryGetJob())
                {

                    for (int i = 0; i < this.World.Vehicles.Count; i++)
                    {
                        this.World.Vehicles[i].TempClearedForClipping = true;
                    };

                    for (int i = 0; i < this.World.Vehicles.Count; i++)
                    {
                        int j = i + 1;
                        for (int k = j; k < this.World.Vehicles.Count; k++)
                        {
                            this.World.DoCollisions(this.World.Vehicles[i], this.World.Vehicles[k], mLocalGameTime);
                        }
                    }

                    for (int i = 0; i < this.World.Vehicles.Count; i++)
                    {
                        this.World.Vehicles[i].ClearedForClipping = this.World.Vehicles[i].TempClearedForClipping;
                    };
                }


                // Bullet, beam and explosion collisions are chunked again so that all threads
                // share them.
                while (this.World.Bullets.TryGetChunk(WORKCHUNKSIZE, out bullets))
                {
                    foreach (BaseProjectile bullet in bullets)
                    {
                        this.World.DoBulletCollisions(bullet, mLocalGameTime);
                    }
                }

                List<BaseLaserBeam> beams;
                while (this.World.LaserBeams.TryGetChunk(WORKCHUNKSIZE, out beams))
                {
                    foreach (BaseLaserBeam beam in beams)
                    {
                        this.World.DoBeamCollisions(beam, mLocalGameTime);
                    }
                }
                List<Explosion> explosions;
                while (this.World.Explosions.TryGetChunk(WORKCHUNKSIZE, out explosions))
                {
                    foreach (Explosion e in explosions)
                    {
                        this.World.DoExplosions(e);
                    }
                }
                // Gate D: all collision work is complete before dooming, dropping and the
                // remaining flushes.
                mThreadGateD.WaitForOtherThreads(threadIDD);

                // The predicate passed to these two Flush calls returns false for every component,
                // so none is removed on that account before DoomDoomedComponents and
                // DropDroppingComponents run.
                if (mJobDoom.TryGetJob())
                {
                    this.World.DoomedComponents.Flush(delegate (Component Item)
                    {
                        return false;
                    });
                    this.World.DoomDoomedComponents();
                    this.World.DroppingComponents.Flush(delegate (Component Item)
                    {
                        return false;
                    });
                    this.World.DropDroppingComponents();
                }

                // Each remaining list has its own job, so different threads may flush different
                // lists at the same time.
                if (mJobFlushExplosions.TryGetJob())
                {
                    this.World.Explosions.Flush(delegate (Explosion item)
                    {
                        return !item.Alive;
                    });
                }
                if (mJobFlushBackgroundGlowyParticles.TryGetJob())
                {
                    this.World.BackgroundGlowyParticles.Flush(delegate (BaseDecal item)
                    {
                        return !item.Alive;
                    });
                }
                if (mJobFlushParticles.TryGetJob())
                {
                    this.World.Particles.Flush(delegate (BaseDecal item)
                    {
                        return !item.Alive;
                    });
                }
                if (mJobFlushGlowyParticles.TryGetJob())
                {
                    this.World.GlowyParticles.Flush(delegate (BaseDecal item)
                    {
                        return !item.Alive;
                    });
                }
                if (mJobFlushTrails.TryGetJob())
                {
                    this.World.Trails.Flush(delegate (BaseDecal item)
                    {
                        return !item.Alive;
                    });
                }
                if (mJobFlushGlowyTrails.TryGetJob())
                {
                    this.World.GlowyTrails.Flush(delegate (BaseDecal item)
                    {
                        return !item.Alive;
                    });
                }
                if (mJobFlushAntiAirSites.TryGetJob())
                {
                    this.World.AntiAirSites.Flush(delegate (AntiAirSite item)
                    {
                        return !item.Alive;
                    });
                }
                // The pass duration is recorded here, so it does not include the wait at gate E.
                mThreadStopwatches[threadIDA].Stop();
                mThreadDuration[threadIDA].PackNewValue((float)new TimeSpan(mThreadStopwatches[threadIDA].ElapsedTicks).TotalMilliseconds);
                // Gate E ends the frame. After it the loop tests mIsRunning again, which
                // EndThreads clears before reaching this gate.
                mThreadGateE.WaitForOtherThreads(threadIDE);
            }
        }
        /// <summary>
        /// Helper loop with the same gates and jobs, but list work is split by index striding
        /// instead of chunk claiming: a thread handles indices threadIDA, threadIDA + mNumThreads,
        /// and so on. With mNumThreads at 4, the thread whose ID is 1 takes items 1, 5, 9. The
        /// items are covered exactly once only if the gate A IDs of the threads sharing the work
        /// run from 0 to mNumThreads - 1.
        /// </summary>
        private void DoPhysicsHelper2()
        {
            int threadIDA = mThreadGateA.AddThread();
            int threadIDB = mThreadGateB.AddThread();
            int threadIDC = mThreadGateC.AddThread();
            int threadIDD = mThreadGateD.AddThread();
            int threadIDE = mThreadGateE.AddThread();

            while (mIsRunning)
            {
                mThreadGateA.WaitForOtherThreads(threadIDA);
                mThreadStopwatches[threadIDA].Reset();
                mThreadStopwatches[threadIDA].Start();

                for (int i = threadIDA; i < this.World.Bullets.Count; i += mNumThreads)
                {
                    //Update projectile
                    this.World.Bullets[i].Update(mLocalGameTime);
                }

                for (int i = threadIDA; i < this.World.Vehicles.Count; i += mNumThreads)
                {
                    //Update vehicle
                    this.World.Vehicles[i].Update(mLocalGameTime);
                    // Records which thread updated this vehicle in this frame.
                    this.World.Vehicles[i].ThreadID = threadIDA;
                }

                for (int i = threadIDA; i < this.World.BackgroundGlowyParticles.Count; i += mNumThreads)
                {
                    this.World.BackgroundGlowyParticles[i].Update(mLocalGameTime);
                }

                for (int i = threadIDA; i < this.World.Particles.Count; i += mNumThreads)
                {
                    if (this.World.Particles[i].ParentAttachment == null)
                    {
                        this.World.Particles[i].Update(mLocalGameTime);
                    }
                }
                for (int i = threadIDA; i < this.World.GlowyParticles.Count; i += mNumThreads)
                {
                    if (this.World.GlowyParticles[i].ParentAttachment == null)
                    {
                        this.World.GlowyParticles[i].Update(mLocalGameTime);
                    }
                }
                for (int i = threadIDA; i < this.World.Trails.Count; i += mNumThreads)
                {
                    this.World.Trails[i].Update(mLocalGameTime);
                }
                for (int i = threadIDA; i < this.World.GlowyTrails.Count; i += mNumThreads)
                {
                    this.World.GlowyTrails[i].Update(mLocalGameTime);
                }


                // Here each thread resets the collision flags for its own stripe before gate B,
                // not inside a collision job as in DoPhysicsHelper.
                for (int i = threadIDA; i < this.World.Vehicles.Count; i += mNumThreads)
                {
                    //Reset collision flags for this cycle
                    this.World.Vehicles[i].TempClearedForClipping = true;
                }


                mThreadGateB.WaitForOtherThreads(threadIDB);
                if (mJobFlushBullets.TryGetJob())
                {
                    this.World.Bullets.Flush(delegate (BaseProjectile item)
                    {
                        return !item.Alive;
                    });
                }
                if (mJobFlushBeams.TryGetJob())
                {
                    this.World.LaserBeams.Flush((item) => !item.Alive);
                }
                if (mJobFlushVehicles.TryGetJob())
                {
                    this.World.Vehicles.Flush((item) => !item.Alive);
                }
                if (mJobFlushFlares.TryGetJob())
                {
                    this.World.Flares.Flush((item) => !item.Alive);
                }

                mThreadGateC.WaitForOtherThreads(threadIDC);
                // The camera and debris updates stay one-off jobs, exactly as in the chunked loop.
                if (mJobUpdateCamera.TryGetJob())
                {
                    this.World.Camera.Update(mLocalGameTime);
                }
                if (GimbalGameManager.ClientOptions.BackgroundDustOn)
                {
                    if (mJobUpdateDebris.TryGetJob())
                    {
                        this.World.DebrisField.Update(mLocalGameTime);
                    }
                }

                // Vehicle pairs are split by the first index only. A thread takes row i of the
                // pair triangle and checks it against every later vehicle, so rows near the start
                // hold more pairs than rows near the end.
                for (int i = threadIDA; i < this.World.Vehicles.Count; i += mNumThreads)
                {
                    for (int j = (i + 1); j < this.World.Vehicles.Count; j++)
                    {
                        this.World.DoCollisions(this.World.Vehicles[i], this.World.Vehicles[j], mLocalGameTime);
                    }
                }


                // Bullet, beam and explosion collisions use the same stride split as the updates.
                for (int i = threadIDA; i < this.World.Bullets.Count; i += mNumThreads)
                {
                    this.World.DoBulletCollisions(this.World.Bullets[i], mLocalGameTime);
                }

                for (int i = threadIDA; i < this.World.LaserBeams.Count; i += mNumThreads)
                {
                    this.World.DoBeamCollisions(this.World.LaserBeams[i], mLocalGameTime);
                }
                for (int i = threadIDA; i < this.World.Explosions.Count; i += mNumThreads)
                {
                    this.World.DoExplosions(this.World.Explosions[i]);
                }


                mThreadGateD.WaitForOtherThreads(threadIDD);


                if (mJobDoom.TryGetJob())
                {
                    this.World.DoomedComponents.Flush(delegate (Component Item)
                    {
                        return false;
                    });
                    this.World.DoomDoomedComponents();
                    this.World.DroppingComponents.Flush(delegate (Component Item)
                    {
                        return false;
                    });
                    this.World.DropDroppingComponents();
                }

                if (mJobFlushExplosions.TryGetJob())
                {
                    this.World.Explosions.Flush(delegate (Explosion item)
                    {
                        return !item.Alive;
                    });
                }
                if (mJobFlushBackgroundGlowyParticles.TryGetJob())
                {
                    this.World.BackgroundGlowyParticles.Flush(delegate (BaseDecal item)
                    {
                        return !item.Alive;
                    });
                }
                if (mJobFlushParticles.TryGetJob())
                {
                    this.World.Particles.Flush(delegate (BaseDecal item)
                    {
                        return !item.Alive;
                    });
                }
                if (mJobFlushGlowyParticles.TryGetJob())
                {
                    this.World.GlowyParticles.Flush(delegate (BaseDecal item)
                    {
                        return !item.Alive;
                    });
                }
                if (mJobFlushTrails.TryGetJob())
                {
                    this.World.Trails.Flush(delegate (BaseDecal item)
                    {
                        return !item.Alive;
                    });
                }
                if (mJobFlushGlowyTrails.TryGetJob())
                {
                    this.World.GlowyTrails.Flush(delegate (BaseDecal item)
                    {
                        return !item.Alive;
                    });
                }
                if (mJobFlushAntiAirSites.TryGetJob())
                {
                    this.World.AntiAirSites.Flush(delegate (AntiAirSite item)
                    {
                        return !item.Alive;
                    });
                }
                mThreadStopwatches[threadIDA].Stop();
                mThreadDuration[threadIDA].PackNewValue((float)new TimeSpan(mThreadStopwatches[threadIDA].ElapsedTicks).TotalMilliseconds);
                mThreadGateE.WaitForOtherThreads(threadIDE);
            }
        }
        #endregion Helper Threads



        #region Update Code

        /// <summary>
        /// Main-thread side of one physics frame, run alongside the helper loops. Every one-off job
        /// is reset before gate A so it can be claimed this frame, and the main thread then does
        /// the same stage work as the helpers between the gates. Updates always use mLocalGameTime;
        /// gameTime only drives the physics FPS counter.
        /// </summary>
        private void DoPhysics(GameTime gameTime)
        {
            mPhysicsFPSCounter.TriggerCount(gameTime);

            //Reset lag re-distribution triggers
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

            // Gate A releases the helpers into the frame. The jobs must already be reset by now,
            // because a helper can call TryGetJob as soon as it passes gate B.
            mThreadGateA.WaitForOtherThreads(mMainThreadIDA);

            List<BaseProjectile> bullets;
            while (this.World.Bullets.TryGetChunk(WORKCHUNKSIZE, out bullets))
            {
                foreach (BaseProjectile bullet in bullets)
                {
                    bullet.Update(mLocalGameTime);
                }
            }

            List<Vehicle> vehicles;
            while (this.World.Vehicles.TryGetChunk(WORKCHUNKSIZE, out vehicles))
            {
                foreach (Vehicle vehicle in vehicles)
                {
                    vehicle.Update(mLocalGameTime);
                }
            }


            List<BaseDecal> decals;
            while (this.World.BackgroundGlowyParticles.TryGetChunk(WORKCHUNKSIZE, out decals))
            {
                foreach (BaseDecal decal in decals)
                {
                    decal.Update(mLocalGameTime);
                }
            }
            while (this.World.Particles.TryGetChunk(WORKCHUNKSIZE2, out decals))
            {
                foreach (BaseDecal decal in decals)
                {
                    if (decal.ParentAttachment == null)
                    {
                        decal.Update(mLocalGameTime);
                    }
                }
            }
            while (this.World.GlowyParticles.TryGetChunk(WORKCHUNKSIZE2, out decals))
            {
                foreach (BaseDecal decal in decals)
                {
                    if (decal.ParentAttachment == null)
                    {
                        decal.Update(mLocalGameTime);
                    }
                }
            }
            while (this.World.Trails.TryGetChunk(WORKCHUNKSIZE2, out decals))
            {
                foreach (BaseDecal decal in decals)
                {
                    decal.Update(mLocalGameTime);
                }
            }
            while (this.World.GlowyTrails.TryGetChunk(WORKCHUNKSIZE2, out decals))
            {
                foreach (BaseDecal decal in decals)
                {
                    decal.Update(mLocalGameTime);
                }
            }

            // Gate B: all update work is done before the first round of flushes.
            mThreadGateB.WaitForOtherThreads(mMainThreadIDB);

            if (mJobFlushBullets.TryGetJob())
            {
                this.World.Bullets.Flush(delegate (BaseProjectile item)
                {
                    return !item.Alive;
                });
            }
            if (mJobFlushBeams.TryGetJob())
            {
                this.World.LaserBeams.Flush((item) => !item.Alive);
            }
            if (mJobFlushVehicles.TryGetJob())
            {
                this.World.Vehicles.Flush((item) => !item.Alive);
            }
            if (mJobFlushFlares.TryGetJob())
            {
                this.World.Flares.Flush((item) => !item.Alive);
            }

            mThreadGateC.WaitForOtherThreads(mMainThreadIDC);

            // The four flush jobs used between gates B and C are reset again after gate C, so the
            // vehicle and bullet flushes can be claimed a second time after gate D. Only this
            // method checks those two jobs there, so this thread performs both second flushes.
            mJobFlushBullets.Reset();
            mJobFlushBeams.Reset();
            mJobFlushVehicles.Reset();
            mJobFlushFlares.Reset();

            if (mJobUpdateCamera.TryGetJob())
            {
                this.World.Camera.Update(mLocalGameTime);
            }
            if (GimbalGameManager.ClientOptions.BackgroundDustOn)
            {
                if (mJobUpdateDebris.TryGetJob())
                {
                    this.World.DebrisField.Update(mLocalGameTime);
                }
            }

            // Same one-off vehicle pair pass as in DoPhysicsHelper; whichever thread claims it,
            // the others move straight on to the chunked bullet collisions.
            if (mJobCollisions.TryGetJob())
            {
                for (int i = 0; i < this.World.Vehicles.Count; i++)
                {
                    this.World.Vehicles[i].TempClearedForClipping = true;
                };

                for (int i = 0; i < this.World.Vehicles.Count; i++)
                {
                    int j = i + 1;
                    for (int k = j; k < this.World.Vehicles.Count; k++)
                    {
                        this.World.DoCollisions(this.World.Vehicles[i], this.World.Vehicles[k], mLocalGameTime);
                    }
                }

                for (int i = 0; i < this.World.Vehicles.Count; i++)
                {
                    this.World.Vehicles[i].ClearedForClipping = this.World.Vehicles[i].TempClearedForClipping;
                }
            }

            while (this.World.Bullets.TryGetChunk(WORKCHUNKSIZE, out bullets))
            {
                foreach (BaseProjectile bullet in bullets)
                {
                    this.World.DoBulletCollisions(bullet, mLocalGameTime);
                }
            }

            List<BaseLaserBeam> beams;
            while (this.World.LaserBeams.TryGetChunk(WORKCHUNKSIZE, out beams))
            {
                foreach (BaseLaserBeam beam in beams)
                {
                    this.World.DoBeamCollisions(beam, mLocalGameTime);
                }
            }
            List<Explosion> explosions;
            while (this.World.Explosions.TryGetChunk(WORKCHUNKSIZE, out explosions))
            {
                foreach (Explosion e in explosions)
                {
                    this.World.DoExplosions(e);
                }
            }


            // Gate D: all collision work is done before dooming and the final flushes.
            mThreadGateD.WaitForOtherThreads(mMainThreadIDD);

            if (mJobDoom.TryGetJob())
            {
                this.World.DoomedComponents.Flush(delegate (Component Item)
                {
                    return false;
                });
                this.World.DoomDoomedComponents();
                this.World.DroppingComponents.Flush(delegate (Component Item)
                {
                    return false;
                });
                this.World.DropDroppingComponents();
            }

            // Second removal of vehicles and bullets, after collisions and dooming, so items that
            // are no longer Alive after those stages leave the lists before the frame ends.
            if (mJobFlushVehicles.TryGetJob())
            {
                this.World.Vehicles.Flush((item) => !item.Alive);
            }
            if (mJobFlushBullets.TryGetJob())
            {
                this.World.Bullets.Flush(delegate (BaseProjectile item)
                {
                    return !item.Alive;
                });
            }

            if (mJobFlushExplosions.TryGetJob())
            {
                this.World.Explosions.Flush(delegate (Explosion item)
                {
                    return !item.Alive;
                });
            }
            if (mJobFlushBackgroundGlowyParticles.TryGetJob())
            {
                this.World.BackgroundGlowyParticles.Flush(delegate (BaseDecal item)
                {
                    return !item.Alive;
                });
            }
            if (mJobFlushParticles.TryGetJob())
            {
                this.World.Particles.Flush(delegate (BaseDecal item)
                {
                    return !item.Alive;
                });
            }
            if (mJobFlushGlowyParticles.TryGetJob())
            {
                this.World.GlowyParticles.Flush(delegate (BaseDecal item)
                {
                    return !item.Alive;
                });
            }
            if (mJobFlushTrails.TryGetJob())
            {
                this.World.Trails.Flush(delegate (BaseDecal item)
                {
                    return !item.Alive;
                });
            }
            if (mJobFlushGlowyTrails.TryGetJob())
            {
                this.World.GlowyTrails.Flush(delegate (BaseDecal item)
                {
                    return !item.Alive;
                });
            }
            if (mJobFlushAntiAirSites.TryGetJob())
            {
                this.World.AntiAirSites.Flush(delegate (AntiAirSite item)
                {
                    return !item.Alive;
                });
            }


            // The main thread joins gate E last in its frame. Returning from it means every helper
            // has finished the pass, and each helper then loops back to wait at gate A for the
            // next DoPhysics call.
            mThreadGateE.WaitForOtherThreads(mMainThreadIDE);
        }
        #endregion Update Code
    }
}
