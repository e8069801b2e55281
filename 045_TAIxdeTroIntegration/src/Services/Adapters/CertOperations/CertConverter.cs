/*
 * Turns X509Certificate2Tx objects from the crypto library into certificate description objects.
 * The two list converters merge entries that share both thumbprint and serial number into one
 * description, adding each extra store name to it. Both converters dispose every input certificate
 * when they finish, even if cancelled or failing. The extended forms also ask ICertValidator for
 * first-person and new-QES flags, and query the library for the token's supported algorithms.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.Logging;
using Processor.Interfaces.DTO.CertOperation.Common;
using Processor.Interfaces.DTO.CertOperation.GetUninstalledTokenCertificates;
using Processor.Interfaces.DTO.Storage.Common;
using System;
using System.Threading;
using TA.IxdeTro.Abstractions.CryptoOperationAdapter.CertOperations;
using TA.IxdeTro.Integration.Extensions;
using IxdeTro.Interface.Base;
using IxdeTro.Interface.Data.InternalAbstract;
using IxdeTro.Interface.Enums;

namespace TA.IxdeTro.Integration.Services.Adapters.CertOperations
{
    public class CertConverter : ICertConverter
    {
        private readonly ILogger<CertConverter> _logger;
        private readonly IIxdeTro _ixdeTro;
        private readonly ICertValidator _certValidator;

        public CertConverter(ILogger<CertConverter> logger, IIxdeTro ixdeTro, ICertValidator certValidator)
        {
            _logger = logger;
            _ixdeTro = ixdeTro;
            _certValidator = certValidator;
        }

        /// <summary>
        /// Builds an extended description for each distinct certificate and disposes all inputs
        /// afterwards, so the caller must not use them once this returns.
        /// </summary>
        public StoredCertExtInfos ConvertX509CertTxToStoredCertExt(IEnumerable<X509Certificate2Tx> storedCerts,
            CancellationToken cancellationToken)
        {
            // Materialises the sequence once, so it is enumerated once and the same list can be
            // disposed in finally.
            var storedCertList = storedCerts.ToList();
            var storedCertInfos = new StoredCertExtInfos();
            // An empty input returns an empty result right away; nothing needs disposing.
            if (!storedCertList.Any())
            {
                _logger.LogWarning($"Список сертификатов пуст. Преобразовывать нечего!");
                return storedCertInfos;
            }

            // Makes sure the list exists before the dedup lookup below reads it.
            storedCertInfos.Certificates ??= new List<CertDescExt>();
            
            _logger.LogInformation($"Начинаем преобразовывать список сертификатов из [{storedCertList.Count}] сертификатов");
            try
            {
                foreach (var storedCert in storedCertList)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    // A linear search per input, so the cost grows with the square of the input
                    // size. Both the thumbprint and the serial number must match for entries to
                    // merge.
                    var cert = storedCertInfos.Certificates.FirstOrDefault(q => 
                        q.Thumb == storedCert.Thumbprint &&
                        q.SerialNumber == storedCert.SerialNumber);
                    if (cert != null)
                    {
                        // For example, the same certificate listed from two stores gives one
                        // description, and the second store's name is appended to its StoreName
                        // list.
                        cert.StoreName.Add(storedCert.StoreName);
                        // If the first copy had no token info and a later duplicate does, the
                        // later one fills it in.
                        if (cert.TokenInfo == null)
                        {
                            cert.TokenInfo = ConvertTokenInfo(storedCert.TokenInfo);
                        }
                        
                        continue;
                    }
                    
                    var certToAppend = new CertDescExt();
                    
                    // Copies the base fields first; AppendAdditionalCertInfo then adds validator
                    // flags and token data.
                    storedCert.ConvertToCertDesc(certToAppend);
                    AppendAdditionalCertInfo(storedCert, certToAppend);
                    
                    storedCertInfos.Certificates.Add(certToAppend);
                }
            }
            finally
            {
                // Runs on success, on cancellation and on exception alike, so the inputs are
                // always released.
                storedCertList.DisposeListOf();
            }
            
            // Count is read from the list, which is still valid after its items are disposed.
            _logger.LogInformation($"Преобразование списка сертификатов из [{storedCertList.Count}] закончено");
            
            return storedCertInfos;
        }

        /// <summary>
        /// Same merge-and-dispose flow as the extended version, but it makes plain CertDesc entries
        /// with no validator or token data.
        /// </summary>
        public StoredCertInfos ConvertX509CertTxToStoredCert(IEnumerable<X509Certificate2Tx> storedCerts, CancellationToken cancellationToken)
        {
            var storedCertList = storedCerts.ToList();
            
            _logger.LogInformation($"Начинаем преобразовывать список сертификатов из [{storedCertList.Count}] сертификатов");
            var storedCertInfos = new StoredCertInfos();
            try
            {
                foreach (var storedCert in storedCertList)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    
                    var cert = storedCertInfos.Certificates.FirstOrDefault(q => 
                        q.Thumb == storedCert.Thumbprint &&
                        q.SerialNumber == storedCert.SerialNumber);
                    if (cert != null)
                    {
                        cert.StoreName.Add(storedCert.StoreName);
                        continue;
                    }

                    var certToAppend = new CertDesc();
                    storedCert.ConvertToCertDesc(certToAppend);

                    if (storedCertInfos.Certificates == null)
                    {
                        storedCertInfos.Certificates = new List<CertDesc>();
                    }
                    
                    storedCertInfos.Certificates.Add(certToAppend);
                }
            }
            finally
            {
                storedCertList.DisposeListOf();
            }
            
            _logger.LogInformation($"Преобразование списка сертификатов из [{storedCertList.Count}] закончено");

            return storedCertInfos;
        }

        /// <summary>
        /// Converts a single certificate and tags it with the given container name. Unlike the list
        /// converters, it does not dispose the input, so the caller keeps ownership.
        /// </summary>
        public TokenCertDesc ConvertX509CertTxToTokenCertDesc(X509Certificate2Tx storedCert, string containerName)
        {
            var tokenCert = new TokenCertDesc();
            storedCert.ConvertToCertDesc(tokenCert);
            tokenCert.ContainerName = containerName;
            
            AppendAdditionalCertInfo(storedCert, tokenCert);

            return tokenCert;
        }

        /// <summary>
        /// Returns null for a null token, so certificates that are not on a token keep TokenInfo
        /// null.
        /// </summary>
        private TokenInfo ConvertTokenInfo(ITokenInfo tokenInfo)
        {
            if (tokenInfo == null)
            {
                return null;
            }
            
            return new TokenInfo()
            {
                SlotId = tokenInfo.SlotId,
                Model = tokenInfo.TokenName,
                SerialNumber = tokenInfo.SerialNumber,
                Version = tokenInfo.Version,
                SupportAlgorithm = GetTokenSupportAlgorithm(tokenInfo)
            };
        }

        /// <summary>
        /// Returns null instead of throwing when the library call fails, so one bad token does not
        /// stop the whole list from converting.
        /// </summary>
        private TokenSupportAlgorithm GetTokenSupportAlgorithm(ITokenInfo tokenInfo)
        {
            try
            {
                var result = _ixdeTro.Token.CheckSupportedAlgorithms(tokenInfo);
                _logger.LogTrace($"Алгоритмы [{result}] на токене {Helpers.ObjectAdapter.PropertyList(tokenInfo)}");

                // Maps flags as follows: Gost2012_512 sets Kuznechick and Gost2012_256 sets Magma.
                // For example, a result with only Gost2012_256 gives Magma true and Kuznechick
                // false.
                return new TokenSupportAlgorithm()
                {
                    Kuznechick = result.HasFlag(CryptAlgorithm.Gost2012_512),
                    Magma = result.HasFlag(CryptAlgorithm.Gost2012_256)
                };
            }
            catch (Exception exception)
            {
                _logger.LogError(exception,$"Ошибка при попытке понять поддерживаемые алгоритмы на токене \n{Helpers.ObjectAdapter.PropertyList(tokenInfo)}");
                return null;
            }
        }

        /// <summary>
        /// Also used for TokenCertDesc, which must therefore be a CertDescExt. This always
        /// overwrites TokenInfo, unlike the duplicate branch, which fills it only when it is null.
        /// </summary>
        private void AppendAdditionalCertInfo(X509Certificate2Tx storedCert, CertDescExt tokenCert)
        {
            tokenCert.IsFirstPerson = _certValidator.IsCertFirstPerson(storedCert);
            tokenCert.IsCertNewQES = _certValidator.IsCertNewQES(storedCert);
            tokenCert.TokenInfo = ConvertTokenInfo(storedCert.TokenInfo);
            tokenCert.ExtendedKeyUsage = storedCert.ExtendedKeyUsage;
        }
    }
}
