using System.Collections.Generic;
using System.Linq;
using ReactiveUI.Validation.Extensions;

namespace ZenbeTra.Dialogs.ViewModels;

internal partial class TimePickerDialogViewModel<T>
{
    /// <summary>
    /// Attaches the rules once, on the first prompt-option click, as the prompt dialogs do. A null
    /// rule list adds none.
    /// </summary>
    private void SubscribeValidation()
    {
        if (_isSubscribe)
            return;

        _isSubscribe = true;

        foreach (var validation in _validations ?? Enumerable.Empty<PromptDialogValidationRule<T>>())
        {
            this.ValidationRule(o => o.Value, validation.Rule, validation.Message);
        }
    }
}
