/*
 * Lookup contract returning the title and text for an ErrorType.
 */
using MasterHost.Abstractions.Enums;
using MasterHost.Abstractions.Models;

namespace MasterHost.Abstractions
{
	public interface IErrorsDescriptions
	{
		ErrorDescription Get(ErrorType errorType);
	}
}
