/*
 * Obtains an RFC 3161 timestamp token for a signature hash from the configured TSP server.
 * RequestTimeStamp runs the HTTP exchange on the thread pool and blocks until it finishes. It then
 * parses the response with BouncyCastle and returns the token as DER-encoded CMS SignedData. The
 * HTTP handler uses no proxy when no proxy settings are set. Otherwise it uses the configured
 * proxy values, falling back to the system proxy for a missing URL or for credentials.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Org.BouncyCastle.Tsp;
using IxdeTro.Helper.Static;
using IxdeTro.Interface;
using IxdeTro.Interface.Base;
using IxdeTro.Interface.Enums;
using IxdeTro.Interface.Exceptions;
using IxdeTro.InternalInterfaces;

namespace IxdeTro.Helper
{
    class TimeStampHelper : ITimeStampHelper
    {
        private readonly ICryptoLoggerAdapter _logger;
        private readonly ICrossCryptoSettings _crossCryptoSettings;

        public TimeStampHelper(ICryptoLoggerAdapter logger, ICrossCryptoSettings crossCryptoSettings)
        {
            _logger = logger;
            _crossCryptoSettings = crossCryptoSettings;
        }

        /// <summary>
        /// Blocks the caller until the request finishes. The token is given to Task.Run and Wait
        /// only; CreateTimeStampAsync does not receive it.
        /// </summary>
        public byte[] RequestTimeStamp(byte[] signedValueHash, int hashAlgorithm, CancellationToken cancellationToken)
        {
            var timeStampTask = Task.Run(() =>
                                        CreateTimeStampAsync(signedValueHash, hashAlgorithm), cancellationToken);
            try
            {
                timeStampTask.Wait(cancellationToken);
            }
            catch(Exception e)
            {
                // Wait reports task failures as AggregateException. A TspAccessException inside is
                // unwrapped and thrown directly; anything else, including cancellation of the
                // wait, is rethrown as is.
                if (e.InnerException is TspAccessException customException)
                {
                    throw customException;
                }
                throw;
            }
            
            var stampLocalStream = timeStampTask.Result;

            try
            {
                // The stream comes back positioned at its end after the copy, so it is rewound
                // before parsing.
                stampLocalStream.Position = 0;
                var tspResponse = new TimeStampResponse(stampLocalStream);
                // PKIStatus 0 means granted; every other status, including 1 (granted with
                // modifications), throws with the status value.
                if (tspResponse.Status != 0)
                {
                    throw LoggerHelper.LogException(new IxdeTroException(ErrorCodes.TspCreateTimeStampInvalidResponse, tspResponse.Status), _logger);
                }
                return tspResponse.TimeStampToken.ToCmsSignedData().GetEncoded();
            }
            finally
            {
                stampLocalStream?.Dispose();
            }
        }

        /// <summary>
        /// Создает временную метку для подписанных данных
        /// </summary>
        /// <param name="signatureHash">Хеш образ подписанных данных</param>
        /// <param name="hashAlgorithm">Алгоритм хэширования</param>
        /// <returns>Временная метка для подписанных данных а DER формате</returns>
        private async Task<Stream> CreateTimeStampAsync(byte[] signatureHash, int hashAlgorithm)
        {

            // Thrown outside the try, so it is not wrapped as TspAccessException. Through Wait it
            // arrives as AggregateException and is rethrown unchanged by RequestTimeStamp.
            if (string.IsNullOrEmpty(_crossCryptoSettings.TspServerAddress))
            {
                throw LoggerHelper.LogException(new IxdeTroException(ErrorCodes.NoTspServerAddress, "Не задан адрес TSP сервера", 0), _logger);
            }

            try
            {
                var tspTimestampGen = new TimeStampRequestGenerator();
                // Asks the server to include its signing certificate in the token.
                tspTimestampGen.SetCertReq(true); 
                // The hash algorithm identifier comes from SignatureHelper.GetDerAlgIdByGostId
                // applied to hashAlgorithm, and the request is DER-encoded.
                var requestData =
                    tspTimestampGen.Generate(SignatureHelper.GetDerAlgIdByGostId(hashAlgorithm), signatureHash).GetEncoded();
                var httpClient =
                    new HttpClient(CreateHttpClientHandler(new Uri(_crossCryptoSettings.TspServerAddress)))
                    {
                        BaseAddress = new Uri(_crossCryptoSettings.TspServerAddress)
                    };
                httpClient.DefaultRequestHeaders.CacheControl = new CacheControlHeaderValue { NoCache = true };
                using var requestStream = new MemoryStream(requestData);
                var reqCont = new StreamContent(requestStream);
                reqCont.Headers.Add("Content-type", "application/timestamp-query");
                // Posting to an empty relative URI sends the request to BaseAddress itself.
                var response = await httpClient.PostAsync(string.Empty, reqCont);
                var readyStamp = new MemoryStream();
                // The body is copied whatever the HTTP status and is left for TimeStampResponse to
                // parse.
                await response.Content.CopyToAsync(readyStamp);
                return readyStamp;
            }
            catch (Exception e)
            {
                // Every failure in building or sending the request, including a malformed address,
                // becomes TspAccessException.
                throw LoggerHelper.LogException(new TspAccessException(e, $"Ошибка при обращении к TSP серверу: {e.Message}"), _logger);
            }
        }
        private HttpClientHandler CreateHttpClientHandler(Uri requestUri)
        {
            // A direct connection is used only when the settings are absent or Login, Password and
            // Url are all empty; any one of them set switches to an explicit proxy.
            if (_crossCryptoSettings.ProxySettings == null || (string.IsNullOrEmpty(_crossCryptoSettings.ProxySettings.Login) && string.IsNullOrEmpty(_crossCryptoSettings.ProxySettings.Password) && string.IsNullOrEmpty(_crossCryptoSettings.ProxySettings.Url)) )
            {
                return new HttpClientHandler() { UseProxy = false };
            }
            else
            {
                return GetClientHandlerWithSetProxySettings(requestUri);
            }  
        }

        private HttpClientHandler GetClientHandlerWithSetProxySettings(Uri requestUri)
        {
            var webProxy = new System.Net.WebProxy();

            var savedSystemProxy = System.Net.WebRequest.GetSystemWebProxy();
            
            // Without a configured URL, the address the system proxy would choose for requestUri
            // is used.
            webProxy.Address = !string.IsNullOrEmpty(_crossCryptoSettings.ProxySettings?.Url) ? new Uri(_crossCryptoSettings.ProxySettings.Url) : savedSystemProxy.GetProxy(requestUri);

            // If either Login or Password is set, both are used as given; otherwise the system
            // proxy's credentials are taken.
            if(!string.IsNullOrEmpty(_crossCryptoSettings.ProxySettings?.Login) || !string.IsNullOrEmpty(_crossCryptoSettings.ProxySettings?.Password))
                webProxy.Credentials = new System.Net.NetworkCredential(_crossCryptoSettings.ProxySettings.Login, _crossCryptoSettings.ProxySettings.Password);
            else
                webProxy.Credentials = savedSystemProxy.Credentials;
            return new HttpClientHandler { UseProxy = true, Proxy = webProxy };
        }
    }
}
