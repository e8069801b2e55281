/*
 * Collects error messages as PrintServerError entries in a list created on first use, so an unused
 * instance holds no list and Count reports 0. Messages can be appended one at a time, copied from
 * another collection, or added through the static ref overload. The ref overload first creates the
 * collection when the caller's variable is null. DisplayString joins all messages with a blank
 * line between them.
 */
using System.Collections.Generic;
using System.Linq;

namespace BrisaLio.TPS.Cross {
    public class PrintServerErrors {
        List<PrintServerError> _errors;
  
        public PrintServerErrors() { }
        public PrintServerErrors(string error) {
            this.Append(error);
        }

        public int Count {
            get {
                if (_errors == null) {
                    return 0;
                }

                return _errors.Count;
            }
        }

        public void Append(string error) {
            if (_errors == null) {
                _errors = new List<PrintServerError>();
            }

            _errors.Add(new PrintServerError(error));
        }

        public void Append(PrintServerErrors errors) {
            if (errors != null) {
                if (_errors == null) {
                    _errors = new List<PrintServerError>();
                }

                _errors.AddRange(errors.Errors);
            }
        }

        public IEnumerable<PrintServerError> Errors {
            get {
                if (_errors == null) {
                    _errors = new List<PrintServerError>();
                }

                // Returns a copy, so callers cannot change the stored list; this also lets a
                // collection safely append its own entries.
                return _errors.ToList();
            }
        }

        public string DisplayString {
            get {
                // Example: messages "A" and "B" give "A", two newlines, then "B"; with no errors
                // the result is an empty string.
                return string.Join("\n\n", Errors.Select(e => { return e.Error; }).ToArray());
            }
        }

        public static void Append(ref PrintServerErrors errors, string error) {
            if (errors == null) {
                errors = new PrintServerErrors();
            }

            errors.Append(error);
        }
    }
}
