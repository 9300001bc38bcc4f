using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Windows.Forms;
using Microsoft.Xna.Framework.Input;
using Microsoft.DirectX.DirectInput;

namespace Bririnia.Gimbal
{
    /// <summary>
    /// An object that can have a lock on placed on it. It mirrors components because they might not be in the render distance.
    /// </summary>
    public sealed class LockOnAbleComponent
    {
        /// <summary>
        /// Kept by reference, so any state read through it is the component's current state, not a
        /// snapshot taken when this entry was built.
        /// </summary>
        public Component OriginatingComponent;
        /// <summary>
        /// Screen coordinates captured at construction; they are not recomputed if the component
        /// moves.
        /// </summary>
        public Vector2 ScreenPosition;
        public bool IsSensorHit;
        public bool IsTeammate;
        public LockOnAbleComponent(Component comp, Vector2 screenPos, bool isSensorHit, bool isTeammate)
        {
            OriginatingComponent = comp;
            ScreenPosition = screenPos;
            IsSensorHit = isSensorHit;
            IsTeammate = isTeammate;
        }
    }
}
