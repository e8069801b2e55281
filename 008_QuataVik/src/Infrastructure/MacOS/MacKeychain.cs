using System.Runtime.InteropServices;
using Avalonia.Threading;

namespace QuataVik.Infrastructure.MacOS;

/// <summary>
/// Desbloquea el llavero de sesion antes de leer certificados: con el llavero
/// bloqueado las lecturas de certificados fallan en silencio. El desbloqueo sin
/// password hace que macOS pida la password de usuario.
/// </summary>
internal static class MacKeychain
{
    private const string Security = "/System/Library/Frameworks/Security.framework/Security";
    private const int errSecSuccess = 0;
    /// <summary>
    /// This is the status bit that marks the keychain as unlocked.
    /// </summary>
    private const int kSecUnlockStateStatus = 1;

    [DllImport(Security, EntryPoint = "SecKeychainCopyDefault")]
    private static extern int SecKeychainCopyDefault(out nint keychain);

    [DllImport(Security, EntryPoint = "SecKeychainGetStatus")]
    private static extern int SecKeychainGetStatus(nint keychain, out uint status);

    [DllImport(Security, EntryPoint = "SecKeychainUnlock")]
    private static extern int SecKeychainUnlock(nint keychain, uint passLen, nint pass, bool usePassword);

    [DllImport(Security, EntryPoint = "CFRelease")]
    private static extern int CFRelease(nint cf);

    /// <summary>
    /// No-op fuera de macOS. Si el llavero por defecto ya esta desbloqueado, o no
    /// se puede obtener su estado, retorna inmediatamente; si no, pide el
    /// desbloqueo al sistema.
    /// </summary>
    public static void EnsureLoginKeychainUnlocked()
    {
        if (!OperatingSystem.IsMacOS())
        {
            return;
        }

        nint keychain = IntPtr.Zero;
        try
        {
            // The returned keychain reference is owned here and released in finally on every path.
            if (SecKeychainCopyDefault(out keychain) != errSecSuccess || keychain == IntPtr.Zero)
            {
                return;
            }

            if (SecKeychainGetStatus(keychain, out uint status) != errSecSuccess)
            {
                return;
            }

            // If the keychain is already unlocked, return without prompting the user.
            if ((status & kSecUnlockStateStatus) != 0)
            {
                return;
            }

            // Se postea una accion vacia al hilo UI antes del desbloqueo sincronico.
            Dispatcher.UIThread.Post(() => { });
            // With no password and usePassword false, the system shows its own prompt. The status
            // is ignored, so a declined prompt still returns normally.
            SecKeychainUnlock(keychain, 0, IntPtr.Zero, false);
        }
        finally
        {
            // The keychain is released only if CopyDefault actually produced a reference.
            if (keychain != IntPtr.Zero)
            {
                _ = CFRelease(keychain);
            }
        }
    }
}
