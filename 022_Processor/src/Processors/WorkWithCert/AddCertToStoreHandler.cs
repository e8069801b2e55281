using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Processor.Interfaces;
using Processor.Interfaces.DTO.CertOperation.AddCertToStore;
using System.Security.Cryptography.X509Certificates;
using TA.IxdeTro.Integration.Extensions;
using IxdeTro.Interface;
using IxdeTro.Interface.Base;

namespace Processor.Processors.WorkWithCert
{
    /// <summary>
    /// Обработчик метода добавления сертификата в хранилище
    /// </summary>
    internal class AddCertToStoreHandler : ProcessHandlerBase<InputDto, OutputDto>
    {
        /// <summary>
        /// <see cref="IIxdeTro"/>
        /// </summary>
        private readonly IIxdeTro _iIxdeTro;

        /// <summary>
        /// <see cref="ILogger"/>
        /// </summary>
        private readonly ILogger<AddCertToStoreHandler> _logger;

        /// <inheritdoc cref="MethodProcessorBase.Methods"/>
        public override string[] Methods { get; } =
        {
            Interfaces.DTO.Const.MethodNames.AddCertToStore
        };

        /// <summary>
        /// Конструктор обработчика
        /// </summary>
        /// <param name="provider"><see cref="IServiceProvider"/></param>
        /// <param name="logger"><see cref="ILogger"/></param>
        public AddCertToStoreHandler(IServiceProvider provider, ILogger<AddCertToStoreHandler> logger)
        {
            _logger = logger;
            // GetService returns null when no IIxdeTro is registered; the null-forgiving
            // operator hides that, and a missing registration only surfaces as a
            // NullReferenceException inside Handler, where it is logged and reported as false.
            _iIxdeTro = provider.GetService<IIxdeTro>()!;
        }

        /// <inheritdoc />
        public override Task<OutputDto> Handler(InputDto input, AdditionalRequestParams additionalParams)
        {
            // An empty or null certificate description fails fast with an exception, before the
            // try block, so it is not turned into a false result like the other failures below.
            if (String.IsNullOrEmpty(input.Content))
            {
                throw new ArgumentException("Передано пустое описание сертификата для добавления!");
            }

            try
            {
                additionalParams.CancellationToken.ThrowIfCancellationRequested();

                //Преобразуем данные
                var certTx = _iIxdeTro.IxdeTroCertificateOperations.CreateCertByPublicKeyBase64(input.Content);

                // The inner try exists so the created certificate is disposed on every path,
                // including cancellation and a failed store add.
                try
                {
                    //Логгируем
                    certTx.LogCert(_logger);

                    additionalParams.CancellationToken.ThrowIfCancellationRequested();

                    //Добавляем
                    var store = _iIxdeTro.IxdeTroCertificateOperations.OpenStore(
                        StoreLocation.CurrentUser,
                        "My");

                    // The target is always the current user's "My" store, whatever the caller
                    // sends.
                    store.Add(certTx);

                    //Возвразщаем результат
                    return Task.FromResult(new OutputDto { Result = true });
                }
                finally
                {
                    certTx?.Dispose();
                }
            }
            catch (Exception ex)
            {
                // Any failure after validation, including cancellation, is swallowed here and
                // reported only as Result = false.
                _logger.LogError(ex, "Ошибка при добавлении сертификата!");
                return Task.FromResult(new OutputDto { Result = false });
            }
        }
    }
}
