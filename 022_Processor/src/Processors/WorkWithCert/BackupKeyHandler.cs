/*
 * Builds key-backup parameters from the request and the current store state, then has the IxdeTro
 * reenrole manager back up the key container. Any exception, including cancellation, is logged and
 * its message returned in CallbackResult. A successful call returns a fresh OutputDto with
 * CallbackResult left unset, so callers tell failure from success by that field.
 */
using Microsoft.Extensions.Logging;
using Processor.Interfaces;
using Processor.Interfaces.DTO.CertOperation.BackupKey;
using Processor.Interfaces.DTO.Const;
using Processor.Interfaces.Support;
using System.Text;
using IxdeTro.Interface.Base;
using IxdeTro.Interface.Data.ReenroleManager;
using IxdeTro.Interface.Enums;

namespace Processor.Processors.WorkWithCert;

/// <summary>
/// Обработчик метода создания бэкапов ключа.
/// </summary>
internal class BackupKeyHandler : ProcessHandlerBase<InputDto, OutputDto>
{
    private readonly ILogger<BackupKeyHandler> _logger;
    /// <summary>
    /// Supplies the store location and the BothStores flag; both are read on each call, so a change
    /// between requests is picked up.
    /// </summary>
    private readonly IDoclinerStatus _doclinerStatus;
    private readonly IIxdeTro _ixdeTro;

    /// <summary>
    /// Конструктор обработчика.
    /// </summary>
    /// <param name="logger"><see cref="ILogger"/>.</param>
    /// <param name="doclinerStatus"><see cref="IDoclinerStatus"/>.</param>
    /// <param name="ixdeTro"><see cref="IIxdeTro"/>.</param>
    public BackupKeyHandler(ILogger<BackupKeyHandler> logger, IDoclinerStatus doclinerStatus, IIxdeTro ixdeTro)
    {
        _logger = logger;
        _doclinerStatus = doclinerStatus;
        _ixdeTro = ixdeTro;
    }

    /// <inheritdoc cref="MethodProcessorBase.Methods"/>
    public override string[] Methods => new[] { MethodNames.BackupKey };

    /// <inheritdoc cref="ProcessHandlerBase{TIn, TOut}.Handler(TIn, AdditionalRequestParams)"/>
    public override Task<OutputDto> Handler(InputDto input, AdditionalRequestParams additionalParams)
    {
        try
        {
            // Cancellation is checked once, before any work; the token is not passed into
            // BackupKey, so a backup that has started runs to its end.
            additionalParams.CancellationToken.ThrowIfCancellationRequested();

            var reenroleManager = _ixdeTro.ReenroleManager;

            // ContainerName arrives as Base64 of UTF-8 text and is decoded here; malformed Base64
            // throws FormatException, which the catch below turns into CallbackResult.
            // LocalCspType is cast to CspType with no range check.
            var backupKeyParams = new BackupKeyParams
            {
                StoreLocation = _doclinerStatus.GetActualStore,
                BackupCount = input.BackupCount,
                BothStores = _doclinerStatus.Exist,
                ContainerName = Encoding.UTF8.GetString(Convert.FromBase64String(input.ContainerNameBase64)),
                LocalProvider = (CspType)input.LocalCspType,
                ResponderPassword = input.ResponderPwd,
                SenderPassword = input.SenderPwd,
                StorageName = input.StoreName,
            };

            reenroleManager.BackupKey(backupKeyParams);

            return Task.FromResult(new OutputDto());
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, $"Ошибка при работе метода {MethodNames.BackupKey}");
            // Only the message reaches the caller; the stack trace stays in the log.
            return Task.FromResult(new OutputDto { CallbackResult = ex.Message });
        }
    }
}
