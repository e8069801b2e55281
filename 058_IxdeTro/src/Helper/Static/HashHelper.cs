/*
 * Hashes stream contents with an algorithm chosen by name, and maps numeric GOST algorithm ids to
 * those names.
 */
using NativeLibs.Interfaces;
using System.IO;
using System.Threading;
using IxdeTro.Extensions;
using IxdeTro.Interface.Base;
using IxdeTro.SignHashHelper.Hash;

namespace IxdeTro.Helper.Static
{
    internal static class HashHelper
    {
        /// <summary>
        /// Reads from the stream's current position in 32 KB blocks until Read returns 0, feeding
        /// each block to an incremental hash bound to the token logon. Cancellation is checked
        /// before every read, and the stream is left at its end.
        /// </summary>
        public static byte[] HashDataByAlg(this Stream dataToHash, string algName, IVellaTecTokenLogon tokenLogon, ICryptoLoggerAdapter logger, CancellationToken cancellationToken = default)
        {
            using (IncrementalHash cngHash = IncrementalHash.CreateHash(algName, tokenLogon, logger))
            {
                while (true)
                {
                    cancellationToken.Check(logger);

                    const int readBlockSize = 32768;
                    byte[] buff = new byte[readBlockSize];
                    int count = dataToHash.Read(buff, 0, buff.Length);
                    if (count == 0)
                        break;

                    cngHash.AppendData(buff, 0, count);
                }

                return cngHash.GetHashAndReset();
            }
        }

        /// <summary>
        /// Any id other than the two listed maps to "Gost3411".
        /// </summary>
        public static string GetAlgByGostId(int algGostId)
        {
            switch (algGostId)
            {
                case 32801:
                    return "Gost3411_2012_256";
                case 32802:
                    return "Gost3411_2012_512";
                default:
                    return "Gost3411";
            }
        }
    }
}
