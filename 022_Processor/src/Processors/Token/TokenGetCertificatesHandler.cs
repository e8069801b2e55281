using Processor.Interfaces;
using Processor.Interfaces.DTO.Token.TokenGetCertificates;
using System;
using System.Threading.Tasks;
using Processor.Interfaces.DTO.Const;


namespace Processor.Processors.Token;

/// <summary>
/// Метод описывает запрос списка сертификатов с токена
/// </summary>
internal class TokenGetCertificatesHandler : ProcessHandlerBase<InputDto, OutputDto>
{

    /// <summary>
    /// Список обрабатываемых команд
    /// </summary>
    public override string[] Methods { get; } = { MethodNames.TokenGetCertificates };

    /// <summary>
    /// Always returns an empty OutputDto; input is not read and no token is queried.
    /// </summary>
    public async override Task<OutputDto> Handler(InputDto input, AdditionalRequestParams additionalParams)
    {

        return await Task.FromResult(new OutputDto
        {

        });

    }
}
