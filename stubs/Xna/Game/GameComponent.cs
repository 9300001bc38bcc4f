// Stands in for XNA Framework 3.1's game components: plain classes the Game initializes, updates and draws.
using System;
using System.Collections.ObjectModel;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework
{
    public interface IGameComponent
    {
        void Initialize();
    }

    public class GameComponent : IGameComponent, IDisposable
    {
        public GameComponent(Game game) { Game = game; Enabled = true; }
        public Game Game { get; private set; }
        public bool Enabled { get; set; }
        public virtual void Initialize() { }
        public virtual void Update(GameTime gameTime) { }
        public void Dispose() { Dispose(true); }
        protected virtual void Dispose(bool disposing) { }
    }

    public class DrawableGameComponent : GameComponent
    {
        public DrawableGameComponent(Game game) : base(game) { Visible = true; }
        public bool Visible { get; set; }
        public GraphicsDevice GraphicsDevice { get { return Game.GraphicsDevice; } }
        public override void Initialize() { LoadContent(); }
        public virtual void Draw(GameTime gameTime) { }
        protected virtual void LoadContent() { }
        protected virtual void UnloadContent() { }
        protected override void Dispose(bool disposing) { UnloadContent(); }
    }

    public sealed class GameComponentCollection : Collection<IGameComponent>
    {
        private readonly Game mGame;
        internal GameComponentCollection(Game game) { mGame = game; }

        internal IGameComponent[] ToArray()
        {
            IGameComponent[] a = new IGameComponent[Count];
            CopyTo(a, 0);
            return a;
        }

        /// <summary>
        /// Adding the same component twice is allowed here and Game is called directly. XNA throws
        /// ArgumentException on a duplicate and raises a ComponentAdded event instead.
        /// </summary>
        protected override void InsertItem(int index, IGameComponent item)
        {
            base.InsertItem(index, item);
            mGame.ComponentAdded(item);
        }
    }
}
