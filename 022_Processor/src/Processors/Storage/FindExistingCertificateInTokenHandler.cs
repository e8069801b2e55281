/*
 * Looks up a certificate already present on the described token and returns its expiry date as
 * text.
 */
using System;
using System.Threading.Tasks;
using Processor.Interfaces;
using Processor.Interfaces.DTO.Const;
using Processor.Interfaces.DTO.Storage.FindCerInToken;
using TA.IxdeTro.Integration.Model;
using IxdeTro.Interface.Base;

namespace Processor.Processors.Storage;

internal class FindExistingCertificateInTokenHandler :
    ProcessHandlerBase<InputDto, OutputDto>
{
    private readonly IIxdeTro _ixdeTro;

    public FindExistingCertificateInTokenHandler(IIxdeTro ixdeTro)
    {
        _ixdeTro = ixdeTro;
    }

    public override string[] Methods => new[] { MethodNames.FindExistingCertificateInToken };

    public override Task<OutputDto> Handler(InputDto input, AdditionalRequestParams additionalParams)
    {
        if (input.TokenInfo == null)
            throw new Exception("Переданы не правильные данные о токене. Они пустые!");
        additionalParams.CancellationToken.ThrowIfCancellationRequested();
        // The found certificate is disposed at the end of the method; a null result is allowed
        // here.
        using var cert = _ixdeTro.ReenroleManager.FindExistingCertificateInToken(TxCrossTokenInfo.ConvertTokenInfo(input.TokenInfo));
        // Uses the round-trip "O" format; when no certificate is found the string, and so Result,
        // is null.
        var strNotAfter = cert?.NotAfter.ToString("O");
        
        return Task.FromResult(new OutputDto {Result = strNotAfter});

    }
}
