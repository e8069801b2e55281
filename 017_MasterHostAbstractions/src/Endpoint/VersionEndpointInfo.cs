/*
 * Extends an endpoint's HTTP, HTTPS and WebSocket ports with the master server version, which is
 * set once at construction.
 */
using System.Text.Json.Serialization;

namespace MasterHost.Abstractions.Endpoint
{
	/// <summary>
	///	Информация про состояние endpoint'ов и версию приложения
	/// </summary>
	public class VersionEndpointInfo : EndpointInfo
	{
		/// <summary>
		///	Версия мастер-сервера
		/// </summary>
		public string MasterVersion { get; }

		/// <summary>
		/// MasterVersion has no setter, so System.Text.Json must deserialize through this
		/// constructor, matching its parameters to the properties by name.
		/// </summary>
		[JsonConstructor]
		public VersionEndpointInfo(string masterVersion, int httpPort, int httpsPort, int webSocketPort) : base(httpPort, httpsPort, webSocketPort)
		{
			MasterVersion = masterVersion;
		}

		public VersionEndpointInfo(string masterVersion, EndpointInfo endpointInfo)
			: this(masterVersion, endpointInfo.HttpPort, endpointInfo.HttpsPort, endpointInfo.WebSocketPort)
		{
			MasterVersion = masterVersion;
		}
	}
}
