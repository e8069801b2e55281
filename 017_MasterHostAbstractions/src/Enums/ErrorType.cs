/*
 * Error kinds, each mapped to a description by IErrorsDescriptions.Get.
 */
namespace MasterHost.Abstractions.Enums
{
	public enum ErrorType
	{
		ClientSessionError,
		UnregisteredAgentError,
		AgentNotInitialized,
		UnavailableAgentError
	}
}
