/*
 * Initializes the native crypto library and sends its log output to the caller's logger, then
 * shuts the library down in Dispose. The constructor first builds a log callback that converts the
 * native numeric level into one of four logger methods and decodes each message as a
 * null-terminated UTF-8 string. It then starts the library with that callback, but only if the
 * library reports it is not yet initialized. A failed start throws DllNotFoundException.
 */
using System;

using NativeLibs;
using System.Text;
using NativeLibs.General;

using NativeLibs.Interfaces;
using NativeLibs.Interfaces.CommonObject;
using IxdeTro.Interface.Support.CertInfo;
using IxdeTro.Interface.Base;

namespace NativeLibs
{
    internal class VellaTecNativeLibInit : IVellaTecLibInit
    {
        /// <summary>
        /// Holding the delegate in a field keeps it reachable for as long as this object lives.
        /// </summary>
        private readonly CryptoNativeDelegate.WriteLogCallback _funcWriteLog;

        public VellaTecNativeLibInit(ICrossCryptoInit cryptoInit)
        {
            // The first callback argument is ignored. Numeric level 3 becomes Warning, and values
            // outside 0 to 5 reach the default branch. If cryptoInit or its Logger is null, the
            // message is dropped.
            _funcWriteLog = new CryptoNativeDelegate.WriteLogCallback((_, nLogLevel, message) =>
                {
                    switch ((NativeLogLevel)nLogLevel)
                    {
                        case NativeLogLevel.Trace:
                        case NativeLogLevel.Debug:
                            cryptoInit?.Logger?.LogTrace(PtrToStringUtf8(message));
                            break;

                        case NativeLogLevel.Information:
                            cryptoInit?.Logger?.LogInformation(PtrToStringUtf8(message));
                            break;

                        case NativeLogLevel.Warning:
                            cryptoInit?.Logger?.LogWarning(PtrToStringUtf8(message));
                            break;

                        case NativeLogLevel.Error:
                        case NativeLogLevel.Critical:
                            cryptoInit?.Logger?.LogError(PtrToStringUtf8(message));
                            break;

                        default:
                            cryptoInit?.Logger?.LogError($"Incorrect LogLevel {nLogLevel}! Message: " + PtrToStringUtf8(message));
                            break;
                    }
                }
            );

            // When the library is already initialized, this step is skipped, so this instance's
            // callback is not passed in.
            if (!CryptoApi.Tx_CryptoInitialized())
            {
                if (!CryptoApi.Tx_InitializeCrypto(
                        null,
                        IntPtr.Zero,
                        _funcWriteLog,
                        IntPtr.Zero,
                        cryptoInit?.ForceInitializeCryptoApi ?? false))
                {
                    throw new DllNotFoundException();
                }
            }
        }

        public void Dispose()
        {
            CryptoApi.Tx_DeinitializeCrypto();
        }

        private static unsafe string PtrToStringUtf8(IntPtr p)
        {
            // A null message pointer becomes an empty string rather than a failed read.
            if (p == IntPtr.Zero)
                return string.Empty;

            var len = 0;
            var ptr = (byte*)p.ToPointer();

            // Counts bytes up to the first zero byte. For the bytes 'O','K',0 the length is 2 and
            // the result is "OK".
            for (; ptr[len] != 0; len++) ;

            return Encoding.UTF8.GetString(ptr, len);
        }

        /// <summary>
        /// The numeric values 0 to 5 are what the native callback's level argument is cast against.
        /// </summary>
        private enum NativeLogLevel
        {
            Trace = 0,
            Debug,
            Information,
            Warning,
            Error,
            Critical
        }
    }
}
