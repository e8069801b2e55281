/*
 * Implements the crypto logger interface with methods that discard every message and exception, so
 * logging through it has no effect.
 */
using System;
using IxdeTro.Interface.Base;

namespace IxdeTro.Helper
{
	internal class LoggerAdapter : ICryptoLoggerAdapter
	{
		public void LogError(string message)
		{
		}

		public void LogError(Exception exception, string message)
		{
		}

		public void LogInformation(string message)
		{
		}

		public void LogWarning(string message)
		{
		}

		public void LogTrace(string message)
		{
		}
	}
}
