using Microsoft.Xna.Framework;

namespace Bririnia.Gimbal.BloomPostprocess
{
    /// <summary>
    /// The glow pass drawn over the finished frame, tuned by a BloomSettings. The XNA stand-in has
    /// no shaders or render targets, so it keeps its settings and visibility but draws nothing.
    /// </summary>
    public sealed class BloomComponent : DrawableGameComponent
    {
        private BloomSettings mSettings = BloomSettings.PresetSettings[0];

        public BloomComponent(Game game)
            : base(game)
        {
        }

        public BloomSettings Settings
        {
            get { return mSettings; }
            set { mSettings = value; }
        }

        /// <summary>
        /// Called when the window's client size changes; there are no window-sized targets to
        /// rebuild here.
        /// </summary>
        public void Resize()
        {
        }

        public override void Draw(GameTime gameTime)
        {
        }
    }
}
