// Stands in for XNA Framework 3.1's Effect: shaders are not rebuilt, so an Effect does nothing.
using System;

namespace Microsoft.Xna.Framework.Graphics
{
    public class Effect : IDisposable
    {
        internal Effect(GraphicsDevice graphicsDevice) { GraphicsDevice = graphicsDevice; }
        public GraphicsDevice GraphicsDevice { get; private set; }
        public void Dispose() { }
    }
}
