using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


using Bririnia.Gimbal.Parts;

namespace Bririnia.Gimbal
{
    public sealed class DebugWorld : World
    {

        public DebugWorld(GimbalGameInstance gimbalInstance, Maps map) : base(gimbalInstance, map) { }

        /// <summary>
        /// To be called AFTER all players are added to the world and all ranks have been determined.
        /// </summary>
        internal override void SetupPlayerVehicle(Vehicle vehicle)
        {
            if (vehicle != null)
            {

                // Every player vehicle starts at the same spot, facing angle 0, 1400 units from
                // the relict placed in SetupRound.
                vehicle.CoreComponent.Physics.Position = new Vector2(0, 400);
                vehicle.CoreComponent.Physics.Angle = 0;
            }
        }

        public override void SetupRound()
        {
            // One obstacle at a fixed spot for testing.
            PlaceRelict(new RelictSquareMedium(), new Vector2(0, -1000), 0);
        }


        public override void LoadContent()
        {
 	        base.LoadContent();
            SetLandTexture("desert_terrain");
        }

        
    }
}
