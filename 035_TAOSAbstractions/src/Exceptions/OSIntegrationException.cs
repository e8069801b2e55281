/*
 * Base exception for integration failures; OSCertAutException derives from it.
 */
using System;

namespace TA.OS.Abstractions.Exceptions;

public class OSIntegrationException : Exception
{
	public OSIntegrationException(string message) : base(message)
	{ }
}
