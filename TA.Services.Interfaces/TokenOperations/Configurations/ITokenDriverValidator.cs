using System.Collections.Generic;

namespace TA.Services.Interfaces.TokenOperations.Configurations
{
    /// <summary>
    /// Checks one token library's entry in the crypto provider's settings (value name → library path).
    /// </summary>
    public interface ITokenDriverValidator
    {
        bool Validate(IDictionary<string, string> libSettings);
    }
}
