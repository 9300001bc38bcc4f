// Stands in for XNA Framework 3.1's Game: a real loop (Application.DoEvents) in a Windows Forms window.
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework
{
    public class Game : IDisposable
    {
        internal GraphicsDeviceManager graphicsManager;
        private readonly GameWindow mWindow = new GameWindow();
        private readonly GameComponentCollection mComponents;
        private bool mExit, mInitialized;

        public Game()
        {
            mComponents = new GameComponentCollection(this);
            Content = new ContentManager(new GameServices(this));
            mWindow.Form.FormClosing += delegate { mExit = true; };
        }

        public GameWindow Window { get { return mWindow; } }
        public GameComponentCollection Components { get { return mComponents; } }
        public ContentManager Content { get; set; }
        public GraphicsDevice GraphicsDevice { get { return graphicsManager == null ? null : graphicsManager.GraphicsDevice; } }
        public bool IsFixedTimeStep { get; set; }
        public TimeSpan TargetElapsedTime { get; set; }
        public bool IsActive { get { return mWindow.Active; } }
        public bool IsMouseVisible
        {
            get { return mWindow.MouseVisible; }
            set { mWindow.SetMouseVisible(value); }
        }

        public void Run()
        {
            if (graphicsManager != null) graphicsManager.CreateDevice();
            mWindow.Form.Show();
            Initialize();
            Stopwatch clock = Stopwatch.StartNew();
            TimeSpan last = TimeSpan.Zero, totalGame = TimeSpan.Zero;
            while (!mExit)
            {
                Application.DoEvents();
                if (mExit) break;
                TimeSpan now = clock.Elapsed;
                if (IsFixedTimeStep && now - last < TargetElapsedTime)
                {
                    Thread.Sleep(TargetElapsedTime - (now - last));
                    now = clock.Elapsed;
                }
                TimeSpan elapsed = IsFixedTimeStep ? TargetElapsedTime : now - last;
                GameTime time = new GameTime(now, now - last, totalGame += elapsed, elapsed);
                last = now;
                Update(time);
                if (!mExit && BeginDraw())
                {
                    Draw(time);
                    EndDraw();
                }
            }
            OnExiting(this, EventArgs.Empty);
            UnloadContent();
            mWindow.Form.Dispose();
        }

        public void Exit() { mExit = true; }

        protected virtual void Initialize()
        {
            mInitialized = true;
            foreach (IGameComponent c in mComponents.ToArray()) c.Initialize();
            LoadContent();
        }

        internal void ComponentAdded(IGameComponent c) { if (mInitialized) c.Initialize(); }

        protected virtual void LoadContent() { }
        protected virtual void UnloadContent() { }

        protected virtual void Update(GameTime gameTime)
        {
            foreach (IGameComponent c in mComponents.ToArray())
            {
                GameComponent g = c as GameComponent;
                if (g != null && g.Enabled) g.Update(gameTime);
            }
        }

        protected virtual void Draw(GameTime gameTime)
        {
            foreach (IGameComponent c in mComponents.ToArray())
            {
                DrawableGameComponent d = c as DrawableGameComponent;
                if (d != null && d.Visible) d.Draw(gameTime);
            }
        }

        protected virtual bool BeginDraw() { return GraphicsDevice != null; }
        protected virtual void EndDraw() { GraphicsDevice.Present(); }
        protected virtual void OnExiting(object sender, EventArgs args) { }

        public void Dispose()
        {
            foreach (IGameComponent c in mComponents.ToArray())
                if (c is IDisposable) ((IDisposable)c).Dispose();
            if (!mWindow.Form.IsDisposed) mWindow.Form.Dispose();
        }

        private class GameServices : IServiceProvider
        {
            private Game mGame;
            public GameServices(Game game) { mGame = game; }
            public object GetService(Type t) { return mGame.graphicsManager; }
        }
    }
}
