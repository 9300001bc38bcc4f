/*
 * Orders GUI controls so those with WantsToHogInput come before those without. Equal flags, or a
 * null on either side, compare as equal.
 */
using System.Collections.Generic;

namespace Bririnia.Gimbal
{
    public sealed class GUIControlComparer : IComparer<IGUIControl>
    {
        #region IComparer<IGUIControl> Members

        public int Compare(IGUIControl a, IGUIControl b)
        {
            if (a != null && b != null)
            {
                if (a.WantsToHogInput == b.WantsToHogInput)
                {
                    return 0;
                }
                else if (a.WantsToHogInput)
                {
                    // a hogs input and b does not, so a sorts first.
                    return -1;
                }
                else
                {
                    return 1;
                }
            }
            else
            {
                return 0;
            }
        }

        #endregion
    }
}
