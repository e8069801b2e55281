/*
 * Creates X509CertificateTx objects from a context handle, a raw pointer or encoded bytes. Every
 * object it creates receives the same ICertInfoCreator given to the factory, and StoreHelper
 * obtains all its certificate objects through this factory.
 */
using System;
using NativeLibs.Interfaces.Handles;
using IxdeTro.Interface.Support.CertInfo;
using IxdeTro.Model;
using IxdeTro.InternalInterfaces;

namespace IxdeTro.Helper
{
    class X509CertificateFactory : IX509CertificateFactory
    {
        private readonly ICertInfoCreator _creator;

        public X509CertificateFactory(ICertInfoCreator creator)
        {
            _creator = creator;
        }
        public X509CertificateTx Create(SafeCertContextHandle safeCertContextHandle)
        {
            return new X509CertificateTx(safeCertContextHandle, _creator);
        }

        public X509CertificateTx Create(IntPtr handle)
        {
            return new X509CertificateTx(handle, _creator);
        }

        public X509CertificateTx Create(byte[] rawData)
        {
            return new X509CertificateTx(rawData, _creator);
        }
    }
}
