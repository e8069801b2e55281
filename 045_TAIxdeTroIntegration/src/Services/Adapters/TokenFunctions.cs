/*
 * Asks the crypto library which algorithms a token supports and returns the library's result
 * unchanged, logging the request and the answer.
 */
using Microsoft.Extensions.Logging;
using TA.IxdeTro.Abstractions.CryptoOperationAdapter;
using IxdeTro.Interface.Base;
using IxdeTro.Interface.Data.InternalAbstract;
using IxdeTro.Interface.Enums;

namespace TA.IxdeTro.Integration.Services.Adapters
{
    public class TokenFunctions : ITokenFunctions
    {
        private readonly ILogger<TokenFunctions> _logger;
        private readonly IIxdeTro _ixdeTro;

        public TokenFunctions(ILogger<TokenFunctions> logger, IIxdeTro ixdeTro)
        {
            _logger = logger;
            _ixdeTro = ixdeTro;
        }

        public CryptAlgorithm GetCryptAlgorithm(ITokenInfo tokenInfo)
        {
            _logger.LogInformation($"Запрос на определение поддерживаемого алгоритма на токене [{Helpers.ObjectAdapter.PropertyList(tokenInfo)}]");
            // Unlike CertConverter's private helper, exceptions are not caught here, and the raw
            // result is returned instead of being split into separate flags.
            var result = _ixdeTro.Token.CheckSupportedAlgorithms(tokenInfo);
            _logger.LogInformation($"Найденный алгоритм [{result}]");

            return result;
        }
    }
}
