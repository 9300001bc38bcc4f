// Stand-in for Lidgren.Network's message buffers (NetBuffer, NetOutgoingMessage, NetIncomingMessage):
// a bit-level buffer with the Write/Read/Peek members the game and Crude call.
using System;
using System.Net;
using System.Text;

namespace Lidgren.Network
{
    public class NetException : Exception
    {
        public NetException(string message) : base(message) { }
    }

    public class NetBuffer
    {
        internal byte[] m_data = new byte[16];
        internal int m_bitLength;
        internal long m_readPosition;

        public int LengthBits { get { return m_bitLength; } }
        public int LengthBytes { get { return (m_bitLength + 7) / 8; } }
        public long Position { get { return m_readPosition; } set { m_readPosition = value; } }
        public int PositionInBytes { get { return (int)(m_readPosition / 8); } }

        internal void WriteBits(ulong value, int numberOfBits)
        {
            int needed = (m_bitLength + numberOfBits + 7) / 8;
            if (needed > m_data.Length)
                Array.Resize(ref m_data, Math.Max(needed, m_data.Length * 2));
            for (int i = 0; i < numberOfBits; i++)
            {
                int pos = m_bitLength + i;
                if (((value >> i) & 1) != 0)
                    m_data[pos >> 3] |= (byte)(1 << (pos & 7));
            }
            m_bitLength += numberOfBits;
        }

        internal ulong ReadBits(int numberOfBits)
        {
            if (m_readPosition + numberOfBits > m_bitLength)
                throw new NetException("Trying to read past the buffer size");
            ulong value = 0;
            for (int i = 0; i < numberOfBits; i++)
            {
                long pos = m_readPosition + i;
                if ((m_data[pos >> 3] & (1 << (int)(pos & 7))) != 0)
                    value |= 1UL << i;
            }
            m_readPosition += numberOfBits;
            return value;
        }

        public void Write(bool value) { WriteBits(value ? 1UL : 0UL, 1); }
        public void Write(byte value) { WriteBits(value, 8); }
        public void Write(short value) { WriteBits((ushort)value, 16); }
        public void Write(ushort value) { WriteBits(value, 16); }
        public void Write(int value) { WriteBits((uint)value, 32); }
        public void Write(uint value) { WriteBits(value, 32); }
        public void Write(float value) { WriteBits(BitConverter.ToUInt32(BitConverter.GetBytes(value), 0), 32); }

        public void Write(byte[] source)
        {
            if ((m_bitLength & 7) == 0)
            {
                int start = m_bitLength / 8;
                if (start + source.Length > m_data.Length)
                    Array.Resize(ref m_data, Math.Max(start + source.Length, m_data.Length * 2));
                Buffer.BlockCopy(source, 0, m_data, start, source.Length);
                m_bitLength += source.Length * 8;
            }
            else
            {
                foreach (byte b in source)
                    WriteBits(b, 8);
            }
        }

        public void Write(string source)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(source ?? "");
            uint length = (uint)bytes.Length;
            while (length >= 0x80)
            {
                Write((byte)(length | 0x80));
                length >>= 7;
            }
            Write((byte)length);
            Write(bytes);
        }

        public void WritePadBits()
        {
            m_bitLength = (m_bitLength + 7) / 8 * 8;
            if (m_bitLength / 8 > m_data.Length)
                Array.Resize(ref m_data, m_bitLength / 8);
        }

        public void WriteRangedSingle(float value, float min, float max, int numberOfBits)
        {
            ulong maxVal = (1UL << numberOfBits) - 1;
            double unit = ((double)value - min) / ((double)max - min);
            WriteBits((ulong)Math.Round(Math.Max(0.0, Math.Min(1.0, unit)) * maxVal), numberOfBits);
        }

        public void WriteRangedInteger(int min, int max, int value)
        {
            WriteBits((uint)(value - min), BitsToHold((uint)(max - min)));
        }

        public void WriteHalfPrecision(float value)
        {
            uint bits = BitConverter.ToUInt32(BitConverter.GetBytes(value), 0);
            uint sign = (bits >> 16) & 0x8000;
            int rawExp = (int)((bits >> 23) & 0xff);
            int exp = rawExp - 127 + 15;
            uint mant = bits & 0x7fffff;
            uint half;
            if (rawExp == 0xff)
                half = sign | 0x7c00 | (mant != 0 ? 0x200u : 0u);
            else if (exp >= 31)
                half = sign | 0x7c00;
            else if (exp <= 0)
            {
                if (exp < -10)
                    half = sign;
                else
                {
                    mant |= 0x800000;
                    int shift = 14 - exp;
                    half = sign | (mant >> shift);
                    if (((mant >> (shift - 1)) & 1) != 0)
                        half++;
                }
            }
            else
            {
                half = sign | ((uint)exp << 10) | (mant >> 13);
                if ((mant & 0x1000) != 0)
                    half++;
            }
            WriteBits(half, 16);
        }

        public bool ReadBoolean() { return ReadBits(1) != 0; }
        public byte ReadByte() { return (byte)ReadBits(8); }
        public short ReadInt16() { return (short)ReadBits(16); }
        public ushort ReadUInt16() { return (ushort)ReadBits(16); }
        public int ReadInt32() { return (int)ReadBits(32); }
        public uint ReadUInt32() { return (uint)ReadBits(32); }
        public float ReadFloat() { return BitConverter.ToSingle(BitConverter.GetBytes((uint)ReadBits(32)), 0); }
        public float ReadSingle() { return ReadFloat(); }

        public byte[] ReadBytes(int numberOfBytes)
        {
            if (numberOfBytes < 0 || m_readPosition + (long)numberOfBytes * 8 > m_bitLength)
                throw new NetException("Trying to read past the buffer size");
            byte[] result = new byte[numberOfBytes];
            if ((m_readPosition & 7) == 0)
            {
                Buffer.BlockCopy(m_data, (int)(m_readPosition / 8), result, 0, numberOfBytes);
                m_readPosition += numberOfBytes * 8L;
            }
            else
            {
                for (int i = 0; i < numberOfBytes; i++)
                    result[i] = ReadByte();
            }
            return result;
        }

        public string ReadString()
        {
            uint length = 0;
            int shift = 0;
            byte b;
            do
            {
                b = ReadByte();
                length |= (uint)(b & 0x7f) << shift;
                shift += 7;
            } while ((b & 0x80) != 0);
            return Encoding.UTF8.GetString(ReadBytes((int)length));
        }

        public void SkipPadBits()
        {
            m_readPosition = (m_readPosition + 7) / 8 * 8;
        }

        public void ReadPadBits() { SkipPadBits(); }

        public float ReadRangedSingle(float min, float max, int numberOfBits)
        {
            ulong maxVal = (1UL << numberOfBits) - 1;
            return (float)(min + ((double)max - min) * ReadBits(numberOfBits) / maxVal);
        }

        public int ReadRangedInteger(int min, int max)
        {
            return min + (int)ReadBits(BitsToHold((uint)(max - min)));
        }

        public float ReadHalfPrecisionSingle()
        {
            uint h = (uint)ReadBits(16);
            uint sign = (h & 0x8000) << 16;
            int exp = (int)((h >> 10) & 0x1f);
            uint mant = h & 0x3ff;
            if (exp == 0)
            {
                float f = (float)(mant * Math.Pow(2, -24));
                return sign != 0 ? -f : f;
            }
            uint bits = exp == 31
                ? sign | 0x7f800000 | (mant << 13)
                : sign | ((uint)(exp - 15 + 127) << 23) | (mant << 13);
            return BitConverter.ToSingle(BitConverter.GetBytes(bits), 0);
        }

        public byte PeekByte()
        {
            long pos = m_readPosition;
            byte b = ReadByte();
            m_readPosition = pos;
            return b;
        }

        public byte[] PeekBytes(int numberOfBytes)
        {
            long pos = m_readPosition;
            byte[] b = ReadBytes(numberOfBytes);
            m_readPosition = pos;
            return b;
        }

        static int BitsToHold(uint value)
        {
            int bits = 1;
            while ((value >>= 1) != 0)
                bits++;
            return bits;
        }
    }

    /// <summary>
    /// Here a message can be built with new, whereas Lidgren's constructor for it is internal and
    /// messages come from NetPeer.CreateMessage.
    /// </summary>
    public class NetOutgoingMessage : NetBuffer
    {
        internal byte[] ToArray()
        {
            byte[] result = new byte[LengthBytes];
            Buffer.BlockCopy(m_data, 0, result, 0, result.Length);
            return result;
        }
    }

    public class NetIncomingMessage : NetBuffer
    {
        internal NetIncomingMessage(NetIncomingMessageType type, byte[] data, int bitLength)
        {
            MessageType = type;
            m_data = data;
            m_bitLength = bitLength;
        }

        public NetIncomingMessageType MessageType { get; internal set; }
        public NetConnection SenderConnection { get; internal set; }
        public IPEndPoint SenderEndpoint { get; internal set; }
    }
}
