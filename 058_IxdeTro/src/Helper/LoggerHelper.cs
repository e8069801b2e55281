/*
 * Extension methods that write an exception to a logger and return that same exception, so a
 * caller can log and throw in a single expression.
 */
using System;
using System.Linq;
using IxdeTro.Interface.Base;
using IxdeTro.Interface.Exceptions;

namespace IxdeTro.Helper
{
	internal static class LoggerHelper
	{
		public static Exception LogException(this Exception exception, ICryptoLoggerAdapter logger)
		{
			logger.LogError(exception, exception.Message);
			return exception;
		}

		public static Exception LogExceptionPrivateKeys(this PrivateKeysNotFoundException exception,
			ICryptoLoggerAdapter logger)
		{
			logger.LogError(exception, exception.Message);
			if (exception.Recipients != null &&
			    exception.Recipients.Any())
			{
				// Joins the recipients' serial numbers with commas, so serials A and B give "A,
				// B"; the Any check above matters because Aggregate throws on an empty sequence.
				logger.LogError("Серийные номера, на которых зашифровано сообщение: " +
				                exception.Recipients.Select(q => q.SerialNumber).Aggregate((q, q1) => q + ", " + q1));
			}

			return exception;
		}
	}
}
