namespace Bririnia.Gimbal
{
    /// <summary>
    /// Which kinds of vehicle collide with which, and which kinds show up on sensors. NoClip
    /// touches nothing, debris never hits debris and bullets never hit bullets.
    /// </summary>
    public static class ClippingMatrix
    {
        public static bool WillClip(ClippingType a, ClippingType b)
        {
            if (a == ClippingType.NoClip || b == ClippingType.NoClip)
                return false;
            if (a == ClippingType.Flotsam && b == ClippingType.Flotsam)
                return false;
            if (a == ClippingType.Bullet && b == ClippingType.Bullet)
                return false;
            return true;
        }

        public static bool WillSensorReturn(ClippingType type)
        {
            switch (type)
            {
                case ClippingType.NoClip:
                case ClippingType.Flotsam:
                case ClippingType.Bullet:
                case ClippingType.InsertionChassis:
                    return false;
                default:
                    return true;
            }
        }
    }
}
