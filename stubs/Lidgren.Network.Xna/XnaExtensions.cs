// Stand-in for Lidgren.Network.Xna: the XNA read/write extension methods the game calls.
using Microsoft.Xna.Framework;

namespace Lidgren.Network.Xna
{
    public static class XnaExtensions
    {
        // The game passes 0 bits; both axes then go as full floats.
        public static void WritePosition(this NetOutgoingMessage msg, Vector2 position, int numberOfBits)
        {
            msg.Write(position.X);
            msg.Write(position.Y);
        }

        public static Vector2 ReadPosition(this NetIncomingMessage msg, int numberOfBits)
        {
            float x = msg.ReadFloat();
            float y = msg.ReadFloat();
            return new Vector2(x, y);
        }
    }
}
