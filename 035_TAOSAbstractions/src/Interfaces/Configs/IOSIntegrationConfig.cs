/*
 * Groups the endpoint address and the retry settings for the integration API.
 */
namespace TA.OS.Abstractions.Interfaces.Configs
{
	public interface IOSIntegrationConfig
	{
		IOSEndPointInfo EndPointInfo { get; }
		IRetryOSApiOperation RetryApiOperation { get; }
	}
}
