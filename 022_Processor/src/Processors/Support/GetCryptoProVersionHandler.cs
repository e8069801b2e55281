/*
 * Answers the GetCspVersion method with the installed CSP's version. The handler checks for
 * cancellation, reads the version once from IIxdeTro, and copies its major, minor and build
 * numbers and its provider name into the output DTO.
 */
using System.Threading.Tasks;
using Processor.Interfaces;
using Processor.Interfaces.DTO.Const;
using Processor.Interfaces.DTO.Support.GetCspVersion;
using IxdeTro.Interface.Base;
using IxdeTro.Interface.Enums;

namespace Processor.Processors.Support
{
    /// <summary>
    /// Получения версии установленного CSP
    /// </summary>
    internal class GetCryptoProVersionHandler : ProcessHandlerBase<InputDto, OutputDto>
    {
        #region _ctor

        private readonly IIxdeTro _iIxdeTro;

        public override string[] Methods { get; } =
        {
            MethodNames.GetCspVersion
        };

        public GetCryptoProVersionHandler(IIxdeTro iIxdeTro)
        {
            _iIxdeTro = iIxdeTro;
        }

        #endregion

        public override async Task<OutputDto> Handler(InputDto input, AdditionalRequestParams additionalParams)
        {
            // ReSharper disable once MethodSupportsCancellation
            additionalParams.CancellationToken.ThrowIfCancellationRequested();
            // The call is synchronous, so cancellation is only checked before it starts.
            // Task.FromResult then wraps the finished result to fit the async signature.
            var cspVersion = _iIxdeTro.GetCspVersion();
            return await Task.FromResult(new OutputDto
            {
                Major = cspVersion.MajorVer,
                Minor = cspVersion.MinorVer,
                Name = cspVersion.ProvName,
                Build = cspVersion.BuildVer
            });
        }
    }
}
