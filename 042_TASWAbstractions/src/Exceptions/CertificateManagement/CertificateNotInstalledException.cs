/*
 * Carries the affected certificate's thumbprint string in Thumb, so a handler can report or retry
 * that certificate.
 */
using System;

namespace TA.SW.Abstractions.Exceptions.CertificateManagement
{
    public class CertificateNotInstalledException : Exception
    {
        public string Thumb { get; set; }

        public CertificateNotInstalledException(string message, string thumb) : base(message)
        {
            Thumb = thumb;
        }
    }
}
