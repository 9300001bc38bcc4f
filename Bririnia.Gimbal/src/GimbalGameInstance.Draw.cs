/*
 * Renders one frame of the game screen as a fixed stack of sprite-batch passes, and it also runs
 * the screen's short opening state machine. The passes go in order: world layers under the camera
 * transform, a screen-space tunnel-vision overlay, additive glowing world effects, the bloom
 * shader components, a speed-driven plaid overlay with the scope, and finally the HUD, chat,
 * scores and debug readouts. Several fields are shared with the rest of the class: the profiling
 * counters are read back here as bars, the feeler list is drained here, and the per-frame chat
 * width and squeeze flag are set here. The time this method spends is measured and stored for
 * later frames.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Lidgren.Network;
using Bririnia.Gimbal.Parts;

namespace Bririnia.Gimbal
{
    public sealed partial class GimbalGameInstance : IScreen
    {
        /// <summary>
        /// The opening state changes run before the draw gate, so they advance even on calls where
        /// the gate skips rendering. Inside the gate, each batch that uses Deferred sort mode draws
        /// sprites in the order they are submitted, so later passes cover earlier ones.
        /// </summary>
        public void ScreenDraw( GameTime gameTime, SpriteBatch spriteBatch )
        {
            // On the first call the screen moves from NotReady to Opening. It stamps the start
            // time that the fade-to-black at the end of this method and the one-second Playing
            // transition both measure from, then calls DeScope.
            if ( mGameScreenState == GameScreenState.NotReady )
            {
                mGameScreenState = GameScreenState.Opening;
                mScreenStartTime = ( float )gameTime.TotalGameTime.TotalSeconds;
                DeScope();
            }

            // The opening phase lasts just over one second of game time. For example, with a start
            // stamp of 10.0 s the state flips to Playing on the first call after 11.0 s.
            if ( ( gameTime.TotalGameTime.TotalSeconds - mScreenStartTime ) > 1 && mGameScreenState == GameScreenState.Opening )
            {
                mGameScreenState = GameScreenState.Playing;
            }

            // All rendering and all profiling happen only when TryUseGate returns true; otherwise
            // this call draws nothing at all.
            if ( mDrawGate.TryUseGate( gameTime ) )
            {
                // The stopwatch is reset and restarted for every gated call, so mDrawDuration
                // later holds the time of this single draw rather than a running total.
                mDrawStopwatch.Reset();
                mDrawStopwatch.Start();

                // This early return comes before the FPS counter is triggered and before the draw
                // duration is recorded, so frames drawn before loading finishes are neither
                // counted nor timed.
                if ( !LoadIsComplete )
                    return;

                mDrawFPSCounter.TriggerCount( gameTime );

                World.DrawBelowPlayfield( gameTime, spriteBatch );

                // Every world-space pass is skipped unless Camera.Z is below -0.02. For example, Z
                // = -0.5 draws the world, while Z = -0.01 draws only the screen-space overlays and
                // the HUD.
                float tunnelVisionEndZoom = 0.02f;
                
                if ( World.Camera.Z < -tunnelVisionEndZoom )
                {
                    // This batch uses the camera transform, so every position given in it is in
                    // world coordinates.
                    spriteBatch.Begin( SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, World.Camera.GetCameraTransform() );

                    foreach ( Vehicle vehicle in World.Vehicles )
                    {
                        // Team highlights are drawn first so that the vehicle sprites submitted in
                        // the next loop land on top of them. Only live primary vehicles whose
                        // owner is not a spectator get a highlight.
                        if ( vehicle.Alive && vehicle.IsPrimaryVehicle && vehicle.OwnerPlayer.Team.Num != TeamNum.Spectators )
                        {
                            {
                                Color color = vehicle.OwnerPlayer.Team.GetColor( TeamColorType.LightColor );
                                // The team light colour is faded by RenderVisibility * 0.05, so a
                                // fully visible vehicle yields a factor of 0.05 and the highlight
                                // stays faint.
                                color = Utility.MultiplyAlpha( color, vehicle.RenderVisibility * 0.05f );
                                // Scale follows the core's outer radius, and the sprite pivots on
                                // texel (256, 256). For example, an OuterRadius of 100 gives scale
                                // 2.
                                float scale = vehicle.CoreComponent.OuterRadius / 50;
                                spriteBatch.Draw( mVehicleHighlightTexture, vehicle.CoreComponent.AbsolutePosition, null, color, 0, new Vector2( 256, 256 ), scale, SpriteEffects.None, 0 );
                            }
                        }
                    }


                    // Only live vehicles draw themselves; dead ones stay in the list but are not
                    // rendered.
                    foreach ( Vehicle vehicle in World.Vehicles )
                    {
                        if ( vehicle.Alive )
                        {
                            vehicle.Draw( gameTime, spriteBatch );
                        }
                    }

                    foreach ( BaseDecal decal in World.Particles )
                    {
                        decal.Draw( gameTime, spriteBatch );
                    }

                    // With texture sorting on, each of the three trail layers is drawn for every
                    // trail before the next layer starts, so all layer-0 sprites sit under all
                    // layer-1 sprites. With it off, each trail draws its layers 0 to 2 in turn,
                    // and a later trail's layer 0 can cover an earlier trail's layer 2.
                    if ( GimbalGameManager.ClientOptions.TextureSortingOn )
                    {
                        foreach ( BaseDecal decal in World.Trails )
                        {
                            decal.Draw( gameTime, spriteBatch, 0 );
                        }

                        foreach ( BaseDecal decal in World.Trails )
                        {
                            decal.Draw( gameTime, spriteBatch, 1 );
                        }

                        foreach ( BaseDecal decal in World.Trails )
                        {
                            decal.Draw( gameTime, spriteBatch, 2 );
                        }
                    }
                    else
                    {
                        foreach ( BaseDecal decal in World.Trails )
                        {
                            decal.Draw( gameTime, spriteBatch, 0 );
                            decal.Draw( gameTime, spriteBatch, 1 );
                            decal.Draw( gameTime, spriteBatch, 2 );
                        }
                    }

                    // This debug block draws in world space. It marks the world origin with a
                    // large faint copy and a small solid copy of the same texture, which is loaded
                    // through Utility.LoadTexture on every debug frame.
                    if ( GimbalGameManager.ClientOptions.DebugMode )
                    {
                        Texture2D texture = Utility.LoadTexture( "com" );

                        spriteBatch.Draw( texture, Vector2.Zero, null, new Color( 255, 255, 255, 100 ), 0, new Vector2( texture.Width / 2, texture.Height / 2 ), 40, SpriteEffects.None, 0 );
                        spriteBatch.Draw( texture, Vector2.Zero, null, Color.White, 0, new Vector2( texture.Width / 2, texture.Height / 2 ), 4, SpriteEffects.None, 0 );

                        if ( mTapComponent != null )
                        {
                            // The two tap spots are stored in the tapped component's local space,
                            // and they are converted to world space with that component's current
                            // transform each frame.
                            Vector2 posA = Vector2.Transform( mTapSpotA, mTapComponent.LocalToWorldTransform() );
                            Vector2 posB = Vector2.Transform( mTapSpotB, mTapComponent.LocalToWorldTransform() );

                            spriteBatch.Draw( texture, posA, null, Color.Yellow, 0, new Vector2( texture.Width / 2, texture.Height / 2 ), 10, SpriteEffects.None, 0 );
                            spriteBatch.Draw( texture, posB, null, Color.Green, 0, new Vector2( texture.Width / 2, texture.Height / 2 ), 10, SpriteEffects.None, 0 );
                        }


                        DrawFlightZone( spriteBatch, World.TeamA.CarrierFlightZone );
                        DrawFlightZone( spriteBatch, World.TeamB.CarrierFlightZone );


                        foreach ( Feeler feeler in mFeelers )
                        {
                            // Feeler lines are red where a contact was registered and green
                            // otherwise. Their thickness is divided by Camera.ScaleAdjustment, so
                            // it scales inversely with that value.
                            mTestLine.Draw( spriteBatch, feeler.Start, feeler.End, 0.4f / World.Camera.ScaleAdjustment, feeler.Contact ? Color.Red : Color.Green );
                        }

                        // The feeler list is emptied right after drawing, so the next debug frame
                        // shows only feelers that were added in the meantime.
                        mFeelers.Clear();


                        if ( GimbalGameManager.BiField != null )
                        {
                            // The loops visit (Width + 1) x (Height + 1) grid points and link each
                            // point to its right and lower neighbours when those exist. For
                            // example, Width 2 and Height 1 gives 6 points, 4 horizontal lines and
                            // 3 vertical lines.
                            for ( int x = 0; x <= GimbalGameManager.BiField.Width; x++ )
                            {
                                for ( int y = 0; y <= GimbalGameManager.BiField.Height; y++ )
                                {
                                    int indexPoint = GimbalGameManager.BiField.GetIndex( x, y );

                                    if ( x < GimbalGameManager.BiField.Width )
                                    {
                                        int indexStep = GimbalGameManager.BiField.GetIndex( x + 1, y );

                                        mTestLine.Draw( spriteBatch, GimbalGameManager.BiField[ indexPoint ], GimbalGameManager.BiField[ indexStep ], 0.2f / World.Camera.ScaleAdjustment, Color.White );
                                    }

                                    if ( y < GimbalGameManager.BiField.Height )
                                    {
                                        int indexStep = GimbalGameManager.BiField.GetIndex( x, y + 1 );

                                        mTestLine.Draw( spriteBatch, GimbalGameManager.BiField[ indexPoint ], GimbalGameManager.BiField[ indexStep ], 0.2f / World.Camera.ScaleAdjustment, Color.White );
                                    }
                                }
                            }


                            Texture2D t = mNormalArrow;

                            // The mouse position is normalised to 0..1 over the screen before it
                            // is passed to BiLerp. For example, x = 640 on a 1280-pixel-wide
                            // screen becomes 0.5, and the arrow is drawn at the interpolated world
                            // position and angle.
                            Vector2 pos2 = new Vector2( ( float )Mouse.GetState().X / Utility.ScreenW, ( float )Mouse.GetState().Y / Utility.ScreenH );

                            Vector2 position = GimbalGameManager.BiField.BiLerp( pos2 );

                            float angle = GimbalGameManager.BiField.BiLerpAngle( pos2 );

                            spriteBatch.Draw( t, position, null, Color.Yellow, angle, new Vector2( t.Width / 2, t.Height / 2 ), 1f / World.Camera.ScaleAdjustment, SpriteEffects.None, 0 );
                        }
                    }
                    
                    spriteBatch.End();
                }

                // This batch has no transform, so positions are screen pixels. The tunnel-vision
                // and edge-darkness overlays are drawn whatever the camera Z is.
                spriteBatch.Begin( SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None );

                World.Camera.DrawTunnelVision( spriteBatch );
                // The edge-darkness call is told whether the client's primary vehicle is riding an
                // insertion vehicle.
                World.Camera.DrawEdgeDarkness( spriteBatch, World.ClientPlayer.PrimaryVehicle.IsOnInsertionVehicle );
                
                spriteBatch.End();

                // The additive pass uses the same Z test as the first world pass. It comes after
                // the darkness overlays, so bullets, glowing particles, lasers and glowing trails
                // are added on top of them.
                if ( World.Camera.Z < -tunnelVisionEndZoom )
                {
                    spriteBatch.Begin( SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, World.Camera.GetCameraTransform() );

                    foreach ( BaseProjectile baseProjectile in World.Bullets )
                    {
                        baseProjectile.Draw( gameTime, spriteBatch );
                    }

                    foreach ( BaseDecal decal in World.GlowyParticles )
                    {
                        decal.Draw( gameTime, spriteBatch );
                    }

                    foreach ( BaseLaserBeam beam in World.LaserBeams )
                    {
                        beam.Draw( gameTime, spriteBatch );
                    }

                    // The glowing trails use the same layer ordering choice as the ordinary trails
                    // above.
                    if ( GimbalGameManager.ClientOptions.TextureSortingOn )
                    {
                        foreach ( BaseDecal decal in World.GlowyTrails )
                        {
                            decal.Draw( gameTime, spriteBatch, 0 );
                        }

                        foreach ( BaseDecal decal in World.GlowyTrails )
                        {
                            decal.Draw( gameTime, spriteBatch, 1 );
                        }

                        foreach ( BaseDecal decal in World.GlowyTrails )
                        {
                            decal.Draw( gameTime, spriteBatch, 2 );
                        }
                    }
                    else
                    {
                        foreach ( BaseDecal decal in World.GlowyTrails )
                        {
                            decal.Draw( gameTime, spriteBatch, 0 );
                            decal.Draw( gameTime, spriteBatch, 1 );
                            decal.Draw( gameTime, spriteBatch, 2 );
                        }
                    }

                    spriteBatch.End();
                }

                // World.DrawAbovePlayfield runs after both world passes, and the bloom shaders run
                // after that, so all of this comes before the screen-space plaid, scope and HUD
                // batches.
                World.DrawAbovePlayfield( gameTime, spriteBatch );
                
                if ( GimbalGameManager.ClientOptions.BloomOn )
                {                    
                    foreach ( Microsoft.Xna.Framework.DrawableGameComponent shader in GimbalGameManager.Shaders )
                    {
                        shader.Draw( gameTime );
                    }
                }
                
                // The mouse state is read once here and reused by the reticule, the debug readouts
                // and the right-button measuring line below.
                MouseState mouseState = Mouse.GetState();

                Vector2 mousePos = new Vector2( mouseState.X, mouseState.Y );


                spriteBatch.Begin( SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None );

                #region Plaid Distraction Effect

                // work out how crazy this thing needs to go based on the player's velocity
                //
                float playerSpeed = 0;

                // The plaid effect is driven by speed only when the client has a primary vehicle
                // that is neither an insertion vehicle nor riding one and whose core component
                // exists and is alive. In every other case the speed stays 0 and no plaid is
                // drawn.
                if ( World.ClientPlayer != null && World.ClientPlayer.PrimaryVehicle != null && !World.ClientPlayer.PrimaryVehicle.IsInsertionVehicle && !World.ClientPlayer.PrimaryVehicle.IsOnInsertionVehicle && World.ClientPlayer.PrimaryVehicle.CoreComponent != null && World.ClientPlayer.PrimaryVehicle.CoreComponent.Alive )
                {
                    playerSpeed = World.ClientPlayer.PrimaryVehicle.CoreComponent.Physics.Speed * CameraZoomMin;
                }

                float speedRowOfNumber = 200;

                // Opacity ramps from 0 at a scaled speed of 3600 to 1 at 3800, and Hermite with
                // zero tangents then smooths the ramp. For example, 3650 gives 0.25, which eases
                // to about 0.156, while 3700 gives 0.5, which stays at 0.5.
                float alpha = MathHelper.Clamp( ( playerSpeed - 3600 ) / speedRowOfNumber, 0, 1 );

                alpha = MathHelper.Hermite( 0, 0, 1, 0, alpha );

                // Tiling starts 1500 pixels beyond every screen edge, so the rotated sheet of
                // tiles still covers the corners of the screen.
                int apron = 1500;

                if ( alpha > 0 )
                {
                    // A fresh random offset of radius 6 from GetRandomRadialVector is applied to
                    // the whole tiling each frame, which shakes the sheet as one piece.
                    Vector2 curPos2 = Utility.GetRandomRadialVector( 3 * 2 );

                    // Spin rate is inversely tied to opacity: alpha 1 gives a vertigo of 1, while
                    // alpha 0.1 gives 10. The faint plaid at the start of the ramp therefore turns
                    // ten times faster than the fully opaque one.
                    float vertigo = 1 + ( 1 - alpha ) * 10;

                    // Both angles grow by 0.1 times vertigo per second of elapsed game time and
                    // are trimmed back into range, so they persist between frames and only advance
                    // while the plaid is visible.
                    mPlaidAngle += ( float )gameTime.ElapsedGameTime.TotalSeconds * 0.1f * vertigo;
                    mPlaidSeaSickAngle += ( float )gameTime.ElapsedGameTime.TotalSeconds * 0.1f * vertigo;
                    mPlaidAngle = Utility.TrimAnglePositive( mPlaidAngle );
                    mPlaidSeaSickAngle = Utility.TrimAnglePositive( mPlaidSeaSickAngle );

                    // Rows and columns advance by the plaid texture's own height and width, so the
                    // tiles abut with no gaps.
                    for ( int y2 = -apron; y2 < ( Utility.ScreenH + apron ); y2 += ( mPlaidTexture.Height ) )
                    {
                        for ( int x2 = -apron; x2 < ( Utility.ScreenW + apron ); x2 += ( mPlaidTexture.Width ) )
                        {
                            Vector2 curPt2 = new Vector2( x2, y2 ) + curPos2;

                            // Each tile position is rotated by mPlaidAngle about a pivot that
                            // orbits the screen centre at 0.3 x ScreenH; for example, the radius
                            // is 216 pixels on a 720-pixel-high screen. Each sprite is also
                            // rotated by the same angle, so the tiling turns as one rigid sheet.
                            curPt2 = Utility.Rotate( curPt2, Utility.ScreenCenter + Utility.GetRadialVector( ( float )Utility.ScreenH * 0.3f, mPlaidSeaSickAngle ), mPlaidAngle );
                            spriteBatch.Draw( mPlaidTexture, curPt2, null, new Color( Color.White, alpha ), mPlaidAngle, Utility.TextureCenter( mPlaidTexture ), 1f, SpriteEffects.None, 0 );
                        }
                    }
                }
                #endregion

                // The scope and blackness are drawn after the plaid in the same batch, so they
                // cover it.
                World.Camera.DrawScopeAndBlackness( spriteBatch );

                spriteBatch.End();


                // here is all the hud and menu graphics we need

                if ( mShowHUD )
                {
                    // The HUD batch is screen-space and alpha-blended. Everything up to HUD.Draw
                    // and the tooltip overlay is layered in the order it is submitted.
                    spriteBatch.Begin( SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None );

                    // This teal, partly transparent colour is used only by the FPS and network
                    // text just below.
                    Color color = new Color( 120, 200, 190, 150 );

                    // go through each control and have it draw itself
                    foreach ( IGUIControl control in mControls )
                    {
                        // Every GUI control draws itself with a zero offset, so its own Position
                        // is taken as absolute screen coordinates.
                        control.Draw( gameTime, spriteBatch, new Vector2( 0, 0 ) );
                    }

                    #region FPS Boxes

                    if ( GimbalGameManager.ClientOptions.ShowFrameRate || GimbalGameManager.ClientOptions.DebugMode )
                    {
                        // The three readouts are stacked 20 pixels apart near the top-right
                        // corner. The extra -46 and -19 x offsets shift the longer kB/s labels
                        // left relative to the fps line.
                        Vector2 texPos = new Vector2( Utility.ScreenW - 80f, 36 );
                        Vector2 basePos2 = new Vector2( 0, 20 );
                        spriteBatch.DrawString( mGenericFont, "fps " + mDrawFPSCounter.GetReading(), texPos, color, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0 );
                        spriteBatch.DrawString( mGenericFont, "kB/s up " + mNetUpCounter.GetAverage().ToString( "0" ), texPos + basePos2 * 1f + new Vector2( -46, 0 ), color, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0 );
                        spriteBatch.DrawString( mGenericFont, "down " + mNetDownCounter.GetAverage().ToString( "0" ), texPos + basePos2 * 2f + new Vector2( -19, 0 ), color, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0 );
                    }

                    #endregion

                    #region Progress Displays

                    if ( GimbalGameManager.ClientOptions.DebugMode )
                    {
                        // The debug profiler panel is anchored at x = ChatWindowMinWidth, y = 50.
                        // Each row is 20 pixels lower, and its label is drawn 80 pixels to the
                        // left of the bar.
                        Vector2 center = new Vector2( ChatWindowMinWidth, 50 );
                        Vector2 step = new Vector2( 0, 20 );
                        Vector2 pos1 = center;
                        spriteBatch.DrawString( mSmallFont, mCPUName + " (" + Environment.ProcessorCount + " cores)        " + mGPUName, pos1 - new Vector2( 80, 20 ), Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0 );
                        float width = 400;
                        float widthMS = 16;
                        const int fps60 = 60;
                        float widthKB = 50;
                        // Bars are scaled so that 16 ms spans the 400-pixel width, which is 25
                        // pixels per millisecond; a 16 ms frame reaches exactly the marker line
                        // drawn next. Network bars use 400 / 50, which is 8 pixels per kB/s.
                        float camWidthMS = width / widthMS;
                        float camWidthKB = width / widthKB;

                        spriteBatch.Draw( mWhiteTexture, new Rectangle( ( int )( center.X + width ), ( int )center.Y, 4, 50 ), new Color( 255, 255, 255, 100 ) );
                        spriteBatch.DrawString( mGenericFont, widthMS + "ms (" + fps60.ToString() + " fps)", center + new Vector2( width + 10, 0 ), Color.White );


                        Vector2 widthOffset = new Vector2( -80, -4 );
                        // Each profiling source gets three overlapping translucent bars for its
                        // maximum, average and current values. Where the bars overlap, the stacked
                        // alpha makes the shortest bar read brightest. Thread row 0 is labelled
                        // Main and every later row is labelled Helper.
                        for ( int i = 0; i < mThreadStopwatches.Length; i++ )
                        {
                            spriteBatch.Draw( mWhiteTexture, new Rectangle( ( int )pos1.X, ( int )pos1.Y, ( int )( mThreadDuration[ i ].GetMax() * camWidthMS ), 15 ), new Color( 255, 255, 255, 50 ) );
                            spriteBatch.Draw( mWhiteTexture, new Rectangle( ( int )pos1.X, ( int )pos1.Y, ( int )( mThreadDuration[ i ].GetAverage() * camWidthMS ), 15 ), new Color( 255, 255, 255, 50 ) );
                            spriteBatch.Draw( mWhiteTexture, new Rectangle( ( int )pos1.X, ( int )pos1.Y, ( int )( mThreadDuration[ i ].GetCurrent() * camWidthMS ), 15 ), new Color( 255, 255, 255, 50 ) );
                            string name = "Main";
                            if ( i > 0 )
                            {
                                name = "Helper";
                            }
                            spriteBatch.DrawString( mGenericFont, name, pos1 + widthOffset, Color.White );
                            pos1 += step;
                        }


                        spriteBatch.Draw( mWhiteTexture, new Rectangle( ( int )pos1.X, ( int )pos1.Y, ( int )( mDrawDuration.GetMax() * camWidthMS ), 15 ), new Color( 255, 255, 255, 50 ) );
                        spriteBatch.Draw( mWhiteTexture, new Rectangle( ( int )pos1.X, ( int )pos1.Y, ( int )( mDrawDuration.GetAverage() * camWidthMS ), 15 ), new Color( 255, 255, 255, 50 ) );
                        spriteBatch.Draw( mWhiteTexture, new Rectangle( ( int )pos1.X, ( int )pos1.Y, ( int )( mDrawDuration.GetCurrent() * camWidthMS ), 15 ), new Color( 255, 255, 255, 50 ) );
                        spriteBatch.DrawString( mGenericFont, "Draw", pos1 + widthOffset, Color.White );
                        pos1 += step;

                        spriteBatch.Draw( mWhiteTexture, new Rectangle( ( int )pos1.X, ( int )pos1.Y, ( int )( mInputDuration.GetMax() * camWidthMS ), 15 ), new Color( 255, 255, 255, 50 ) );
                        spriteBatch.Draw( mWhiteTexture, new Rectangle( ( int )pos1.X, ( int )pos1.Y, ( int )( mInputDuration.GetAverage() * camWidthMS ), 15 ), new Color( 255, 255, 255, 50 ) );
                        spriteBatch.Draw( mWhiteTexture, new Rectangle( ( int )pos1.X, ( int )pos1.Y, ( int )( mInputDuration.GetCurrent() * camWidthMS ), 15 ), new Color( 255, 255, 255, 50 ) );
                        spriteBatch.DrawString( mGenericFont, "Input", pos1 + widthOffset, Color.White );
                        pos1 += step;

                        // The Total row sums the input time, the draw time and the thread duration
                        // at index mMainThreadIDA, separately for each of the three statistics.
                        spriteBatch.Draw( mWhiteTexture, new Rectangle( ( int )pos1.X, ( int )pos1.Y, ( int )( ( mInputDuration.GetMax() + mDrawDuration.GetMax() + mThreadDuration[ mMainThreadIDA ].GetMax() ) * camWidthMS ), 15 ), new Color( 255, 255, 255, 50 ) );
                        spriteBatch.Draw( mWhiteTexture, new Rectangle( ( int )pos1.X, ( int )pos1.Y, ( int )( ( mInputDuration.GetAverage() + mDrawDuration.GetAverage() + mThreadDuration[ mMainThreadIDA ].GetAverage() ) * camWidthMS ), 15 ), new Color( 255, 255, 255, 50 ) );
                        spriteBatch.Draw( mWhiteTexture, new Rectangle( ( int )pos1.X, ( int )pos1.Y, ( int )( ( mInputDuration.GetCurrent() + mDrawDuration.GetCurrent() + mThreadDuration[ mMainThreadIDA ].GetCurrent() ) * camWidthMS ), 15 ), new Color( 255, 255, 255, 50 ) );
                        spriteBatch.DrawString( mGenericFont, "Total", pos1 + widthOffset, Color.White );
                        pos1 += step;



                        // The second marker sits at the 400-pixel point of the network rows, which
                        // corresponds to 50 kB/s at 8 pixels per kB/s.
                        spriteBatch.Draw( mWhiteTexture, new Rectangle( ( int )( center.X + width ), ( int )pos1.Y, 4, 50 ), new Color( 255, 255, 255, 100 ) );
                        spriteBatch.DrawString( mGenericFont, widthKB + " KB/Sec", pos1 + new Vector2( width + 10, 0 ), Color.White );

                        spriteBatch.Draw( mWhiteTexture, new Rectangle( ( int )pos1.X, ( int )pos1.Y, ( int )( mNetUpCounter.GetMax() * camWidthKB ), 15 ), new Color( 255, 255, 255, 50 ) );
                        spriteBatch.Draw( mWhiteTexture, new Rectangle( ( int )pos1.X, ( int )pos1.Y, ( int )( mNetUpCounter.GetAverage() * camWidthKB ), 15 ), new Color( 255, 255, 255, 50 ) );
                        spriteBatch.Draw( mWhiteTexture, new Rectangle( ( int )pos1.X, ( int )pos1.Y, ( int )( mNetUpCounter.GetCurrent() * camWidthKB ), 15 ), new Color( 255, 255, 255, 50 ) );
                        spriteBatch.DrawString( mGenericFont, "Net Up", pos1 + widthOffset, Color.White );
                        pos1 += step;

                        spriteBatch.Draw( mWhiteTexture, new Rectangle( ( int )pos1.X, ( int )pos1.Y, ( int )( mNetDownCounter.GetMax() * camWidthKB ), 15 ), new Color( 255, 255, 255, 50 ) );
                        spriteBatch.Draw( mWhiteTexture, new Rectangle( ( int )pos1.X, ( int )pos1.Y, ( int )( mNetDownCounter.GetAverage() * camWidthKB ), 15 ), new Color( 255, 255, 255, 50 ) );
                        spriteBatch.Draw( mWhiteTexture, new Rectangle( ( int )pos1.X, ( int )pos1.Y, ( int )( mNetDownCounter.GetCurrent() * camWidthKB ), 15 ), new Color( 255, 255, 255, 50 ) );
                        spriteBatch.DrawString( mGenericFont, "Net Down", pos1 + widthOffset, Color.White );
                    }

                    #endregion

                    #region Chat Window

                    // Chat is laid out from a bottom-left origin, and each message moves the
                    // cursor upward before it is drawn. The first message in Chat.Messages
                    // therefore ends up lowest, with later ones stacked above it.
                    Vector2 chatWindowOrigin = new Vector2( ChatWindowStartPos, Utility.ScreenH - ChatWindowStartHeight );
                    Vector2 chatMessageSpacing = new Vector2( 0, 7 );

                    Vector2 chatWindowCurrentPosition = chatWindowOrigin;

                    // Every text element is drawn twice: first a black copy offset by 1 pixel down
                    // and right that uses the message's alpha, then the coloured copy on top of
                    // it.
                    Vector2 localShadowCorrection = new Vector2( 1, 1 );

                    // With a primary vehicle present, chat stops 25 pixels short of the HUD ammo
                    // display; otherwise it runs to 100 pixels from the right edge.
                    if ( World.ClientPlayer.PrimaryVehicle != null )
                    {
                        mChatWindowWidth = HUD.HUDAmmoStartPos - ChatWindowStartPos - 25;
                    }
                    else
                    {
                        mChatWindowWidth = Utility.ScreenW - ChatWindowStartPos - 100;
                    }


                    // The assignment inside the condition stores the squeeze flag in a field for
                    // use elsewhere. When the available width falls below the minimum, the width
                    // is clamped to that minimum and the whole chat column is pushed down by
                    // ChatSqueezeUpHeight.
                    if ( mChatGotSqueezedUpByAmmo = ( mChatWindowWidth < ChatWindowMinWidth ) )
                    {
                        mChatWindowWidth = ChatWindowMinWidth;
                        chatWindowCurrentPosition += new Vector2( 0, ChatSqueezeUpHeight );
                    }

                    for ( int i = 0; i < Chat.Messages.Count; i++ )
                    {
                        ChatMessage message = Chat.Messages[ i ];


                        float lineLength = mChatWindowWidth;


                        // Team-coloured notices use the message's source colour with a line
                        // spacing of 3 and have no name prefix. All other messages use the message
                        // colour with a spacing of 8 and put the sender's name in front.
                        if ( message.MessageType == MessageType.TeamColoredNotice )
                        {
                            TextBoxMultiLine textBoxMainColor = new TextBoxMultiLine( mGenericFont, message.SourceColor, lineLength, 3 );
                            TextBoxMultiLine textBoxShadowColor = new TextBoxMultiLine( mGenericFont, new Color( 0, 0, 0, message.SourceColor.A ), lineLength, 3 );



                            Rectangle messageDimensions = textBoxMainColor.GetDims( message.Text, Vector2.Zero );

                            if ( message.IsFadingOut )
                            {
                                // A message moves the cursor up by its height minus 7 pixels. A
                                // fading-out message takes its full slot, while others take the
                                // slot scaled by FadeProgress. For example, a height of 30 gives
                                // 23 pixels, or 11.5 pixels at progress 0.5, so new lines slide
                                // in.
                                chatWindowCurrentPosition += new Vector2( 0, -( messageDimensions.Height - chatMessageSpacing.Y ) );
                            }
                            else
                            {
                                chatWindowCurrentPosition += new Vector2( 0, -( messageDimensions.Height - chatMessageSpacing.Y ) * message.FadeProgress );
                            }


                            textBoxShadowColor.Draw( spriteBatch, message.Text, Utility.Snap( chatWindowCurrentPosition + localShadowCorrection ) );

                            textBoxMainColor.Draw( spriteBatch, message.Text, Utility.Snap( chatWindowCurrentPosition ) );
                        }
                        else
                        {
                            int textBoxLineSpacing = 8;

                            TextBoxMultiLine textBoxMainColor = new TextBoxMultiLine( mGenericFont, message.Color, lineLength, textBoxLineSpacing );
                            TextBoxMultiLine textBoxShadowColor = new TextBoxMultiLine( mGenericFont, new Color( 0, 0, 0, message.Color.A ), lineLength, textBoxLineSpacing );

                            string userName = message.SourceName;

                            // The ": " separator is added only when there is a name, so a message
                            // with an empty name gets no prefix and no indent.
                            if ( !String.IsNullOrEmpty( userName ) )
                                userName = userName + ": ";

                            float userNameSize = mGenericFont.MeasureString( userName ).X;

                            // Both text boxes are narrowed by the width of the name so that the
                            // wrapped text fits beside it. For example, a line length of 400 with
                            // a 60-pixel name leaves 340 pixels.
                            textBoxMainColor.Width = lineLength - userNameSize;
                            textBoxShadowColor.Width = lineLength - userNameSize;


                            // The text is measured after the boxes are narrowed, so the height
                            // used for stacking matches the wrapped lines that are actually drawn.
                            Rectangle messageDimensions = textBoxMainColor.GetDims( message.Text, Vector2.Zero );

                            if ( message.IsFadingOut )
                            {
                                chatWindowCurrentPosition += new Vector2( 0, -( messageDimensions.Height - chatMessageSpacing.Y ) );
                            }
                            else
                            {
                                chatWindowCurrentPosition += new Vector2( 0, -( messageDimensions.Height - chatMessageSpacing.Y ) * message.FadeProgress );
                            }




                            // draw username with shortened textbox
                            spriteBatch.DrawString( mGenericFont, userName, Utility.Snap( chatWindowCurrentPosition + localShadowCorrection ), new Color( 0, 0, 0, message.SourceColor.A ), 0f, Vector2.Zero, 1f, SpriteEffects.None, 0 );
                            spriteBatch.DrawString( mGenericFont, userName, Utility.Snap( chatWindowCurrentPosition ), message.SourceColor, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0 );

                            textBoxShadowColor.Draw( spriteBatch, message.Text, Utility.Snap( chatWindowCurrentPosition + new Vector2( userNameSize, 0 ) + localShadowCorrection ) );

                            textBoxMainColor.Draw( spriteBatch, message.Text, Utility.Snap( chatWindowCurrentPosition + new Vector2( userNameSize, 0 ) ) );
                        }

                    }

                    // DrawMessages runs after the chat column, within the same batch.
                    DrawMessages( spriteBatch );

                    #endregion

                    #region Team Scores

                    // Team scores, respawn icons, the final-round box and the round timer are all
                    // skipped in a FlightTestWorld.
                    if ( !( World is FlightTestWorld ) )
                    {
                        float drawDampIn = DeltaDamping;

                        Vector2 mainPosition = mScoresButton.Position;
                        float maxScore = 100;

                        // TeamA's score is always drawn on the left and TeamB's on the right,
                        // whichever team the client is on.
                        Team myTeam = World.TeamA;
                        Team enemyTeam = World.TeamB;


                        string nameA = myTeam.Points.ToString();
                        string nameB = enemyTeam.Points.ToString();

                        Vector2 textCorrection = new Vector2( 2, -10 );

                        spriteBatch.DrawString( mTimeFont, nameA, mainPosition + textCorrection, Utility.MultiplyAlpha( myTeam.GetColor( TeamColorType.HUDColor ), drawDampIn ) );
                        // TeamB's score is right-aligned within a 100-pixel span. For example,
                        // text 24 pixels wide starts 76 pixels to the right of TeamA's score.
                        spriteBatch.DrawString( mTimeFont, nameB, mainPosition + textCorrection + new Vector2( maxScore - mTimeFont.MeasureString( nameB ).X, 0f ), Utility.MultiplyAlpha( enemyTeam.GetColor( TeamColorType.HUDColor ), drawDampIn ) );



                        spriteBatch.DrawString( mSmallFont, "Score", mainPosition + textCorrection + new Vector2( 33, 4 ), new Color( Color.White, drawDampIn ) );



                        // display the number of extra ships you have                         
                        if ( World.ClientPlayer.Team.Num != TeamNum.Spectators )
                        {
                            // Spectators see no respawn icons. For everyone else, one tinted ship
                            // icon is drawn per remaining respawn, capped at 8 icons.
                            int extraShipCount = World.ClientPlayer.RespawnsLeft;
                            bool extraPlus = false;

                            if ( extraShipCount > 8 )
                            {
                                extraShipCount = 8;
                                extraPlus = true;
                            }

                            int extraShipWidth = mExtraShipTexture.Width;
                            int extraShipsTotalWidth = extraShipWidth * extraShipCount;

                            Vector2 shipsMainPosition = mScoresButton.Position + new Vector2( 128, -8 );

                            for ( int i = 0; i < extraShipCount; i++ )
                            {
                                spriteBatch.Draw( mExtraShipTexture, shipsMainPosition + new Vector2( i * extraShipWidth, 0 ), World.ClientPlayer.Team.GetColor( TeamColorType.HUDColor ) );
                            }

                            if ( extraPlus )
                            {
                                // When there are more than 8 respawns, the plus icon is placed
                                // right after the eighth ship and overlaps it by 1 pixel.
                                spriteBatch.Draw( mExtraShipPlusTexture, shipsMainPosition + new Vector2( extraShipsTotalWidth - 1, 0 ), World.ClientPlayer.Team.GetColor( TeamColorType.HUDColor ) );
                            }
                        }


                        // The "Final round" box appears once GameTimeLeftInSeconds reaches zero or
                        // below.
                        if ( GameLogicHandler.GameTimeLeftInSeconds <= 0 )
                        {
                            Vector2 endRoundMainPosition = new Vector2( Utility.ScreenW - 155, mScoresButton.Position.Y );

                            if ( ServerOptions.RoundDurationInMinutes <= 0 )
                            {
                                // With no round duration set, the timer below is not drawn, so the
                                // box shifts 62 pixels right into the space the timer would use.
                                endRoundMainPosition += new Vector2( 62, 0 );
                            }

                            mRespawnsBackdrop.Draw( spriteBatch, endRoundMainPosition, new Vector2( 69, 4 ), new Color( 0, 0, 0, 100 ) );
                            spriteBatch.DrawString( mSmallFont, "Final round", endRoundMainPosition + new Vector2( 2, -6 ), new Color( Color.White, drawDampIn ) );
                        }


                        if ( ServerOptions.RoundDurationInMinutes > 0 )
                        {
                            Vector2 timerMainPosition = new Vector2( Utility.ScreenW - 64, 11 );

                            string curTimeString = Utility.GetTimeStringForMinutes( GameLogicHandler.RoundTimeLeftInSeconds / 60f );

                            // The blink flag flips every half second: (int)(t * 2) is even for
                            // 29.0 to 29.49 and odd for 29.5 to 29.99. Above 30 seconds the timer
                            // stays at alpha 0.9; at 30 seconds or less it alternates between 0.9
                            // and 0.5.
                            bool blink = ( ( int )( GameLogicHandler.RoundTimeLeftInSeconds * 2f ) % 2 == 0 );

                            if ( GameLogicHandler.RoundTimeLeftInSeconds > 30 || !blink )
                            {
                                spriteBatch.DrawString( mTimeFont, curTimeString, timerMainPosition, Utility.MultiplyAlpha( Color.White, 0.9f ) );
                            }
                            else
                            {
                                spriteBatch.DrawString( mTimeFont, curTimeString, timerMainPosition, Utility.MultiplyAlpha( Color.White, 0.5f ) );
                            }
                        }
                    }
                    #endregion


                    // draw the reticule if the player's ship is alive and we are not scoped in
                    if ( World.ClientPlayer.PrimaryVehicle.Alive && !World.Camera.IsScoped && GimbalGameManager.ScreenManager.TopScreen == this && !mHoveringOverAButton && mReadyForInput )
                    {
                        // The reticule is drawn only while the client's vehicle is alive, the
                        // camera is not scoped, this screen is on top, no button is hovered and
                        // input is ready. It pivots on (21, 21) so that point lands on the mouse.
                        spriteBatch.Draw( mCrossHairTexture, mousePos, null, GimbalGameManager.ClientOptions.HUDColor, 0, new Vector2( 21, 21 ), 1f, SpriteEffects.None, 0f );
                    }


                    if ( mMouseTouchedComponent != null && GimbalGameManager.ClientOptions.DebugMode )
                    {
                        // The debug tooltip for the component under the mouse is drawn 21 pixels
                        // down and right of the cursor. It shows the moment divided by 4000 for
                        // display.
                        spriteBatch.DrawString( mGenericFont, mMouseTouchedComponent.StaticData.DisplayName + "\r\n" + mMouseTouchedComponent.ComponentID + "\r\nFuncA=" + mMouseTouchedComponent.FunctionA + " FuncB=" + mMouseTouchedComponent.FunctionB + "\r\nmass=" + mMouseTouchedComponent.Physics.Mass.ToString( "0.0" ) + "  moment=" + ( mMouseTouchedComponent.Physics.Moment / 4000f ).ToString( "0.0" ) + "\r\nCoM=(" + mMouseTouchedComponent.Physics.CoMAdjustment.X.ToString( "0.0" ) + ", " + mMouseTouchedComponent.Physics.CoMAdjustment.Y.ToString( "0.0" ) + ")" + "\r\nHP=" + mMouseTouchedComponent.HitPoints + "\r\n" + "ang=" + mMouseTouchedComponent.Physics.Angle + " absang=" + mMouseTouchedComponent.AbsoluteAngle + "\r\nangvel=" + mMouseTouchedComponent.Physics.AngularVelocity + "\r\n", mousePos + new Vector2( 21, 21 ), new Color( 0, 255, 255 ), 0f, Vector2.Zero, 1f, SpriteEffects.None, 0 );
                    }




                    if ( GimbalGameManager.ClientOptions.DebugMode )
                    {
                        // The inverted camera transform maps the mouse from screen pixels to world
                        // coordinates. The range is the distance from that point to the client's
                        // core component.
                        Vector2 mousePosInWorldCoords = Vector2.Transform( mousePos, World.Camera.GetInvertedCameraTransform() );

                        spriteBatch.DrawString( mGenericFont, "World: " + mousePosInWorldCoords.X.ToString( "0" ) + "," + mousePosInWorldCoords.Y.ToString( "0" ), mousePos + new Vector2( -200, -30 ), Color.White );
                        spriteBatch.DrawString( mGenericFont, "Range: " + ( mousePosInWorldCoords - World.ClientPlayer.PrimaryVehicle.CoreComponent.AbsolutePosition ).Length().ToString( "0" ), mousePos + new Vector2( -200, -15 ), Color.White );

                        if ( mMouseTouchedComponent != null )
                        {
                            // The same world point is then mapped into the touched component's
                            // local space and its image space for the two extra readouts.
                            Vector2 mousePosInComonentCoords = Vector2.Transform( mousePosInWorldCoords, mMouseTouchedComponent.WorldToLocalTransform() );
                            Vector2 mousePosInImageCoords = Vector2.Transform( mousePosInWorldCoords, mMouseTouchedComponent.WorldToImageTransform() );

                            spriteBatch.DrawString( mGenericFont, "Local: " + mousePosInComonentCoords.X.ToString( "0" ) + "," + mousePosInComonentCoords.Y.ToString( "0" ), mousePos + new Vector2( -200, 0 ), Color.White );
                            spriteBatch.DrawString( mGenericFont, "Image: " + mousePosInImageCoords.X.ToString( "0" ) + "," + mousePosInImageCoords.Y.ToString( "0" ), mousePos + new Vector2( -200, 15 ), Color.White );
                        }
                    }

                    // While the right button is held in debug mode, the stored world endpoints are
                    // mapped to the screen with the forward camera transform, because this batch
                    // has none. The line is drawn between them.
                    if ( GimbalGameManager.ClientOptions.DebugMode && mouseState.RightButton == ButtonState.Pressed )
                    {
                        Vector2 posA = Vector2.Transform( mTestLineWorldA, World.Camera.GetCameraTransform() );
                        Vector2 posB = Vector2.Transform( mTestLineWorldB, World.Camera.GetCameraTransform() );

                        mTestLine.Draw( spriteBatch, posA, posB, 1f, Color.White );

                        // The label is placed 100 screen pixels past endpoint B along the
                        // direction from A to B. The distance is converted with a fixed factor;
                        // for example, 3000 world pixels prints as 0.5 mi.
                        Vector2 dist = Utility.ForceLength( posB - posA, 100 );

                        float worldDist = ( mTestLineWorldB - mTestLineWorldA ).Length();
                        string text = worldDist.ToString( "0" ) + " px\n" + ( worldDist * 0.00016666666f ).ToString( "0.0" ) + " mi";

                        spriteBatch.DrawString( mGenericFont, text, Utility.CenterText( mGenericFont, posB + dist, text ), Color.White );
                    }




                    if ( GimbalGameManager.ClientOptions.DebugMode )
                    {
                        // The entity counters start 170 pixels above the bottom of the screen and
                        // stack upward 14 pixels per line. Each line shows the current count with
                        // the pending additions and removals.
                        Vector2 screwPos = new Vector2( 10, -170 + Utility.ScreenH );
                        Vector2 screwStep = new Vector2( 0, -14 );

                        spriteBatch.DrawString( mSmallFont, "#vehicles= " + World.Vehicles.Count + " (+" + World.Vehicles.PendingAddCount + ",-" + World.Vehicles.PendingRemoveCount + ")", screwPos + screwStep * 1f, Color.White );
                        spriteBatch.DrawString( mSmallFont, "#bullets= " + World.Bullets.Count + " (+" + World.Bullets.PendingAddCount + ",-" + World.Bullets.PendingRemoveCount + ")", screwPos + screwStep * 2f, Color.White );
                        spriteBatch.DrawString( mSmallFont, "#lasers= " + World.LaserBeams.Count + " (+" + World.LaserBeams.PendingAddCount + ",-" + World.LaserBeams.PendingRemoveCount + ")", screwPos + screwStep * 3f, Color.White );
                        spriteBatch.DrawString( mSmallFont, "#flares= " + World.Flares.Count + " (+" + World.Flares.PendingAddCount + ",-" + World.Flares.PendingRemoveCount + ")", screwPos + screwStep * 4f, Color.White );
                        spriteBatch.DrawString( mSmallFont, "#particles= " + World.Particles.Count + " (+" + World.Particles.PendingAddCount + ",-" + World.Particles.PendingRemoveCount + ")", screwPos + screwStep * 5f, Color.White );
                        spriteBatch.DrawString( mSmallFont, "#trails= " + World.Trails.Count + " (+" + World.Trails.PendingAddCount + ",-" + World.Trails.PendingRemoveCount + ")", screwPos + screwStep * 6f, Color.White );
                        spriteBatch.DrawString( mSmallFont, "#glowyparticles= " + World.GlowyParticles.Count + " (+" + World.GlowyParticles.PendingAddCount + ",-" + World.GlowyParticles.PendingRemoveCount + ")", screwPos + screwStep * 7f, Color.White );
                        spriteBatch.DrawString( mSmallFont, "#glowytrails= " + World.GlowyTrails.Count + " (+" + World.GlowyTrails.PendingAddCount + ",-" + World.GlowyTrails.PendingRemoveCount + ")", screwPos + screwStep * 8f, Color.White );
                        spriteBatch.DrawString( mSmallFont, "#explosions= " + World.Explosions.Count + " (+" + World.Explosions.PendingAddCount + ",-" + World.Explosions.PendingRemoveCount + ")", screwPos + screwStep * 9f, Color.White );
                        spriteBatch.DrawString( mSmallFont, "#doomed= " + World.DoomedComponents.Count + " (+" + World.DoomedComponents.PendingAddCount + ",-" + World.DoomedComponents.PendingRemoveCount + ")", screwPos + screwStep * 10f, Color.White );
                    }

                    if ( GimbalGameManager.ClientOptions.DebugMode )
                    {
                        Vector2 soundPos = new Vector2( 10, 200 );
                        Vector2 soundStep = new Vector2( 0, 14 );
                        spriteBatch.DrawString( mSmallFont, "sound scale = " + World.Camera.SoundScale.ToString( "0.0" ), soundPos + soundStep * 0f, Color.White );

                        spriteBatch.DrawString( mSmallFont, "#sound instances= " + GimbalGameManager.SoundManager.GetNumInstances(), soundPos + soundStep * 1f, Color.White );
                        spriteBatch.DrawString( mSmallFont, GimbalGameManager.SoundManager.GetAllInstances(), soundPos + soundStep * 2f, Color.White );
                    }

                    // Only the host lists per-player input, one line per player index. Players
                    // whose soul, input data or pad state is missing are skipped, and their line
                    // position is left blank.
                    if ( GimbalGameManager.ClientOptions.DebugMode && IsGameHost )
                    {
                        int offset = Utility.ScreenW / 2;
                        Vector2 inputPos = new Vector2( offset - 200, Utility.ScreenH - 100 );
                        Vector2 inputStep = new Vector2( 0, 14 );
                        for ( int i = 0; i < Players.Count; i++ )
                        {
                            Player player = Players[ i ];

                            if ( player.Soul != null && player.Soul.InputData != null && player.Soul.InputData.BririniaPadState != null )
                            {
                                spriteBatch.DrawString( mSmallFont, "Player [" + player.PlayerID + "] Input: " + Utility.PrintInputState( player.Soul.InputData.KeyboardState, player.Soul.InputData.BririniaPadState, player.Soul.MouseOffsetFromVehicleInWorldCoords, player.Soul.InputData.MouseState, player.Soul.TargetData ), inputPos + inputStep * i, Color.White );
                            }
                        }
                    }


                    if ( GimbalGameManager.ClientOptions.DebugMode )
                    {
                        Vector2 inputPos = new Vector2( Utility.ScreenW - 350, 200 );
                        if ( World.Camera.Target != null )
                        {
                            spriteBatch.DrawString( mSmallFont, World.Camera.Target.PrintComponentTree(), inputPos, Color.White );
                        }
                    }

                    if ( GimbalGameManager.ClientOptions.DebugMode )
                    {
                        spriteBatch.DrawString( mSmallFont, "Vector Monitor 1: (" + Utility.VectorMonitor1.X + "," + Utility.VectorMonitor1.Y + ")", new Vector2( 10, 80 ), Color.White );
                        spriteBatch.DrawString( mSmallFont, "Vector Monitor 2: (" + Utility.VectorMonitor2.X + "," + Utility.VectorMonitor2.Y + ")", new Vector2( 10, 94 ), Color.White );
                        spriteBatch.DrawString( mSmallFont, "Float Monitor 1: " + Utility.FloatMonitor1, new Vector2( 10, 108 ), Color.White );
                        spriteBatch.DrawString( mSmallFont, "Float Monitor 2: " + Utility.FloatMonitor2, new Vector2( 10, 122 ), Color.White );
                        spriteBatch.DrawString( mSmallFont, "String Monitor 1: " + Utility.StringMonitor1, new Vector2( 10, 136 ), Color.White );
                        spriteBatch.DrawString( mSmallFont, "String Monitor 2: " + Utility.StringMonitor2, new Vector2( 10, 150 ), Color.White );
                        spriteBatch.DrawString( mSmallFont, "Mouse Monitor: " + Utility.MouseX + ", " + Utility.MouseY, new Vector2( 10, 178 ), Color.White );
                    }

                    if ( GimbalGameManager.ClientOptions.DebugMode )
                    {
                        // The debug crosshair marks the screen centre at half size. The arrow at
                        // the mouse subtracts the camera's apparent angle from mLookupNormalAngle
                        // so that the world-space angle shows correctly on screen.
                        spriteBatch.Draw( mCrossHairTexture, Utility.ScreenCenter, null, Color.White, 0, new Vector2( mCrossHairTexture.Width / 2, mCrossHairTexture.Height / 2 ), 0.5f, SpriteEffects.None, 0 );
                        spriteBatch.Draw( mNormalArrow, mousePos, null, Color.Blue, mLookupNormalAngle - World.Camera.ApparentAngle, new Vector2( mNormalArrow.Width / 2, mNormalArrow.Height / 2 ), 0.2f, SpriteEffects.None, 0f );
                    }

                    if ( mGameScreenState == GameScreenState.Opening )
                    {
                        Rectangle wholeScreen = new Rectangle( 0, 0, Utility.ScreenW, Utility.ScreenH );

                        // During the opening phase a full-screen black overlay fades out over one
                        // second. The elapsed fraction is clamped to the 0..1 range.
                        float elapsedTime = MathHelper.Clamp( ( ( float )gameTime.TotalGameTime.TotalSeconds - mScreenStartTime - 0f ) / 1f, 0, 1 );

                        // Hermite(1, 0, 0, 0, t) falls smoothly from 1 to 0. For example, t = 0.5
                        // gives 0.5, which is 127 as a byte, while t = 0 gives a fully opaque 255.
                        byte fadeAlpha = ( byte )( 255f * MathHelper.Hermite( 1, 0, 0, 0, elapsedTime ) );

                        spriteBatch.Draw( mWhiteTexture, wholeScreen, new Color( 0, 0, 0, fadeAlpha ) );
                    }

                    // draw the hud
                    HUD.Draw( gameTime, spriteBatch, World.Camera, mousePos );

                    // The tooltip overlay is the last item in the alpha-blended HUD batch, so it
                    // covers everything drawn before it in that batch.
                    mToolTipOverlay.Draw( gameTime, spriteBatch );

                    spriteBatch.End();

                    // switch to additive mode for our glowy hud pieces
                    spriteBatch.Begin( SpriteBlendMode.Additive, SpriteSortMode.BackToFront, SaveStateMode.None );

                    // The glowing HUD parts get their own additive batch sorted BackToFront, so
                    // within this batch layer depth decides their order rather than the order they
                    // are submitted.
                    HUD.DrawGlowy( gameTime, spriteBatch, World.Camera, mousePos );

                    spriteBatch.End();

                }

                // The draw time of this gated call is stored in mDrawDuration, which supplies the
                // Draw and Total profiler bars on later debug frames.
                mDrawStopwatch.Stop();
                mDrawDuration.PackNewValue( ( float )new TimeSpan( mDrawStopwatch.ElapsedTicks ).TotalMilliseconds );


            }

        }
    }
}
