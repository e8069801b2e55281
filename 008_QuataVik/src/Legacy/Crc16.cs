/*
 * Computes a 16-bit CRC using the reflected form of polynomial 0x8005, with a zero start value and
 * no final XOR. The static constructor fills a 256-entry lookup table once, and ComputeChecksum
 * then consumes one byte per table step.
 */
using System.Security.Cryptography;

namespace QuataVik.Legacy {
    public static class Crc16 {
        const ushort POLYNOMIAL = 0xA001;
        static readonly ushort[] Table;
        /// <summary>
        /// An empty array returns 0; otherwise each step indexes the table by the low byte of crc
        /// XOR the input byte.
        /// </summary>
        public static ushort ComputeChecksum(byte[] bytes) {
            ushort crc = 0;
            for (int i = 0; i < bytes.Length; ++i) {
                byte index = (byte)(crc ^ bytes[i]);
                crc = (ushort)((crc >> 8) ^ Table[index]);
            }

            return crc;
        }

        /// <summary>
        /// Each entry is the CRC of its index byte after eight shift-and-conditional-XOR rounds;
        /// for example, Table[0] stays 0.
        /// </summary>
        static Crc16() {
            Table = new ushort[256];

            for (ushort i = 0; i < Table.Length; ++i) {
                ushort value = 0;
                ushort temp = i;

                for (byte j = 0; j < 8; ++j) {
                    if (((value ^ temp) & 0x0001) != 0) {
                        value = (ushort)((value >> 1) ^ POLYNOMIAL);
                    } else {
                        value >>= 1;
                    }

                    temp >>= 1;
                }

                Table[i] = value;
            }
        }
    }
}
