/*
 * Lists the storages of a local crypto provider type and converts each one into the output DTO.
 * Cancellation is checked before the query and after every converted item.
 */
using Processor.Interfaces;
using Processor.Interfaces.DTO.Const;
using Processor.Interfaces.DTO.Storage.GetStoragesInfo;
using System;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using TA.IxdeTro.Integration.Extensions;
using IxdeTro.Interface.Base;

namespace Processor.Processors.Storage;

internal class GetStoragesInfoHandler : ProcessHandlerBase<InputDto, OutputDto>
{
    private readonly IIxdeTro _ixdeTro;
    private readonly ILogger<GetStoragesInfoHandler> _logger;

    public GetStoragesInfoHandler(IIxdeTro ixdeTro,
        ILogger<GetStoragesInfoHandler> logger)
    {
        _ixdeTro = ixdeTro;
        _logger = logger;
    }

    public override string[] Methods => new[] { MethodNames.GetStoragesInfo };

    public override Task<OutputDto> Handler(InputDto input, AdditionalRequestParams additionalParams)
    {
        _logger.LogTrace($"Получаем информацию о хранилищах с типом [{input.LocalCspType}]");
        additionalParams.CancellationToken.ThrowIfCancellationRequested();
        // The integer type from the request is cast straight to the library's CspType enum, and
        // the token is passed on so the query itself can stop early.
        var storages = _ixdeTro.ReenroleManager.GetStoragesInfo(
            (IxdeTro.Interface.Enums.CspType)input.LocalCspType, additionalParams.CancellationToken);

        // The list is created up front, so an empty query yields an empty list rather than null.
        var resultOutput = new OutputDto {Storages = new System.Collections.Generic.List<StorageInfo>()};
        foreach (var storage in storages)
        {
            resultOutput.Storages.Add(TypesConverter.Convert(storage));
            additionalParams.CancellationToken.ThrowIfCancellationRequested();
        }
        return Task.FromResult(resultOutput);
    }
}
