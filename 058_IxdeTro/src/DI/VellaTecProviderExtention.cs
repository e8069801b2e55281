/*
 * Registers this library's services in a Microsoft dependency-injection container. It adds the
 * settings object and a token-logon singleton whose callback turns a native certificate pointer
 * into certificate info. It also adds a container-name enquirer, which is either the caller's or
 * the throwing stub, and then the common and internal registrations. The callback resolves its
 * helpers from the provider each time it runs.
 */
using System;
using Microsoft.Extensions.DependencyInjection;
using NativeLibs;
using NativeLibs.Interfaces;
using NativeLibs.Interfaces.Handles;
using IxdeTro.DepInjSupport;
using IxdeTro.InternalInterfaces;
using IxdeTro.Interface.Base;
using IxdeTro.Interface.Data.InternalAbstract;
using IxdeTro.Interface.Support.CertInfo;
using IxdeTro.Model;

namespace IxdeTro.DI
{
    internal static class VellaTecProviderExtention
    {
        internal static IServiceCollection AddIxdeTro(this IServiceCollection services,
            ICrossCryptoSettings settings, ICrossCryptoTokenLogon crossCryptoLogon,
            ICrossCryptoContainerNameEnquirer nameEnquirer, ICryptoLoggerAdapter? logger = null)
        {
            if (services == null) throw new ArgumentNullException(nameof(services));

            services.AddSingleton(settings);

            services.AddSingleton<IVellaTecTokenLogon, VellaTecNativeTokenLogon>(provider =>
                new VellaTecNativeTokenLogon(
                    crossCryptoLogon,
                    ptr =>
                    {
                        // Either helper may be unregistered, in which case GetService returns null
                        // and the callback returns null.
                        var intCertInfoCreator = provider.GetService<ICertInfoCreator>();
                        var factory = provider.GetService<IX509CertificateFactory>();
                        ICertInfo? info;
                        if (intCertInfoCreator != null && factory != null)
                        {
                            var handle = SafeCertContextHandle.CreateDuplicateFromHandle(ptr);
                            // The certificate is disposed when the lambda returns, after its info
                            // has been built.
                            using var cert = factory.Create(handle);
                            info = intCertInfoCreator.CreateCertInfo(cert, true);
                            
                        }
                        else return null;


                        return info;
                    }));

            // A null enquirer still registers the stub, so resolving the service succeeds and the
            // failure appears only when a name is actually enquired.
            if (nameEnquirer != null)
            {
                services.AddSingleton(nameEnquirer);
            }
            else
            {
                services.AddSingleton<ICrossCryptoContainerNameEnquirer, ContainerNameEnquirerStub>();
            }

            services.AddCommonDepIng(logger);
            RegisterInternalDep.AddInternalMainInterface(services);

            return services;
        }
    }
}
