using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using NativeLibs.Interfaces.CommonObject.CommonStructure;

namespace IxdeTro.Helper.X509Helper
{
    internal static class X509CertHelper
    {
        /// <summary>A .NET certificate made from the encoded bytes of a native certificate context.</summary>
        public static X509Certificate2 CreateX509Cert2(IntPtr certContext)
        {
            var context = Marshal.PtrToStructure<CERT_CONTEXT>(certContext);
            var raw = new byte[context.cbCertEncoded];
            Marshal.Copy(context.pbCertEncoded, raw, 0, raw.Length);
            return X509CertificateLoader.LoadCertificate(raw);
        }
    }
}
