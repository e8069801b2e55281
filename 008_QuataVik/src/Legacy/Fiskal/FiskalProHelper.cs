namespace QuataVik.Legacy.Fiskal
{
    internal static class FiskalProHelper
    {
        /// <summary>
        /// Frame layout: 0x01 0x01, a big-endian 16-bit length, the payload, then an XOR check byte
        /// over the payload only. For example, "AB" becomes 01 01 00 02 41 42 03, since 0x41 ^ 0x42
        /// = 0x03.
        /// </summary>
        public static byte[] GetFiskalCommandPacket(string data)
        {
            int length = data.Length;
            byte[] toSend = new byte[length + 5];

            toSend[0] = 0x01;
            toSend[1] = 0x01;
            toSend[2] = (byte)(length / 256);
            toSend[3] = (byte)(length % 256);

            for (int i = 0; i < length; i++)
            {
                // Each char is cast straight to a byte, so characters above 0xFF lose their high
                // bits. Payloads longer than 65535 characters wrap the length field.
                toSend[4 + i] = (byte)data[i];
            }

            byte[] lrcBytes = new byte[length];
            System.Array.Copy(toSend, 4, lrcBytes, 0, length);

            toSend[length + 5 - 1] = Lrc(lrcBytes, length);

            return toSend;
        }

        public static byte Lrc(byte[] b, int len)
        {
            byte sum = 0;
            for (int i = 0; i < len; i++)
            {
                sum ^= b[i];
            }

            return sum;
        }
    }
}
