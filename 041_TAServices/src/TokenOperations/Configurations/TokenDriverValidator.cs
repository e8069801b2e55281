using System.Collections.Generic;
using System.IO;
using Microsoft.Extensions.Logging;
using TA.Services.Interfaces.TokenOperations.Configurations;

namespace TA.Services.TokenOperations.Configurations;

/// <summary>
/// A token library's settings are valid when every library file they name exists (the same rule the
/// provider's settings are written with).
/// </summary>
public class TokenDriverValidator : ITokenDriverValidator
{
    private readonly ILogger<TokenDriverValidator> _logger;

    public TokenDriverValidator(ILogger<TokenDriverValidator> logger)
    {
        _logger = logger;
    }

    public bool Validate(IDictionary<string, string> libSettings)
    {
        var isValid = true;
        foreach (var setting in libSettings)
        {
            if (string.IsNullOrEmpty(setting.Value) || !File.Exists(setting.Value))
            {
                _logger.LogWarning($"Для параметра {setting.Key} указан не валидный путь {setting.Value}");
                isValid = false;
            }
        }

        return isValid;
    }
}
