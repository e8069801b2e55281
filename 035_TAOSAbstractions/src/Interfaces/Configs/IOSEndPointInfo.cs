/*
 * Gives the base address of the integration API.
 */
namespace TA.OS.Abstractions.Interfaces.Configs
{
	public interface IOSEndPointInfo
	{
		string IntegrationApiAddress { get; }
	}
}
