/*
 * Preloading screen that loads asynchronously behind a HeavyLoadingScreen. It creates one instance
 * of every class under Bririnia.Gimbal.Parts so each part's static data loads before gameplay,
 * then flags itself complete. Its first input call hands control back to the screen manager. Its
 * update, draw, sound and crash hooks are empty.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Reflection;
using Microsoft.Xna.Framework.Input;
using Bririnia.Crude;

namespace Bririnia.Gimbal
{
    public sealed class PreloaderScreen : IScreen
	{
		bool mLoadIsComplete;
		
        #region Screen Properties

        public bool LoadAsynchronously
		{
			get { return true; }
		}

        public IScreen LoadingScreen
		{
			// A new loading screen is returned on every read.
			get { return new HeavyLoadingScreen(this); }
		}
		
		public bool LoadIsComplete { get { return mLoadIsComplete; } }

		public bool ShowsThrough
		{
			get { return true; }
		}

		public bool ShowsMouse
		{
			get { return true; }
		}

		#endregion
		
		#region Public Members

        public PreloaderScreen()
		{
			
		}

		/// <summary>
		/// Instantiating each part in Bririnia.Gimbal.Parts and touching its static data forces
		/// that data to load here rather than on first use; the name read is only there to trigger
		/// it. Types that are not Components are skipped.
		/// </summary>
		public void ScreenLoadContent()
		{
			Assembly assembly = Assembly.GetExecutingAssembly();
			List<Type> types = Utility.GetAllClasses("Bririnia.Gimbal.Parts");
			
			foreach (Type type in types)
			{
				// Uses the parameterless constructor by full type name. Types that are not a
				// Component come back null through the as cast.
				Component part = assembly.CreateInstance(type.FullName) as Component;
				
				if (part != null)
				{
					string name = part.StaticData.DisplayName.ToString();
				}
			}

			// Set only after every type has been visited; an exception in the loop leaves it
			// false.
			mLoadIsComplete = true;
		}

        public void ScreenInput(GameTime gameTime, KeyboardState keyboardState, BririniaPadState bririniaPadState, MouseState mouseState)
        {
			// Control is relinquished on the first input call this screen receives.
			GimbalGameManager.ScreenManager.RelinquishControl(this, false);
			
		}

        public void ScreenUpdate(GameTime gameTime)
        {
        }

        public void ScreenDraw(GameTime gameTime, SpriteBatch spriteBatch)
        {
        }

        public void CrashCloseEverything()
        {
        }

        public string MusicTrackName
        {
            get { return null; }
        }

        public void StopSounds()
        {
        }

        public void ScreenWakeUpDudeYoureOn(GameTime gameTime)
        {
            
        }

        #endregion
    }
}
