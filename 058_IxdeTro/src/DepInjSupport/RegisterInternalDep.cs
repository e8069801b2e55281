using Microsoft.Extensions.DependencyInjection;
using NativeLibs.Interfaces;
using IxdeTro.CryptoProviders;
using IxdeTro.CryptoProviders.CryptOperations;
using IxdeTro.CryptoProviders.Crl;
using IxdeTro.CryptoProviders.ReenroleManager;
using IxdeTro.CryptoProviders.SignOperations;
using IxdeTro.Helper;
using IxdeTro.Helper.Crl;
using IxdeTro.Interface;
using IxdeTro.Interface.Base;
using IxdeTro.Interface.Crl;
using IxdeTro.Interface.Crypt.DecryptOperations;
using IxdeTro.Interface.Crypt.EncryptOperations;
using IxdeTro.Interface.ReenroleManager;
using IxdeTro.Interface.Support.CertInfo;
using IxdeTro.InternalInterfaces;
using IxdeTro.InternalInterfaces.Crl;
using IxdeTro.InternalInterfaces.Enums;

namespace IxdeTro.DepInjSupport;

/// <summary>Registrations of the library's services; one instance of each per container.</summary>
internal static class RegisterInternalDep
{
    /// <summary>Helpers the operations are built from.</summary>
    internal static IServiceCollection AddInternalDep(this IServiceCollection services)
    {
        services.AddKeyedSingleton(KeyService.CrossCrypto, (provider, _) => provider.GetRequiredService<IElraVo>());
        services.AddKeyedSingleton(KeyService.CrossCrypto, (provider, _) => provider.GetRequiredService<IVellaTecTokenLogon>());
        return services
            .AddSingleton<ICryptHelper, CryptHelper>()
            .AddSingleton<IServiceHelper, ServiceHelper>()
            .AddSingleton<IStoreHelper, StoreHelper>()
            .AddSingleton<ICertInfoCreator, CertInfoCreator>()
            .AddSingleton<IX509CertificateFactory, X509CertificateFactory>()
            .AddSingleton<ITimeStampHelper, TimeStampHelper>()
            .AddSingleton<ISignHelper, SignHelper>()
            .AddSingleton<IXmlSignHelper, XmlSignHelper>()
            .AddSingleton<IXDocXmlSignHelper, XDocXmlSignHelper>()
            .AddSingleton<IEncryptHelper, EncryptHelper>()
            .AddSingleton<IDecryptPkcsHelper, DecryptPkcsHelper>()
            .AddSingleton<IDecryptXmlHelper, DecryptXmlHelper>()
            .AddSingleton<ICrlParser, CrlParser>()
            .AddSingleton<ICrlDownloader>(_ => new CrlDownloader());
    }

    /// <summary>The operations and the <see cref="IIxdeTro"/> facade over them.</summary>
    internal static IServiceCollection AddInternalMainInterface(IServiceCollection services)
    {
        return services
            .AddSingleton<IIxdeTroHash, IxdeTroHash>()
            .AddSingleton<IIxdeTroSignRaw, IxdeTroSignRaw>()
            .AddSingleton<IIxdeTroSignPkcs7, IxdeTroSignPkcs7>()
            .AddSingleton<IIxdeTroSignXml, IxdeTroSignXml>()
            .AddSingleton<IIxdeTroSignSoap, IxdeTroSignSoap>()
            .AddSingleton<IIxdeTroSign, IxdeTroSign>()
            .AddSingleton<IIxdeTroVerifySignPkcs7, IxdeTroVerifySignPkcs7>()
            .AddSingleton<IIxdeTroVerifySignXml, IxdeTroVerifySignXml>()
            .AddSingleton<IIxdeTroVerifySignSoap, IxdeTroVerifySignSoap>()
            .AddSingleton<IIxdeTroVerifySign, IxdeTroVerifySign>()
            .AddSingleton<IIxdeTroEncryptRaw, IxdeTroEncryptRaw>()
            .AddSingleton<IIxdeTroEncryptPkcs7, IxdeTroEncryptPkcs7>()
            .AddSingleton<IIxdeTroEncryptXml, IxdeTroEncryptXml>()
            .AddSingleton<IIxdeTroEncryptSoap, IxdeTroEncryptSoap>()
            .AddSingleton<IIxdeTroEncrypt, IxdeTroEncrypt>()
            .AddSingleton<IIxdeTroDecryptRaw, IxdeTroDecryptRaw>()
            .AddSingleton<IIxdeTroDecryptPkcs7, IxdeTroDecryptPkcs7>()
            .AddSingleton<IIxdeTroDecryptXml, IxdeTroDecryptXml>()
            .AddSingleton<IIxdeTroDecryptSoap, IxdeTroDecryptSoap>()
            .AddSingleton<IIxdeTroDecrypt, IxdeTroDecrypt>()
            .AddSingleton<ITxCrlManager, TxCrlManager>()
            .AddSingleton<ITxReenroleManager, TxReenroleManager>()
            .AddSingleton<IIxdeTroCertificateOperations, IxdeTroCertificateOperations>()
            .AddSingleton<IIxdeTroToken, IxdeTroToken>()
            .AddSingleton<IIxdeTro, CryptoProviders.IxdeTro>();
    }
}
