/*
 * Packs game state into Lidgren messages. Positions, velocities and angular velocities are clamped
 * to a symmetric range and written as fixed-bit ranged values, while the angle and the accurate
 * position are written as full 32-bit floats. Every Read call must mirror its Write call with the
 * same extraBits, or the bit stream falls out of step for everything after it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Lidgren.Network;
using System.ServiceModel;

namespace Bririnia.Gimbal
{
	/**
	 * Various functions to aid data compression and serialization
	 */
	public static class DataJew
	{
		public const int PositionMaxSpan = 100000;
		/// <summary>
		/// Positions span 200000 units over 24 bits, a step of about 0.012; each extra bit halves
		/// that step.
		/// </summary>
		public const int PositionBits = 24;
		public const int VelocityMaxSpan = 20000;
		/// <summary>
		/// Velocity spans 40000 over 16 bits, about 0.61 per step; angular velocity spans 60 over
		/// 16 bits, about 0.0009 per step.
		/// </summary>
		public const int VelocityBits = 16;
		public const int AngleBits = 16;
		public const int AngularVelocityMaxSpan = 30;
		public const int AngularVelocityBits = 16;
		public const int MountPositionMaxSpan = 4096;
		public const int MountPositionBits = 32;


		#region Compressed
		public static void WritePosition(NetOutgoingMessage msg, Vector2 pos, int extraBits)
		{
			// Clamping comes first because a ranged write only covers its range: an X of 150000 is
			// sent, and read back, as 100000.
			msg.WriteRangedSingle(MathHelper.Clamp(pos.X, -PositionMaxSpan, PositionMaxSpan),
				-PositionMaxSpan, PositionMaxSpan, PositionBits + extraBits);
			msg.WriteRangedSingle(MathHelper.Clamp(pos.Y, -PositionMaxSpan, PositionMaxSpan),
				-PositionMaxSpan, PositionMaxSpan, PositionBits + extraBits);
		}
		public static Vector2 ReadPosition(NetIncomingMessage msg, int extraBits)
		{
			float x = msg.ReadRangedSingle(-PositionMaxSpan, PositionMaxSpan, PositionBits + extraBits);
			float y = msg.ReadRangedSingle(-PositionMaxSpan, PositionMaxSpan, PositionBits + extraBits);
			return new Vector2(x, y);
		}
		public static void WriteVelocity(NetOutgoingMessage msg, Vector2 vel, int extraBits)
		{
			msg.WriteRangedSingle(MathHelper.Clamp(vel.X, -VelocityMaxSpan, VelocityMaxSpan),
				-VelocityMaxSpan, VelocityMaxSpan, VelocityBits + extraBits);
			msg.WriteRangedSingle(MathHelper.Clamp(vel.Y, -VelocityMaxSpan, VelocityMaxSpan),
				-VelocityMaxSpan, VelocityMaxSpan, VelocityBits + extraBits);
		}
		public static Vector2 ReadVelocity(NetIncomingMessage msg, int extraBits)
		{
			float x = msg.ReadRangedSingle(-VelocityMaxSpan, VelocityMaxSpan, VelocityBits + extraBits);
			float y = msg.ReadRangedSingle(-VelocityMaxSpan, VelocityMaxSpan, VelocityBits + extraBits);
			return new Vector2(x, y);
		}
		public static void WriteAngle(NetOutgoingMessage msg, float angle, int extraBits)
		{
			// Written as a plain float, so extraBits has no effect here and ReadAngle must
			// likewise read a full float.
			msg.Write(angle);
		}
		public static float ReadAngle(NetIncomingMessage msg, int extraBits)
		{
			return msg.ReadFloat();
		}
		public static void WriteAngularVelocity(NetOutgoingMessage msg, float angVel, int extraBits)
		{
			msg.WriteRangedSingle(MathHelper.Clamp(angVel, -AngularVelocityMaxSpan, AngularVelocityMaxSpan),
				-AngularVelocityMaxSpan, AngularVelocityMaxSpan, AngularVelocityBits + extraBits);
		}
		public static float ReadAngularVelocity(NetIncomingMessage msg, int extraBits)
		{
			return msg.ReadRangedSingle(-AngularVelocityMaxSpan, AngularVelocityMaxSpan, AngularVelocityBits + extraBits);
		}
		#endregion


		#region Accurate

		public static void WriteAccuratePosition(NetOutgoingMessage msg, Vector2 pos)
		{
			// Costs 64 bits against 48 for the compressed position with no extra bits, in exchange
			// for exact float values.
			msg.Write(pos.X);
			msg.Write(pos.Y);
		}
		public static Vector2 ReadAccuratePosition(NetIncomingMessage msg)
		{
			float x = msg.ReadFloat();
			float y = msg.ReadFloat();
			return new Vector2(x, y);
		}
		#endregion
	}
}
