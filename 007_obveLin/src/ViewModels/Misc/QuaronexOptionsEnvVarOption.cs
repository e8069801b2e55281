using System.ComponentModel.DataAnnotations;

namespace obveLin.ViewModels.Misc;

public class QuaronexOptionsEnvVarOption : EnvVarOption
{
    /// <summary>
    /// Key is fixed to QUARONEX_OPTIONS, read-only and not removable.
    /// </summary>
    public QuaronexOptionsEnvVarOption(
        string value
    ) : base(
        true,
        false,
        "quaronex options",
        "QUARONEX_OPTIONS",
        value,
        "The value set here will get appended once all other settings have been encoded into QUARONEX_OPTIONS.")
    {
    }
}
