// Stand-in for the game's updater (UpdateGimbal.exe and its GimbalNeedsUpdate check).
// No update server exists here, so no update is ever found and the program has nothing to do.
using System;

namespace UpdateGimbal
{
    public static class UpdateGimbal
    {
        public static bool GimbalNeedsUpdate()
        {
            return false;
        }

        public static void Main(string[] args)
        {
            Console.WriteLine("No update server is available; Gimbal is left as it is.");
        }
    }
}
