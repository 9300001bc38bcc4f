// Stands in for XNA Framework 3.1's ContentManager: no art is shipped, so textures are white 64x64 placeholders,
// except those named in PlaceholderSizes.
using System;
using System.Collections.Generic;
using Size = System.Drawing.Size;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.Content
{
    public class ContentManager : IDisposable
    {
        private readonly Dictionary<string, object> mLoaded = new Dictionary<string, object>();

        /// <summary>
        /// Blank art whose size gives a control its click area, sized to the room the game's layouts
        /// leave so that no two controls shown together take the same click (../shared/placeholder-sizes.md).
        /// </summary>
        private static readonly Dictionary<string, Size> PlaceholderSizes = new Dictionary<string, Size>
        {
            { "button_1x1", new Size(4, 4) }, { "button_3x3", new Size(4, 4) },
            { "sharpbutton_1x1", new Size(4, 4) }, { "sharpbutton_3x3", new Size(4, 4) },
            { "thinbutton_1x1", new Size(3, 3) }, { "thinbutton_3x3", new Size(3, 3) },
            { "online_combat", new Size(64, 28) }, { "host_game", new Size(64, 28) }, { "settings", new Size(64, 28) },
            { "hangar_test", new Size(64, 58) }, { "hangar_edit", new Size(64, 58) },
            { "designer_new", new Size(59, 64) },
            { "esc_resume_button", new Size(64, 58) },
            { "esc_hangar_button", new Size(64, 47) }, { "esc_controls_button", new Size(64, 47) },
            { "esc_team_button", new Size(64, 47) }, { "esc_spectate_button", new Size(64, 47) },
            { "checkbox_outer", new Size(16, 16) },
            { "selector_left", new Size(16, 20) }, { "selector_right", new Size(16, 20) },
            { "sliderhor_left", new Size(8, 16) }, { "sliderhor_right", new Size(8, 16) }, { "sliderhor_tick", new Size(8, 16) },
            { "scrollbarvert_top", new Size(16, 16) }, { "scrollbarvert_bottom", new Size(16, 16) }, { "scrollbarvert_tick", new Size(16, 16) },
        };

        public ContentManager(IServiceProvider serviceProvider) : this(serviceProvider, "") { }

        public ContentManager(IServiceProvider serviceProvider, string rootDirectory)
        {
            // A null provider is accepted here and leaves the device null, whereas XNA's
            // constructor throws ArgumentNullException.
            ServiceProvider = serviceProvider;
            RootDirectory = rootDirectory;
        }

        public IServiceProvider ServiceProvider { get; private set; }
        public string RootDirectory { get; set; }

        /// <summary>
        /// RootDirectory is never used: each asset is made in memory, not read from an .xnb file
        /// under it as in XNA.
        /// </summary>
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
            // Any type but SpriteFont, Effect or Texture2D is refused. XNA would read such an
            // asset from disk, and there a missing asset gives ContentLoadException rather than
            // the FileNotFoundException thrown below.
            if (type != typeof(Texture2D)) throw new NotSupportedException("No content of type " + type.Name + ": " + assetName);
            // A part's optional no-mount mask, loaded in a try/catch, stays absent: a white one would forbid every mount.
            if (assetName.EndsWith("_nomount")) throw new System.IO.FileNotFoundException("No art: " + assetName);
            Size size;
            if (!PlaceholderSizes.TryGetValue(assetName, out size)) size = new Size(64, 64);
            Texture2D texture = new Texture2D(device, size.Width, size.Height);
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
