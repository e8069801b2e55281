using System;

namespace TxCollector.Desktop.Abstractions.Exceptions.Http
{
	/// <summary>
	/// The API could not be reached through the configured proxy (unreachable or refused auth).
	/// </summary>
	public class ProxyException : Exception
	{
		public ProxyException(string message, Exception innerException = null) : base(message, innerException)
		{
		}
	}
}
