// Stands in for ReactiveUI.Validation (not served): ReactiveValidationObject, its
// ValidationContext (IsValid, Text) and the ValidationRule extension, with the members the
// ZenbeTra dialogs use. A rule is checked again each time its property changes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using ReactiveUI.Validation.Contexts;
using ReactiveUI.Validation.Helpers;

namespace ReactiveUI.Validation.Contexts
{
    public class ValidationContext : ReactiveObject
    {
        private readonly List<ValidationHelper> _rules = new();
        private bool _isValid = true;
        private ValidationText _text = new(Array.Empty<string>());

        public bool IsValid
        {
            get => _isValid;
            private set => this.RaiseAndSetIfChanged(ref _isValid, value);
        }

        /// <summary>The messages of the rules that fail now.</summary>
        public ValidationText Text
        {
            get => _text;
            private set => this.RaiseAndSetIfChanged(ref _text, value);
        }

        internal void Add(ValidationHelper rule)
        {
            _rules.Add(rule);
            Update();
        }

        internal void Remove(ValidationHelper rule)
        {
            _rules.Remove(rule);
            Update();
        }

        internal void Update()
        {
            var failing = _rules.Where(r => !r.IsValid).Select(r => r.Message).ToArray();
            Text = new ValidationText(failing);
            IsValid = failing.Length == 0;
        }
    }

    public class ValidationText : IEnumerable<string>
    {
        private readonly string[] _texts;

        public ValidationText(string[] texts) => _texts = texts;

        public int Count => _texts.Length;

        public string this[int index] => index < _texts.Length ? _texts[index] : string.Empty;

        public IEnumerator<string> GetEnumerator() => ((IEnumerable<string>)_texts).GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public override string ToString() => string.Join(Environment.NewLine, _texts);
    }
}

namespace ReactiveUI.Validation.Helpers
{
    /// <summary>
    /// A view model with a ValidationContext; it reports failing rules through INotifyDataErrorInfo.
    /// </summary>
    public abstract class ReactiveValidationObject : ReactiveObject, INotifyDataErrorInfo
    {
        protected ReactiveValidationObject()
        {
            ValidationContext.PropertyChanged += (_, e) =>
            {
                if (e.PropertyName == nameof(ValidationContext.IsValid))
                    ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(null));
            };
        }

        public ValidationContext ValidationContext { get; } = new();

        public bool HasErrors => !ValidationContext.IsValid;

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        public IEnumerable GetErrors(string propertyName) => ValidationContext.Text;
    }

    /// <summary>One rule on one property; disposing it removes the rule.</summary>
    public class ValidationHelper : IDisposable
    {
        private readonly ValidationContext _context;
        private readonly IDisposable _subscription;

        internal ValidationHelper(ValidationContext context, string message, Func<ValidationHelper, IDisposable> subscribe)
        {
            _context = context;
            Message = message;
            _context.Add(this);
            _subscription = subscribe(this);
        }

        public bool IsValid { get; internal set; } = true;

        public string Message { get; }

        internal void Set(bool isValid)
        {
            IsValid = isValid;
            _context.Update();
        }

        public void Dispose()
        {
            _subscription.Dispose();
            _context.Remove(this);
        }
    }
}

namespace ReactiveUI.Validation.Extensions
{
    public static class ValidatableViewModelExtensions
    {
        /// <summary>
        /// Adds a rule: the property is valid while isPropertyValid holds for its value; message
        /// is shown while it does not.
        /// </summary>
        public static ValidationHelper ValidationRule<TViewModel, TProperty>(this TViewModel viewModel,
            Expression<Func<TViewModel, TProperty>> property, Func<TProperty, bool> isPropertyValid, string message)
            where TViewModel : ReactiveValidationObject
        {
            return new ValidationHelper(viewModel.ValidationContext, message,
                rule => viewModel.WhenAnyValue(property).Subscribe(value => rule.Set(isPropertyValid(value))));
        }
    }
}
