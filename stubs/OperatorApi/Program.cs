// Stands in for the operator's integration API and auth service: run alone with
// `dotnet run --project stubs/OperatorApi -- <port> [tariff-expired abonent id ...]` (127.0.0.1 only).
// A certificate .NET's CMS can't take (GOST) gets its session token enveloped by the crypto provider
// stand-in, from the certificate stores the agent's stand-in keeps (TXCRYPTO_STANDIN_HOME).
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using CryptoProvider.StandIn;
using IxdeTro;
using IxdeTro.Interface;
using IxdeTro.Interface.Base;
using IxdeTro.Interface.Enums;
using Stubs.OperatorApi;

int port = args.Length > 0 ? int.Parse(args[0]) : 18034;
await using var host = await OperatorApiHost.StartAsync(port);
foreach (var abonent in args.Skip(1))
{
    host.TariffExpiredAbonents[Guid.Parse(abonent)] = true;
}
var crypto = new Lazy<IIxdeTro>(() =>
{
    CryptoProviderStandIn.Install();
    IxdeTroFactory.Initialize();
    return IxdeTroFactory.Create(new CryptoSettings());
});
host.Envelope = (certificate, content) =>
{
    try
    {
        return OperatorApiHost.EnvelopeCms(certificate, content);
    }
    catch (CryptographicException e) when (!OperatingSystem.IsWindows())
    {
        var recipient = crypto.Value.OpenStore(StoreLocation.CurrentUser).GetAllCertificates()
            .FirstOrDefault(q => q.RawData.AsSpan().SequenceEqual(certificate)) ?? throw new CryptographicException(e.Message, e);
        using var output = new MemoryStream();
        crypto.Value.Encrypt.Pkcs7.Encrypt(new MemoryStream(content), output, new[] { recipient },
            cryptType: CryptType.BerEncoding, algorithm: CryptAlgorithm.GOST_R_3411_2012256);
        return output.ToArray();
    }
};
Console.WriteLine($"Operator API stand-in on {host.Address}");
await host.WaitForShutdownAsync();

internal sealed class CryptoSettings : ICrossCryptoSettings
{
    public string TspServerAddress => "http://127.0.0.1:9/tsp";
    public StoreLocation? StoreLocationDefault => StoreLocation.CurrentUser;
    public int? MaxFileSizeInMemory => 1 << 20;
    public string TempFilePath => Path.GetTempPath();
    public bool? DisableCheckPrivateKeyDateValidity => true;
    public IProxySettings ProxySettings => null;
}
