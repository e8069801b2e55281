using Processor.Interfaces;
using Processor.Interfaces.DTO.Const;
using Processor.Interfaces.DTO.Hash.ReleaseHash;
using IxdeTro.Interface.Base;

namespace Processor.Processors.Hash;

/// <summary>
/// Обработчик команды освобождения хэша
/// </summary>
internal class ReleaseHashHandler : ProcessHandlerBase<InputDto, OutputDto>
{
    /// <summary>
    /// Динамичная библиотека для работы с криптографией
    /// </summary>
    private readonly IIxdeTro _iIxdeTro;

    /// <summary>
    /// Перечень методов обрабатываемых обработчиком для данной команды
    /// </summary>
    public override string[] Methods { get; } = { MethodNames.ReleaseHash };

    /// <summary>
    /// Инициализация <see cref="ReleaseHashHandler"/>
    /// </summary>
    /// <param name="iIxdeTro"> Динамичная библиотека для работы с криптографией </param>
    public ReleaseHashHandler(IIxdeTro iIxdeTro)
    {
        _iIxdeTro = iIxdeTro;
    }

    /// <summary>
    /// Обработчик
    /// </summary>
    /// <param name="input"> Входная модель </param>
    /// <param name="additionalParams"> Дополнительный параметры обработки запроса </param>
    /// <returns> Выходная модель </returns>
    public override Task<OutputDto> Handler(InputDto input, AdditionalRequestParams additionalParams)
    {
        // Cancellation is checked only once, before the release; the library call receives no
        // token and is not interrupted once started.
        additionalParams.CancellationToken.ThrowIfCancellationRequested();

        // ReleaseBlockHashObject is synchronous, so its result is wrapped in an already completed
        // task.
        return Task.FromResult(new OutputDto
        {
            Result = _iIxdeTro.Hash.ReleaseBlockHashObject(input.HashObjectKey)
        });
    }
}
