// Stand-in for Photon's ExitGames.Client.Photon.Protocol: 4-byte ints and floats written into and
// read from a byte buffer at an offset, in network (big-endian) byte order.
using System;

namespace ExitGames.Client.Photon
{
    public static class Protocol
    {
        public static void Serialize(int value, byte[] target, ref int targetOffset)
        {
            target[targetOffset++] = (byte)(value >> 24);
            target[targetOffset++] = (byte)(value >> 16);
            target[targetOffset++] = (byte)(value >> 8);
            target[targetOffset++] = (byte)value;
        }

        public static void Serialize(float value, byte[] target, ref int targetOffset) =>
            Serialize(BitConverter.ToInt32(BitConverter.GetBytes(value), 0), target, ref targetOffset);

        public static void Deserialize(out int value, byte[] source, ref int offset)
        {
            value = source[offset] << 24 | source[offset + 1] << 16 | source[offset + 2] << 8 | source[offset + 3];
            offset += 4;
        }

        public static void Deserialize(out float value, byte[] source, ref int offset)
        {
            Deserialize(out int bits, source, ref offset);
            value = BitConverter.ToSingle(BitConverter.GetBytes(bits), 0);
        }
    }
}
