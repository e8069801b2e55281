/*
 * Declares a try-style callback that attempts a socket connection to an endpoint within a timeout
 * given in milliseconds.
 */
using System.Net;
using System.Net.Sockets;

namespace QuataVik.Legacy.Transport;

internal delegate bool LegacyTerminalConnectAttempt(
    IPEndPoint endpoint,
    int timeoutMs,
    out Socket? socket);
