/*
 * Shows a scrolling credits screen. Loading fetches a font and a texture and builds a large field
 * of drifting plus sprites. Each update moves every sprite by its velocity times the elapsed real
 * time, and each draw clears to black, draws the sprites faintly tinted, then draws the credits
 * text. Input is ignored until every key and mouse button has been released once; after that, any
 * press hands control back to the screen manager.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Xml.Serialization;

namespace Bririnia.Gimbal {
    public sealed class CreditsScreen : IScreen {
        public CreditsScreen() {
            mPlusses = new List<PlusInstance>();
            mControls = new List<IGUIControl>();
        }
        /// <summary>
        /// One background sprite: position in pixels, velocity in pixels per second, draw scale,
        /// and rotation in radians.
        /// </summary>
        private class PlusInstance {
            public Vector2 Pos;
            public Vector2 Vel;
            public float Scale;
            public float Angle;
        }
        /// <summary>
        /// Use this to specify whether or not LoadResources is to be called asynchronously.
        /// True calls it from a different thread so the menu can draw while we load.
        /// False causes the menu to wait until screen loading has finished before drawing.    
        /// </summary>
        public bool LoadAsynchronously { get { return true; } }
        /// <summary>
        /// Builds a new loading screen on every read, wrapping this screen so it can poll
        /// LoadIsComplete.
        /// </summary>
        public IScreen LoadingScreen { get { return new LightLoadingScreen(this); } }
        public bool LoadIsComplete {
            get {
                return mLoadIsComplete;
            }
        }
        public bool ShowsThrough { get { return false; } }
        public bool ShowsMouse { get { return false; } }
        public void ScreenLoadContent() {
            mFont = Utility.LoadFont("colinsfont");
            mPlusTexture = Utility.LoadTexture("nug");
            PopulateBackgroundShapes();
            // Set only after the sprite list is fully built, so an asynchronous load is not
            // reported finished while mPlusses is still being filled.
            mLoadIsComplete = true;
        }
        private void PopulateBackgroundShapes() {
            mPlusses.Clear();
            IRandom r = Utility.Random;
            // The generator is reseeded with a fixed value before the loop, so the sprite layout
            // is driven from the same seed on every load.
            r.ReSeed(100);
            for (int i = 0; i <= 12000; i++) {
                PlusInstance p = new PlusInstance();
                float dy = Utility.Random.Next_f(0, Utility.ScreenH);
                float d = Utility.Random.Next_f(0, 1);
                // Raising d to the fourth power skews s toward zero; for example d = 0.5 gives s =
                // 0.0625.
                float s = (d * d * d * d);
                // x runs from ScreenW + 100 when s is 0 down to 100 when s is 1; with ScreenW =
                // 1280 and d = 0.5, x = -80 + 1280 + 100 = 1300.
                float dx = -s * (Utility.ScreenW) + Utility.ScreenW + 100;
                p.Pos = new Vector2(dx, dy);
                // Speed is scaled by s, so sprites placed farther left also move faster, up to 200
                // pixels per second.
                p.Vel = new Vector2(Utility.Random.Next_f(0, 200), 0) * s;
                // The drawn case turns the velocity by a multiple of a quarter turn, choosing one
                // of the four axis directions.
                switch (r.Next_i(0, 3)) {
                    case 0:
                        p.Vel = Vector2.Transform(p.Vel, Matrix.CreateRotationZ(0));
                        break;
                    case 1:
                        p.Vel = Vector2.Transform(p.Vel, Matrix.CreateRotationZ(MathHelper.Pi / 2));
                        break;
                    case 2:
                        p.Vel = Vector2.Transform(p.Vel, Matrix.CreateRotationZ(MathHelper.Pi));
                        break;
                    case 3:
                        p.Vel = Vector2.Transform(p.Vel, Matrix.CreateRotationZ(MathHelper.Pi * 3 / 2));
                        break;
                }
                p.Angle = Utility.Random.Next_i(0, 3) * MathHelper.PiOver2;
                // Scale falls as d rises; at d = 0.5 it lies between 0.09 and 0.6.
                p.Scale = (r.Next_f(0.06f, 0.4f) * (1 - d)) * 3;
                mPlusses.Add(p);
            }
            // Advances every sprite by 60 seconds of its own velocity, so the field starts already
            // spread out rather than at its spawn points.
            float FakeInGameMoveToHere = 60;
            foreach (PlusInstance p in mPlusses) {
                p.Pos = p.Pos + p.Vel * (FakeInGameMoveToHere);
            }
        }
        public void ScreenInput(GameTime gameTime, KeyboardState keyboardState, BririniaPadState bririniaPadState, MouseState mouseState) {
            // Until everything has been released once, a key still held from the previous screen
            // cannot close this one.
            if (mReadyForInput) {
                foreach (IGUIControl c in mControls) {
                    c.DoInput(gameTime, keyboardState, bririniaPadState, mouseState);
                }
                if (!Utility.IsNoDownKeysAtAll(keyboardState, mouseState)) {
                    // Once armed, any key or mouse button down gives control back to the screen
                    // manager.
                    GimbalGameManager.ScreenManager.RelinquishControl(this, false); //Suicide iScreen;
                }
            } else {
                if (Utility.IsNoDownKeysAtAll(keyboardState, mouseState)) {
                    mReadyForInput = true;
                }
            }
        }
        public void ScreenUpdate(GameTime gameTime) {
            foreach (IGUIControl c in mControls) {
                c.Update(gameTime);
            }
            foreach (PlusInstance p in mPlusses) {
                // Movement uses real elapsed seconds, so drift speed does not depend on the frame
                // rate.
                p.Pos = p.Pos + p.Vel * (float)gameTime.ElapsedRealTime.TotalSeconds;
            }
        }
        public void ScreenDraw(GameTime gameTime, SpriteBatch spriteBatch) {
            GraphicsDevice g = GimbalGameManager.GraphicsDevice;
            Color white = new Color(111, 255, 247);
            Color black = new Color(0, 0, 0);
            g.Clear(black);
            spriteBatch.Begin();
            foreach (PlusInstance p in mPlusses) {
                // Alpha 0.1 keeps the sprites faint behind the text, and the origin at the
                // texture's center makes rotation and scaling pivot around the middle.
                spriteBatch.Draw(mPlusTexture, p.Pos, null, new Color(GimbalTitleScreen.PlusColor, 0.1f), p.Angle, new Vector2(mPlusTexture.Width/2, mPlusTexture.Height/2), p.Scale, SpriteEffects.None, 0);
            }
            string copyright = "Code\r\nArt\r\nRecording & Sound\r\nBirdnology\r\n" +
                    "                           Jamie Foster\r\n\r\n\r\nMusic by\r\n" +
                    "                           SOLVANE\r\n\r\n\r\nVoice Acting    \r\n" +
                    "                           Nora Whitfield\r\n\r\n\r\nTechnology Brother    \r\n" +
                    "                           Owen Lee Parker\r\n\r\n\r\nSpecial Thanks     \r\n" +
                    "                           Miles Becker\r\n                           Tetrahydrocannabinol\r\n                           Ethanol\r\n\r\n\r\nBeta Testing     \r\n" +
                    "                           Adam Novak\r\n                           Ben Ortiz\r\n                           Chris Dalton\r\n                           Evan Pryce\r\n                           Felix Moreno\r\n                           Grace Lindqvist\r\n                           Henry Vance\r\n" +
                    "                           Ian Walsh\r\n                           Jack Rowan\r\n                           Kyle Brennan\r\n                           Liam Ashby\r\n                           Mason Reyes\r\n                           Nathan Cole\r\n                           Oscar Hale\r\n                           Quentin Sharpe\r\n\r\n" +
                    "Gimbal is Copyright 2012 Blue Heron Studio LLC. All rights reserved.";
            // The text is centered vertically on the screen but clamped to at least 10 pixels from
            // the top, so text taller than the screen starts near the top instead of above it; x
            // is fixed at 50.
            Vector2 textPos = new Vector2(50, 
                MathHelper.Clamp(Utility.CenterText(mFont, Utility.ScreenCenter, copyright, 1).Y,
                    10, float.MaxValue));
            spriteBatch.DrawString(mFont, copyright, textPos, white);
            foreach (IGUIControl c in mControls) {
                c.Draw(gameTime, spriteBatch, mPosition);
            }

            spriteBatch.End();
        }
        public void CrashCloseEverything() {
        }
        public string MusicTrackName { get { return null; } }
        public void StopSounds() {
        }
        public void ScreenWakeUpDudeYoureOn(GameTime gameTime) {
        }

        bool mLoadIsComplete;
        bool mReadyForInput = false;
        Vector2 mPosition = new Vector2();
        SpriteFont mFont;
        List<PlusInstance> mPlusses;
        Texture2D mPlusTexture;
        List<IGUIControl> mControls;
    }
}
