/*
 * Two-state enum marking whether an endpoint has been initialized.
 */
namespace MasterHost.Abstractions.Enums
{
	public enum EndpointState
	{
		NotInitialized,
		Initialized
	}
}
