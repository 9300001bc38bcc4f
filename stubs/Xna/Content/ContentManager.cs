// Stands in for XNA Framework 3.1's ContentManager: no art is shipped, so textures are white 64x64 placeholders.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.Content
{
    public class ContentManager : IDisposable
    {
        private readonly Dictionary<string, object> mLoaded = new Dictionary<string, object>();

        public ContentManager(IServiceProvider serviceProvider) : this(serviceProvider, "") { }

        public ContentManager(IServiceProvider serviceProvider, string rootDirectory)
        {
            ServiceProvider = serviceProvider;
            RootDirectory = rootDirectory;
        }

        public IServiceProvider ServiceProvider { get; private set; }
        public string RootDirectory { get; set; }

        public virtual T Load<T>(string assetName)
        {
            lock (mLoaded)
            {
                object asset;
                if (!mLoaded.TryGetValue(assetName, out asset))
                    mLoaded[assetName] = asset = Create(typeof(T), assetName);
                return (T)asset;
            }
        }

        private object Create(Type type, string assetName)
        {
            IGraphicsDeviceService service = ServiceProvider == null ? null : ServiceProvider.GetService(typeof(IGraphicsDeviceService)) as IGraphicsDeviceService;
            GraphicsDevice device = service == null ? null : service.GraphicsDevice;
            if (type == typeof(SpriteFont)) return new SpriteFont();
            if (type == typeof(Effect)) return new Effect(device);
            if (type != typeof(Texture2D)) throw new NotSupportedException("No content of type " + type.Name + ": " + assetName);
            // A part's optional no-mount mask, loaded in a try/catch, stays absent: a white one would forbid every mount.
            if (assetName.EndsWith("_nomount")) throw new System.IO.FileNotFoundException("No art: " + assetName);
            Texture2D texture = new Texture2D(device, 64, 64);
            texture.Name = assetName;
            for (int i = 0; i < texture.Pixels.Length; i++) texture.Pixels[i] = Color.White;
            return texture;
        }

        public virtual void Unload()
        {
            lock (mLoaded)
            {
                foreach (object asset in mLoaded.Values)
                    if (asset is IDisposable) ((IDisposable)asset).Dispose();
                mLoaded.Clear();
            }
        }

        public void Dispose() { Unload(); }
    }
}
