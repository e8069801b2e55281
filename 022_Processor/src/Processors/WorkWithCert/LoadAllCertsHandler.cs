/*
 * Lists certificates from a store whose location comes from the status service and whose name
 * comes from the request. They are filtered by a reenroll validator at a reference time six months
 * before either the local clock or a server-supplied time. The matches are converted to the output
 * description format and logged. Exceptions, including cancellation, are not caught here and reach
 * the caller.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Processor.Interfaces;
using Processor.Interfaces.DTO.CertOperation.LoadAllCerts;
using Processor.Interfaces.DTO.Const;
using Processor.Interfaces.Support;
using TA.IxdeTro.Integration.Extensions;
using TA.IxdeTro.Integration.Model;
using IxdeTro.Interface.Base;

namespace Processor.Processors.WorkWithCert;

/// <summary>
/// Описание метода получения всех сертификатов из хранилища
/// </summary>
internal class LoadAllCertsHandler : ProcessHandlerBase<InputDto, OutputDto>
{
    private readonly ILogger<LoadAllCertsHandler> _logger;
    private readonly IIxdeTro _ixdeTro;
    private readonly IDoclinerStatus _doclinerStatus;

    /// <inheritdoc />
    public LoadAllCertsHandler(ILogger<LoadAllCertsHandler> logger, IIxdeTro ixdeTro, IDoclinerStatus doclinerStatus)
    {
        _logger = logger;
        _ixdeTro = ixdeTro;
        _doclinerStatus = doclinerStatus;
    }

    /// <summary>
    /// Список обрабатываемых команд
    /// </summary>
    public override string[] Methods
    {
        get { return new[] { MethodNames.LoadAllCerts }; }
    }

    /// <summary>
    /// Обработчик запроса
    /// </summary>
    public override Task<OutputDto> Handler(InputDto input, AdditionalRequestParams additionalParams)
    {
        _logger.LogTrace("Получаем сертификаты по запросу из метода [LoadAllCerts]");
            
        //получим хранилище
        var store = _ixdeTro.IxdeTroCertificateOperations.OpenStore(
            _doclinerStatus.GetActualStore, input.StoreName);

        _logger.LogTrace($"Будет использовано время [{input.ServerTime}]");

        //по умолчанию - перед текущим временем на полгода
        var useTime = DateTime.Now;
        // A ServerTime of zero means no server time was supplied, so the local clock is kept.
        if( input.ServerTime != 0 )
        {
            // DateTime.FromFileTime reads the value as a Windows file time (100-nanosecond ticks
            // since 1601 UTC) and returns local time; a negative value throws
            // ArgumentOutOfRangeException.
            useTime = DateTime.FromFileTime(input.ServerTime);
        }
        // The six-month shift applies to both branches, so the validator always judges against a
        // moment half a year earlier than the chosen time.
        useTime = useTime.AddMonths(-6);
            
        additionalParams.CancellationToken.ThrowIfCancellationRequested();
        //достаем сертификаты, не просроченные на момент запроса
        var getAllCertificates = store.GetAllCertificates(
            _ixdeTro.CreateValidatorForReenroll(
                AdditionalCertParams.CreateDefaultInfoFromInputDto(input, false), useTime), additionalParams.CancellationToken);

        _logger.LogTrace("Получили список сертификатов. Конвертим в выходной формат!");
        // LogCertArray's return value is what gets stored, so the logged list and the returned
        // list are the same object chain.
        var result = new OutputDto
        {
            CertDescriptions = getAllCertificates.ConvertCertsToLoadAllCertFormat().LogCertArray(_logger)
        };
        _logger.LogTrace("Сконвертили в выходной формат. Работа закончена!");
        return Task.FromResult(result);
    }

}
