// Stand-in for the Vanara.PInvoke.Crypt32 and Vanara.PInvoke.CryptUI packages, which NuGet does not
// serve here: the few crypt32.dll and cryptui.dll calls QuataVik makes, declared directly. They
// exist on Windows only; QuataVik calls them behind Windows checks.
using System.Runtime.InteropServices;

namespace Vanara.PInvoke;

public readonly struct HWND
{
    public HWND(IntPtr handle) => Handle = handle;

    public IntPtr Handle { get; }

    public static readonly HWND NULL = new(IntPtr.Zero);
}

public static class Crypt32
{
    public enum CertPropId : uint
    {
        CERT_KEY_PROV_INFO_PROP_ID = 2,
        CERT_HASH_PROP_ID = 3,
    }

    public readonly struct PCCERT_CONTEXT
    {
        public PCCERT_CONTEXT(IntPtr handle) => Handle = handle;

        public IntPtr Handle { get; }

        public static explicit operator PCCERT_CONTEXT(IntPtr handle) => new(handle);
    }

    /// <summary>A certificate context the holder frees with CertFreeCertificateContext.</summary>
    public sealed class SafePCCERT_CONTEXT : SafeHandle
    {
        public SafePCCERT_CONTEXT()
            : base(IntPtr.Zero, true)
        {
        }

        public override bool IsInvalid => handle == IntPtr.Zero;

        public static implicit operator PCCERT_CONTEXT(SafePCCERT_CONTEXT context) => new(context.handle);

        protected override bool ReleaseHandle() => CertFreeCertificateContext(handle);
    }

    public static bool CertGetCertificateContextProperty(PCCERT_CONTEXT context, CertPropId propId, IntPtr data, ref uint size)
        => CertGetCertificateContextPropertyNative(context.Handle, (uint)propId, data, ref size);

    [DllImport("crypt32.dll", EntryPoint = "CertGetCertificateContextProperty", SetLastError = true)]
    [return: MarshalAs(UnmanagedType.Bool)]
    private static extern bool CertGetCertificateContextPropertyNative(IntPtr context, uint propId, IntPtr data, ref uint size);

    [DllImport("crypt32.dll", SetLastError = true)]
    [return: MarshalAs(UnmanagedType.Bool)]
    private static extern bool CertFreeCertificateContext(IntPtr context);
}

public static class CryptUI
{
    [Flags]
    public enum CryptUIViewCertificateFlags : uint
    {
        CRYPTUI_DISABLE_EXPORT = 0x00002000,
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct CRYPTUI_VIEWCERTIFICATE_STRUCT
    {
        public uint dwSize;
        public HWND hwndParent;
        public CryptUIViewCertificateFlags dwFlags;
        public string? szTitle;
        public IntPtr pCertContext;
        public IntPtr rgszPurposes;
        public uint cPurposes;
        public IntPtr pCryptProviderData;
        [MarshalAs(UnmanagedType.Bool)] public bool fpCryptProviderDataTrustedUsage;
        public uint idxSigner;
        public uint idxCert;
        [MarshalAs(UnmanagedType.Bool)] public bool fCounterSigner;
        public uint idxCounterSigner;
        public uint cStores;
        public IntPtr rghStores;
        public uint cPropSheetPages;
        public IntPtr rgPropSheetPages;
        public uint nStartPage;
    }

    [DllImport("cryptui.dll", CharSet = CharSet.Unicode, SetLastError = true)]
    [return: MarshalAs(UnmanagedType.Bool)]
    public static extern bool CryptUIDlgViewCertificate(in CRYPTUI_VIEWCERTIFICATE_STRUCT viewInfo, [MarshalAs(UnmanagedType.Bool)] out bool propertiesChanged);

    [DllImport("cryptui.dll", CharSet = CharSet.Unicode, SetLastError = true)]
    public static extern Crypt32.SafePCCERT_CONTEXT CryptUIDlgSelectCertificateFromStore(IntPtr certStore, HWND parent, string title, string displayString, uint dontUseColumn, uint flags, IntPtr reserved);
}
