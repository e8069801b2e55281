/*
 * Models an editable environment-variable entry by reusing KeyValueOption and replacing its Key
 * with a validated version. Setting Key stores the value in the base's _key field and asks
 * ObservableValidator to validate it. That runs the CustomValidation attribute pointing at
 * IsKeyValid, which rejects blank keys and any key the generated regex does not match as a whole.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace obveLin.ViewModels.Misc;

public partial class EnvVarOption : KeyValueOption
{
    public EnvVarOption(bool keyIsReadOnly, bool isRemoveable) : base(keyIsReadOnly, false, false, isRemoveable)
    {
    }

    public EnvVarOption(
        bool keyIsReadOnly,
        bool isRemoveable,
        string name,
        string key,
        string value,
        string description
        ) : base(keyIsReadOnly, false, false, isRemoveable, name, key, value, description)
    {
    }

    [CustomValidation(typeof(EnvVarOption), nameof(IsKeyValid), ErrorMessage = "Key must contain only letters, numbers or underscores.")]
    public new string Key
    {
        get => _key;
        set => SetProperty(ref _key, value, true);
    }

    public static ValidationResult IsKeyValid(string key, ValidationContext context)
    {
        if (context.ObjectInstance is not EnvVarOption)
            throw new ArgumentException("Key requirement validation context object must be an instance of KeyValueOption");

        if (string.IsNullOrWhiteSpace(key))
            return new ValidationResult("Environment variable names cannot be empty.");

        // The regex is anchored at both ends and has a 1000 ms timeout. For example, MY_VAR1 gives
        // one match and passes, while MY-VAR gives no match and fails.
        if (MyRegex().Matches(key).Count != 1)
            return new ValidationResult("Environment variables must contain only letters, numbers or underscores.");

        return ValidationResult.Success;
    }

    //this regex is easier to read than the solution
    //https://stackoverflow.com/a/1497975
    [System.Text.RegularExpressions.GeneratedRegex(@"^\w+$", System.Text.RegularExpressions.RegexOptions.None, 1000)]
    private static partial System.Text.RegularExpressions.Regex MyRegex();
}
