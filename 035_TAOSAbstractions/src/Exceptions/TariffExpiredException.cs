/*
 * Exception with no message or data of its own; its type alone signals the case.
 */
using System;

namespace TA.OS.Abstractions.Exceptions;

public class TariffExpiredException : Exception
{
}
