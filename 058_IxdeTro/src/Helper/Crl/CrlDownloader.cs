/*
 * Fetches the body of an HTTP(S) URL into a byte array using a configurable timeout. It returns an
 * empty array when the URL does not produce an HTTP request.
 */
using System.IO;
using System.Net;
using IxdeTro.InternalInterfaces.Crl;

namespace IxdeTro.Helper.Crl
{
    internal class CrlDownloader : ICrlDownloader
    {
        private const int CrlRequestTimeout = 1000;

        public int Timeout { get; set; }

        /// <summary>
        /// Timeout is in milliseconds, so the default is one second.
        /// </summary>
        public CrlDownloader(int timeout = CrlRequestTimeout)
        {
            Timeout = timeout;
        }
        
        public byte[] CrlDownload(string url)
        {
            byte[] buf = new byte[0];

            // Other URL schemes skip the request entirely. Network failures and timeouts thrown by
            // GetResponse reach the caller, because nothing here catches them.
            if (WebRequest.Create(url) is HttpWebRequest httpWebRequest)
            {
                httpWebRequest.Timeout = Timeout;
                using (WebResponse webResponse = httpWebRequest.GetResponse())
                using (Stream stream = webResponse.GetResponseStream())
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    stream?.CopyTo(memoryStream);
                    buf = memoryStream.ToArray();
                }
            }

            return buf;
        }
    }
}
