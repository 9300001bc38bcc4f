/*
 * Collects the width and height of each attached screen, once per distinct size, in the order that
 * Screen.AllScreens lists them.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace Bririnia.Gimbal
{
    /// <summary>
    /// Lists the resolutions of the screens attached to this machine.
    /// </summary>
    public static class RezDetector
    {
        public static List<ScreenMode> GetResolutions()
        {
            List<ScreenMode> modes = new List<ScreenMode>();
            foreach (Screen screen in Screen.AllScreens)
            {
                ScreenMode mode = new ScreenMode(screen.Bounds.Width, screen.Bounds.Height);
                // Contains uses ScreenMode.Equals, so two screens of 1920 × 1080 give one entry.
                if (!modes.Contains(mode))
                {
                    modes.Add(mode);
                }
            }
            return modes;
        }
    }
}
