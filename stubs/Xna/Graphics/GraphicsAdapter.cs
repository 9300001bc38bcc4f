// Stands in for XNA Framework 3.1's GraphicsAdapter: one adapter with pixel shader 2.0 and the X screen's size.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Forms;

namespace Microsoft.Xna.Framework.Graphics
{
    public enum ShaderProfile { PS_1_1, PS_1_4, PS_2_0, PS_3_0 }

    public class GraphicsDeviceCapabilities
    {
        public ShaderProfile MaxPixelShaderProfile { get; internal set; }
    }

    public class DisplayMode
    {
        public int Width { get; internal set; }
        public int Height { get; internal set; }
        public SurfaceFormat Format { get { return SurfaceFormat.Color; } }
    }

    public sealed class GraphicsAdapter
    {
        private static readonly GraphicsAdapter sDefault = new GraphicsAdapter();

        public static GraphicsAdapter DefaultAdapter { get { return sDefault; } }
        public static ReadOnlyCollection<GraphicsAdapter> Adapters
        {
            get { return new ReadOnlyCollection<GraphicsAdapter>(new GraphicsAdapter[] { sDefault }); }
        }

        public GraphicsDeviceCapabilities GetCapabilities(DeviceType deviceType)
        {
            GraphicsDeviceCapabilities caps = new GraphicsDeviceCapabilities();
            // This is fixed at pixel shader 2.0 whatever the hardware or device type, where XNA
            // reports what the adapter supports.
            caps.MaxPixelShaderProfile = ShaderProfile.PS_2_0;
            return caps;
        }

        public DisplayMode CurrentDisplayMode
        {
            get
            {
                DisplayMode mode = new DisplayMode();
                mode.Width = Screen.PrimaryScreen.Bounds.Width;
                mode.Height = Screen.PrimaryScreen.Bounds.Height;
                return mode;
            }
        }

        public IEnumerable<DisplayMode> SupportedDisplayModes
        {
            // This yields only the current mode, where XNA lists every mode the adapter supports.
            get { yield return CurrentDisplayMode; }
        }
    }
}
