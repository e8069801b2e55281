/*
 * Exception that IEndpointProvider documents for when no endpoint can be taken.
 */
using System;

namespace MasterHost.Abstractions.Exceptions
{
	public class AvailableEndpointNotFoundException : Exception
	{
		public AvailableEndpointNotFoundException(string message) : base(message) { }
	}
}
