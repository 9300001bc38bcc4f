using Microsoft.Xna.Framework;

namespace Bririnia.Gimbal
{
    /// <summary>
    /// A world with nothing in it: no clouds, no carriers, no relicts. The designer, hangar, title
    /// screen and thumbnail renderer use it to hold a single vehicle.
    /// </summary>
    public sealed class EmptyWorld : World
    {
        public EmptyWorld(GimbalGameInstance gimbalInstance, Maps map)
            : base(gimbalInstance, map)
        {
        }

        protected override void SetupCloudLayers()
        {
        }

        internal override void SetupPlayerVehicle(Vehicle vehicle)
        {
            // No carrier to launch from: the vehicle stays where it is.
        }

        public override void SetupRound()
        {
        }
    }
}
