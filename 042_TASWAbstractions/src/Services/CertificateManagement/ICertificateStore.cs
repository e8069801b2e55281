/*
 * A disposable certificate store wrapper, opened through Open or OpenForCert on an X509 store name
 * and location.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;

namespace TA.SW.Abstractions.Services.CertificateManagement
{
    public interface ICertificateStore : IDisposable
    {
        void Open(StoreName storeName, OpenFlags openFlags, StoreLocation storeLocation = StoreLocation.CurrentUser);
        /// <summary>
        /// Both open methods default to CurrentUser. CertExists, AddCert and GetThumb take no
        /// certificate argument, so their certificate comes from earlier state such as
        /// certificateBase64 here.
        /// </summary>
        void OpenForCert(StoreName storeName, OpenFlags openFlags, string certificateBase64 = "", StoreLocation storeLocation = StoreLocation.CurrentUser);
        List<string> GetCertThumbs();
        bool CertExists();
        void AddCert();
        string GetThumb();
    }
}
