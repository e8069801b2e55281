/*
 * Authentication failure that records its API path; it derives straight from Exception, so
 * catching OSIntegrationException won't catch it.
 */
using System;

namespace TA.OS.Abstractions.Exceptions;

public class OSAuthException : Exception
{
	public OSAuthException(string path, string message) :base(message)
	{
		Path = path;
	}

	public string Path { get; }
}
