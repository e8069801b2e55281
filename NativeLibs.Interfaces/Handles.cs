using System;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace NativeLibs.Interfaces.Handles
{
    /// <summary>
    /// Native release calls for the handle types; set once by <see cref="Init.HandleInit"/> when the
    /// library starts. Handles released before that are only forgotten.
    /// </summary>
    public static class NativeDestroy
    {
        public static ITxNativeDestroyApi Api { get; internal set; }
    }

    /// <summary>Handle of a certificate context (PCCERT_CONTEXT).</summary>
    public class SafeCertContextHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        public SafeCertContextHandle() : base(true) { }
        public SafeCertContextHandle(IntPtr handle) : base(true) { SetHandle(handle); }
        public SafeCertContextHandle(IntPtr handle, bool ownsHandle) : base(ownsHandle) { SetHandle(handle); }

        public static SafeCertContextHandle InvalidHandle => new SafeCertContextHandle(IntPtr.Zero, false);

        /// <summary>Adds a reference to the native context; the returned handle owns that reference.</summary>
        public static SafeCertContextHandle CreateDuplicateFromHandle(IntPtr handle) =>
            NativeDestroy.Api.CertDuplicateCertificateContext(handle);

        protected override bool ReleaseHandle()
        {
            NativeDestroy.Api?.CertFreeCertificateContext(handle);
            return true;
        }
    }

    /// <summary>Handle of a certificate store (HCERTSTORE).</summary>
    public class StoreHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        public StoreHandle() : base(true) { }
        public StoreHandle(IntPtr handle) : base(true) { SetHandle(handle); }
        public StoreHandle(IntPtr handle, bool ownsHandle) : base(ownsHandle) { SetHandle(handle); }

        protected override bool ReleaseHandle()
        {
            NativeDestroy.Api?.CertCloseStore(handle, 0);
            return true;
        }
    }

    /// <summary>Handle of a cryptographic message (HCRYPTMSG).</summary>
    public class SafeCryptMsgHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        public SafeCryptMsgHandle() : base(true) { }
        public SafeCryptMsgHandle(IntPtr handle) : base(true) { SetHandle(handle); }
        public SafeCryptMsgHandle(IntPtr handle, bool ownsHandle) : base(ownsHandle) { SetHandle(handle); }

        protected override bool ReleaseHandle() => NativeDestroy.Api?.CryptMsgClose(handle) ?? true;
    }

    /// <summary>Handle of a hash object (HCRYPTHASH).</summary>
    public class SafeHashHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        public SafeHashHandle() : base(true) { }
        public SafeHashHandle(IntPtr handle, bool ownsHandle) : base(ownsHandle) { SetHandle(handle); }

        public static SafeHashHandle InvalidHandle => new SafeHashHandle(IntPtr.Zero, false);

        protected override bool ReleaseHandle() => NativeDestroy.Api?.CryptDestroyHash(handle) ?? true;
    }

    /// <summary>Handle of a chain context (PCCERT_CHAIN_CONTEXT).</summary>
    public class ChainContextHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        public ChainContextHandle() : base(true) { }
        public ChainContextHandle(IntPtr handle) : base(true) { SetHandle(handle); }

        protected override bool ReleaseHandle()
        {
            NativeDestroy.Api?.CertFreeCertificateChain(handle);
            return true;
        }
    }

    /// <summary>Handle of a chain engine (HCERTCHAINENGINE).</summary>
    public class ChainEngineHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        public ChainEngineHandle() : base(true) { }
        public ChainEngineHandle(IntPtr handle) : base(true) { SetHandle(handle); }

        protected override bool ReleaseHandle()
        {
            NativeDestroy.Api?.CertFreeCertificateChainEngine(handle);
            return true;
        }
    }

    /// <summary>Block of unmanaged memory, freed with the handle.</summary>
    public class SafeLocalAllocHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        public SafeLocalAllocHandle() : base(true) { }
        public SafeLocalAllocHandle(int size) : base(true) { SetHandle(Marshal.AllocHGlobal(size)); }
        public SafeLocalAllocHandle(IntPtr size) : this(size.ToInt32()) { }

        /// <summary>Copies the bytes into a new block.</summary>
        public SafeLocalAllocHandle(byte[] data) : base(true)
        {
            SetHandle(Marshal.AllocHGlobal(data.Length));
            Marshal.Copy(data, 0, handle, data.Length);
        }

        /// <summary>A zero-terminated wide string in a new block.</summary>
        public SafeLocalAllocHandle(string text) : base(true) { SetHandle(Marshal.StringToHGlobalUni(text)); }

        public static SafeLocalAllocHandle InvalidHandle => new SafeLocalAllocHandle();

        protected override bool ReleaseHandle()
        {
            Marshal.FreeHGlobal(handle);
            return true;
        }
    }
}

namespace NativeLibs.Interfaces.CommonObject
{
    using NativeLibs.Interfaces.Handles;

    /// <summary>Handle of a provider context (HCRYPTPROV).</summary>
    public class SafeCryptProvHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        public SafeCryptProvHandle() : base(true) { }
        public SafeCryptProvHandle(IntPtr handle, bool ownsHandle) : base(ownsHandle) { SetHandle(handle); }

        public static SafeCryptProvHandle InvalidHandle => new SafeCryptProvHandle(IntPtr.Zero, false);

        public static implicit operator IntPtr(SafeCryptProvHandle handle) => handle?.DangerousGetHandle() ?? IntPtr.Zero;

        protected override bool ReleaseHandle() => NativeDestroy.Api?.CryptReleaseContext(handle, 0) ?? true;
    }

    /// <summary>Handle of a key (HCRYPTKEY).</summary>
    public class SafeKeyHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        public SafeKeyHandle() : base(true) { }
        public SafeKeyHandle(IntPtr handle) : base(true) { SetHandle(handle); }
        public SafeKeyHandle(IntPtr handle, bool ownsHandle) : base(ownsHandle) { SetHandle(handle); }

        public static SafeKeyHandle InvalidHandle => new SafeKeyHandle(IntPtr.Zero, false);

        protected override bool ReleaseHandle() => NativeDestroy.Api?.CryptDestroyKey(handle) ?? true;
    }
}
