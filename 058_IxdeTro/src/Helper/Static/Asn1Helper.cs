/*
 * Finds the total byte length of a DER-encoded ASN.1 SEQUENCE from its header alone: one tag byte,
 * the length octets, and the content length those octets declare. The stream variant reads the
 * first 20 bytes, which covers any header this parser accepts (at most 6 bytes). It parses them
 * with the byte-array variant and then rewinds the stream.
 */
using System;
using System.IO;

namespace IxdeTro.Helper.Static;

internal static class Asn1Helper
{
    /// <summary>
    /// Returns 0 instead of throwing on any failure, such as an empty stream, a tag other than
    /// SEQUENCE, or an unsupported length form.
    /// </summary>
    public static int SafeGetActualAsn1ObjectLength(Stream sign)
    {
        try
        {
            var buf = new byte[20];
            if (sign.Read(buf, 0, buf.Length) == 0)
                throw new InvalidOperationException("Не удалось прочитать из потока");
            return GetActualAsn1ObjectLength(buf);
        }
        catch (Exception)
        {
            return 0;
        }
        finally
        {
            // Runs on success and on failure, so the caller can always read the stream again from
            // its start.
            sign.Position = 0;
        }
    }

    public static int GetActualAsn1ObjectLength(byte[] data)
    {
        if (data == null || data.Length < 2)
            throw new ArgumentException("Файл слишком короткий.");

        int offset = 0;
        byte b0 = data[offset++];

        // Expected SEQUENCE tag 0x30
        if (b0 != 0x30)
            throw new InvalidOperationException($"Ожидался ASN.1 SEQUENCE (0x30), а получен 0x{b0:X2}.");

        int contentLength = ReadAsn1Length(data, ref offset);
        // Example: header 30 82 01 F4 leaves offset at 4 and gives content length 0x01F4 = 500, so
        // 504 is returned.
        return offset + contentLength;
    }

    private static int ReadAsn1Length(byte[] data, ref int offset)
    {
        if (offset >= data.Length)
            throw new InvalidOperationException("Неожиданный конец данных при чтении длины.");

        byte first = data[offset++];
        if ((first & 0x80) == 0)
        {
            // short form
            return first;
        }
        else
        {
            // long form
            int lenOct = first & 0x7F;
            if (lenOct == 0)
                throw new NotSupportedException("Indefinite length BER не поддержан этим методом.");
            if (lenOct > 4)
                throw new NotSupportedException("Слишком большая ASN.1 длина.");
            if (offset + lenOct > data.Length)
                throw new InvalidOperationException("Неожиданный конец данных при чтении длинной формы length.");

            int len = 0;
            for (int i = 0; i < lenOct; i++)
                len = (len << 8) | data[offset++];
            return len;
        }
    }
}
