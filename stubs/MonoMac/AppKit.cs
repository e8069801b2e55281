// Stand-in for MonoMac (the macOS AppKit and Security bindings), which NuGet does not serve here.
// QuataVik calls these only on macOS, to show a certificate and to bring itself to the front; this
// build has no Cocoa bridge, so each call reports that the platform is not supported.
using System.Security.Cryptography.X509Certificates;

namespace MonoMac.AppKit
{
    public enum NSAlertStyle { Warning = 0, Informational = 1, Critical = 2 }

    [Flags]
    public enum NSApplicationActivationOptions { ActivateAllWindows = 1, ActivateIgnoringOtherWindows = 2 }

    public sealed class NSAlert
    {
        public string? MessageText { get; set; }
        public string? InformativeText { get; set; }
        public NSAlertStyle AlertStyle { get; set; }

        public long RunModal() => throw new PlatformNotSupportedException("AppKit is available on macOS only.");
    }

    public sealed class NSRunningApplication
    {
        public static NSRunningApplication CurrentApplication { get; } = new();

        public bool Activate(NSApplicationActivationOptions options) => false;
    }
}

namespace MonoMac.Security
{
    public sealed class SecPolicy
    {
        private SecPolicy()
        {
        }

        public static SecPolicy CreateBasicX509Policy() => new();
    }

    public sealed class SecTrust
    {
        public SecTrust(X509Certificate2 certificate, SecPolicy policy)
        {
            Certificate = certificate;
        }

        public X509Certificate2 Certificate { get; }

        public int Evaluate() => throw new PlatformNotSupportedException("The Security framework is available on macOS only.");
    }
}
