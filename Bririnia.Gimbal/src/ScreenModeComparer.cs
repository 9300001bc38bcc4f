using System.Collections.Generic;

namespace Bririnia.Gimbal
{
    /// <summary>
    /// Orders screen modes by width, then by height.
    /// </summary>
    public sealed class ScreenModeComparer : IComparer<ScreenMode>
    {
        public int Compare(ScreenMode x, ScreenMode y)
        {
            if (x.Width != y.Width)
            {
                return x.Width.CompareTo(y.Width);
            }
            return x.Height.CompareTo(y.Height);
        }
    }
}
