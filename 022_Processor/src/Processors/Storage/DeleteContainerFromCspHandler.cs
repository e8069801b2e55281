/*
 * Deletes a named key container from a local crypto provider of the requested type, and reports
 * any failure as a message in the output rather than throwing.
 */
using Processor.Interfaces;
using Processor.Interfaces.DTO.Const;
using Processor.Interfaces.DTO.Storage.DeleteContainerFromCsp;
using System;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using IxdeTro.Interface.Base;

namespace Processor.Processors.Storage;

internal class DeleteContainerFromCspHandler : ProcessHandlerBase<InputDto, OutputDto>
{
    private readonly ILogger<DeleteContainerFromCspHandler> _logger;
    private readonly IIxdeTro _ixdeTro;

    public DeleteContainerFromCspHandler(IIxdeTro ixdeTro,
        ILogger<DeleteContainerFromCspHandler> logger)
    {
        _ixdeTro = ixdeTro;
        _logger = logger;
    }

    public override string[] Methods => new[] { MethodNames.DeleteContainerFromCsp };

    public override Task<OutputDto> Handler(InputDto input, AdditionalRequestParams additionalParams)
    {
        _logger.LogTrace("Работаем над методом DeleteContainerFromCsp");
        if (string.IsNullOrEmpty(input.ContainerName))
            throw new ArgumentException("Перадано пустое описание имени контейнера!");
        // The name arrives as Base64-encoded UTF-8, e.g. "YWJj" becomes "abc". Invalid Base64
        // throws here, outside the try, so it reaches the caller instead of Result.
        var target = Encoding.UTF8.GetString(Convert.FromBase64String(input.ContainerName));
        var result = new OutputDto();
        try
        {
            _logger.LogTrace("Начинаем работу над методом КроссКрипты");
            // Because this check sits inside the try, a cancellation is caught below like any
            // other error and reported in Result.
            additionalParams.CancellationToken.ThrowIfCancellationRequested();
            _ixdeTro.ReenroleManager.DeleteContainerFromCsp(
                (IxdeTro.Interface.Enums.CspType)input.LocalCspType, target);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "При работе метода DeleteContainerFromCsp произошла ошибка!");
            // On success Result is left unset.
            result.Result = ex.Message;
        }
        return Task.FromResult(result);
    }
}
