/*
 * Thrown when a value is read in a state that forbids it, as CertAuthResult does.
 */
using System;

namespace TA.OS.Abstractions.Exceptions;

public class IncorrectOperationException : Exception
{
	public IncorrectOperationException(string message) : base(message)
	{ }
}
