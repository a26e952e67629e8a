// Stand-in for the small TEA cipher library (namespace TEA, class TEA) the Hoover data files are
// written with: the Tiny Encryption Algorithm on 8-byte blocks with a 128-bit key and the byte
// order of the two block halves chosen by SetEndianess.
using System;

namespace TEA
{
    /// <summary>
    /// Encrypts 8-byte blocks with the Tiny Encryption Algorithm (32 cycles).
    /// </summary>
    public static class TEA
    {
        /// <summary>
        /// The byte order in which a block is read as two 32-bit halves.
        /// </summary>
        public enum Endianess
        {
            LittleEndian,
            BigEndian
        }

        private const uint Delta = 0x9E3779B9;
        private static Endianess _endianess = Endianess.LittleEndian;

        public static void SetEndianess(Endianess endianess)
        {
            _endianess = endianess;
        }

        /// <summary>
        /// Encrypts the whole 8-byte blocks of data in place; trailing bytes stay as they are.
        /// </summary>
        public static void Encrypt(byte[] data, uint[] key)
        {
            if (data == null) throw new ArgumentNullException(nameof(data));
            if (key == null || key.Length != 4) throw new ArgumentException("The key has four 32-bit words.", nameof(key));

            for (int offset = 0; offset + 8 <= data.Length; offset += 8)
            {
                uint v0 = ReadWord(data, offset);
                uint v1 = ReadWord(data, offset + 4);
                uint sum = 0;
                for (int i = 0; i < 32; i++)
                {
                    sum += Delta;
                    v0 += ((v1 << 4) + key[0]) ^ (v1 + sum) ^ ((v1 >> 5) + key[1]);
                    v1 += ((v0 << 4) + key[2]) ^ (v0 + sum) ^ ((v0 >> 5) + key[3]);
                }

                WriteWord(data, offset, v0);
                WriteWord(data, offset + 4, v1);
            }
        }

        private static uint ReadWord(byte[] data, int offset)
        {
            if (_endianess == Endianess.BigEndian)
            {
                return (uint)(data[offset] << 24 | data[offset + 1] << 16 | data[offset + 2] << 8 | data[offset + 3]);
            }

            return (uint)(data[offset + 3] << 24 | data[offset + 2] << 16 | data[offset + 1] << 8 | data[offset]);
        }

        private static void WriteWord(byte[] data, int offset, uint value)
        {
            if (_endianess == Endianess.BigEndian)
            {
                data[offset] = (byte)(value >> 24);
                data[offset + 1] = (byte)(value >> 16);
                data[offset + 2] = (byte)(value >> 8);
                data[offset + 3] = (byte)value;
            }
            else
            {
                data[offset + 3] = (byte)(value >> 24);
                data[offset + 2] = (byte)(value >> 16);
                data[offset + 1] = (byte)(value >> 8);
                data[offset] = (byte)value;
            }
        }
    }
}
