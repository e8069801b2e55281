/*
 * Server configuration: HTTP and HTTPS ports, plus the certificate file and its password.
 */
namespace MasterHost.Abstractions
{
	public interface IServiceConfig
	{
		int ServerHttpsPort { get; }
		int ServerHttpPort { get; }
		string CertificateFile { get; }
		string Password { get; }
	}
}
