/*
 * Holds one editable entry (name, key, value and description) for the UI and validates its value
 * through the toolkit's ObservableValidator. Setting Value calls SetProperty with validation on,
 * which runs the IsValueValid custom attribute against this instance. IsValueValid reads
 * ValueRequired and CustomValidatorFunc from that same object, so the result depends on how those
 * are set at the time. The constructors write backing fields directly, so no value is validated at
 * construction.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace obveLin.ViewModels.Misc;

/// <summary>
/// A type to handle single KeyValuePair string based mutable name, settings value, whether it's to be shown as readonly or not and whether that is also mandatory. Supplemented with a function to validate the option. 
/// </summary>
public partial class KeyValueOption : ObservableValidator
{
    /// <summary>
    /// Every constructor, including the copy constructor, builds this context around the new
    /// instance, so it never points at a source object.
    /// </summary>
    public ValidationContext ValidationContext;

    [ObservableProperty]
    private int _uid;

    [ObservableProperty]
    private string _name;   // unique !
    protected string _key;   // unique !

    private string _value;

    public bool KeyIsReadOnly { get; }

    public bool ValueIsReadOnly { get; }

    public bool ValueRequired { get; set; }

    public bool IsRemoveable { get; }

    [ObservableProperty]
    private string _description;

    public string Key
    {
        get => _key;
        // The validation flag is passed, but no validation attribute sits on Key, so setting it
        // mainly raises change notification.
        set => SetProperty(ref _key, value, true);
    }

    /// <summary>
    /// This attribute routes validation of Value through IsValueValid below.
    /// </summary>
    [CustomValidation(typeof(KeyValueOption), nameof(IsValueValid), ErrorMessage = "Requires value.")]
    public string Value
    {
        get => _value;
        set => SetProperty(ref _value, value, true);
    }

    public Func<string, ValidationContext, ValidationResult>? CustomValidatorFunc;
    
    /// <summary>
    /// Checks run in order. A value that is not required always passes, even when blank. A required
    /// blank or whitespace value fails. Only after that does CustomValidatorFunc run. Example: with
    /// ValueRequired false and a CustomValidatorFunc set, the result is Success and the function is
    /// never called.
    /// </summary>
    public static ValidationResult? IsValueValid(string value, ValidationContext context)
    {
        if (context.ObjectInstance is not KeyValueOption po)
        {
            // The method needs the instance's flags, so any other object type is rejected with an
            // exception rather than a validation result.
            throw new ArgumentException(
                $"Value requirement validation context object must be an instance of {nameof(KeyValueOption)}");
        }
        if (!po.ValueRequired)
        {
            return ValidationResult.Success;
        }

        if (String.IsNullOrWhiteSpace(value))
        {
            return new ValidationResult("Requires value.");
        }
        
        if (po.CustomValidatorFunc is null)
        {
            return ValidationResult.Success;
        }

        return po.CustomValidatorFunc.Invoke(value, context);
    }

    public KeyValueOption(bool keyIsReadOnly, bool valueIsReadOnly, bool valueRequired, bool isRemoveable, Func<string, ValidationContext, ValidationResult>? customValidatorFunc = null)
    {
        ValidationContext = new ValidationContext(this);
        KeyIsReadOnly = keyIsReadOnly;
        ValueIsReadOnly = valueIsReadOnly;
        ValueRequired = valueRequired;
        CustomValidatorFunc = customValidatorFunc;
        IsRemoveable = isRemoveable;
        // The Uid is random, not unique by construction; the copy constructor keeps the source
        // Uid, so a copy shares it.
        Uid = Random.Shared.Next();

        _name = String.Empty;
        _key = String.Empty;
        _value = String.Empty;
        _description = String.Empty;
    }
    
    public KeyValueOption(bool keyIsReadOnly, bool valueIsReadOnly, bool valueRequired, bool isRemoveable, string name, string key, string value, string description, Func<string, ValidationContext, ValidationResult>? customValidatorFunc = null)
    {
        ValidationContext = new ValidationContext(this);
        KeyIsReadOnly = keyIsReadOnly;
        ValueIsReadOnly = valueIsReadOnly;
        ValueRequired = valueRequired;
        CustomValidatorFunc = customValidatorFunc;
        IsRemoveable = isRemoveable;
        Uid = Random.Shared.Next();

        _name = name;
        _key = key;
        _value = value;
        // Unlike the other fields, Description goes through its generated property here, so a
        // change notification is raised.
        Description = description;
    }
    
    public KeyValueOption(KeyValueOption other)
    {
        ValidationContext = new ValidationContext(this);
        KeyIsReadOnly = other.KeyIsReadOnly;
        ValueIsReadOnly = other.ValueIsReadOnly;
        ValueRequired = other.ValueRequired;
        // The delegate reference is shared with the source object.
        CustomValidatorFunc = other.CustomValidatorFunc;
        IsRemoveable = other.IsRemoveable;
        Uid = other.Uid;

        _name = other.Name;
        _key = other.Key;
        _value = other.Value;
        _description = other.Description;
    }
}
