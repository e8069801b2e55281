/*
 * Declares a try-style callback that yields a remote IP endpoint and a port from a caller-chosen
 * process info type.
 */
using System.Net.Sockets;

namespace QuataVik.Legacy.Fiskal;

internal delegate bool TryResolveTerminalEndpointDelegate<TProcessInfo>(
    TProcessInfo processInfo,
    out System.Net.IPEndPoint remoteEndpoint,
    out int port);
