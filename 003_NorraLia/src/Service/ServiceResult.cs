/*
 * Carries either a success value or an error message. The protected constructor forces use of
 * Create or Failure. Create leaves Error null, and Failure leaves Data at its default.
 */
using System;

namespace NorraLia.Service
{
	public class ServiceResult<T>
	{
		public enum ResultType
		{
			Success,
			Failure
		}

		public ResultType Result { get; private set; }
		public T Data { get; private set; }
		public string Error { get; private set; }

		public bool Success { get { return Result.Equals(ResultType.Success); } }

		protected ServiceResult() { }

		public static ServiceResult<T> Create(T Data)
		{
			return new ServiceResult<T>()
			{
				Data = Data,
				Result = ResultType.Success,
			};
		}

		public static ServiceResult<T> Failure(string Error)
		{
			return new ServiceResult<T>()
			{
				Error = Error,
				Result = ResultType.Failure,
			};
		}
	}
}
