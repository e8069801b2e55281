/*
 * Checks a value against validators named in configuration. A name is first looked up as a
 * validator set, whose members are combined by Or or And; if no set has that name, it is treated
 * as one validator. Each validator is read from the configuration's value-validator section and
 * given the value along with a data type taken from the value's runtime type name. The convert
 * helpers parse a string into a struct type either before validation, so the typed value is
 * checked, or after it, so the raw string is checked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrisaLio.Core.Configuration;

namespace BrisaLio.Core
{
    public static class XValueValidator
    {
        /// <summary>
        /// The overloads without a configuration name all use the configuration named
        /// "BrisaLio.Core.Configuration.DefaultName".
        /// </summary>
        public static bool Validate(string validatorName, object value, out string error)
        {
            return Validate("BrisaLio.Core.Configuration.DefaultName", validatorName, value, out error);
        }

        public static bool Validate(string configurationName, string validatorName, object value, out string error)
        {
            error = null;

            // An empty or whitespace name means no validation: the result is true and error stays
            // null.
            if (string.IsNullOrWhiteSpace(validatorName))
            {
                return true;
            }

            // A name that is not a set comes back with the Or operator. A single validator
            // therefore passes only if it is found and accepts the value.
            if (!_GetValueValidatorNames(configurationName, validatorName, out var validatorNames, out var setOperator))
            {
                validatorNames = new List<string> { validatorName };
            }

            // With an empty set the loop never runs, so Or returns false and And returns true.
            var orResult = false;
            var andResult = true;

            // Each lookup overwrites error, so it keeps a message only when the last lookup
            // failed. A validator that is found but rejects the value leaves error null. For
            // example, in an And set of "min" then "max", where "min" accepts and "max" rejects,
            // the result is false and error is null.
            foreach (var name in validatorNames)
            {
                // Under Or, a validator name that is not found is skipped; under And, it counts as a
                // failure. Under Or, a set whose validators are all missing therefore returns false, while
                // an error message is still set.
                if (_GetValueValidator(
                    configurationName, 
                    name, 
                    out var validatorItem, 
                    out error))
                {
                    // The value must not be null here, since its runtime type is read. For
                    // example, an int gives Int32, a string gives String, and a date gives
                    // Undefined.
                    var valueDataType = _GetValueDataType(value);

                    if (validatorItem.ValidateValue(value, valueDataType))
                    {
                        if (setOperator == XValidatorSetOperator.Or)
                        {
                            orResult = true;
                            break;
                        }
                    }
                    else if (setOperator == XValidatorSetOperator.And)
                    {
                        andResult = false;
                        break;
                    }
                }
                else if (setOperator == XValidatorSetOperator.And)
                {
                    andResult = false;
                    break;
                }
            }

            return setOperator == XValidatorSetOperator.Or ? orResult : andResult;
        }

        public static bool ConvertThenValidate<T>(
            string validatorName,
            string stringValue,
            out T convertedValue,
            out string error) 
            where T: struct, IConvertible
        {
            return ConvertThenValidate(
                "BrisaLio.Core.Configuration.DefaultName",
                validatorName,
                stringValue,
                out convertedValue,
                out error);
        }

        public static bool ConvertThenValidate<T>(
            string configurationName,
            string validatorName,
            string stringValue,
            out T convertedValue,
            out string error) 
            where T: struct, IConvertible
        {
            // Conversion runs first, and its exceptions, such as a format error, reach the caller.
            // The typed value is what gets validated, so "42" with T as int is checked as Int32.
            convertedValue = (T)_ConvertFromString<T>(stringValue);
            return Validate(
                configurationName,
                validatorName,
                convertedValue,
                out error);
        }

        public static bool ValidateThenConvert<T>(
            string validatorName,
            string stringValue,
            out T convertedValue,
            out string error)
            where T: struct, IConvertible
        {
            return ValidateThenConvert(
                "BrisaLio.Core.Configuration.DefaultName",
                validatorName,
                stringValue,
                out convertedValue,
                out error);
        }

        public static bool ValidateThenConvert<T>(
            string configurationName,
            string validatorName,
            string stringValue,
            out T convertedValue,
            out string error)
            where T: struct, IConvertible
        {
            // convertedValue stays at its default when validation fails. The raw string is
            // validated with the String data type, and a conversion error after a passing check
            // still reaches the caller.
            convertedValue = default(T);
            if (Validate(
                configurationName,
                validatorName,
                stringValue,
                out error))
            {
                convertedValue = (T)_ConvertFromString<T>(stringValue);
                return true;
            }
            return false;
        }

        /// <summary>
        /// The Convert.ToX string overloads parse with the current culture, so the accepted decimal
        /// separator depends on it. Convert.ToChar accepts exactly one character.
        /// </summary>
        private static object _ConvertFromString<T>(string stringValue)
            where T: struct, IConvertible
        {
            // The switch matches on the short type name only. Any other T (a date, an enum) is
            // converted by its own type, so the cast in the caller holds.
            switch (typeof(T).Name)
            {
                case nameof(Boolean):
                    return Convert.ToBoolean(stringValue);
                case nameof(Byte):
                    return Convert.ToByte(stringValue);
                case nameof(Char):
                    return Convert.ToChar(stringValue);
                case nameof(Int16):
                    return Convert.ToInt16(stringValue);
                case nameof(UInt16):
                    return Convert.ToUInt16(stringValue);
                case nameof(Int32):
                    return Convert.ToInt32(stringValue);
                case nameof(UInt32):
                    return Convert.ToUInt32(stringValue);
                case nameof(Int64):
                    return Convert.ToInt64(stringValue);
                case nameof(UInt64):
                    return Convert.ToUInt64(stringValue);
                case nameof(Single):
                    return Convert.ToSingle(stringValue);
                case nameof(Double):
                    return Convert.ToDouble(stringValue);
                case nameof(Decimal):
                    return Convert.ToDecimal(stringValue);
                default:
                    return typeof(T).IsEnum ? Enum.Parse(typeof(T), stringValue) : Convert.ChangeType(stringValue, typeof(T));
            }
        }

        /// <summary>
        /// Matching is by short type name only, so a type with the same name in any namespace maps
        /// the same way.
        /// </summary>
        private static XValueDataType _GetValueDataType(object value)
        {
            switch (value.GetType().Name)
            {
                case nameof(Boolean):
                    return XValueDataType.Boolean;
                case nameof(Byte):
                    return XValueDataType.Byte;
                case nameof(Char):
                    return XValueDataType.Character;
                case nameof(Int16):
                    return XValueDataType.Int16;
                case nameof(UInt16):
                    return XValueDataType.UInt16;
                case nameof(Int32):
                    return XValueDataType.Int32;
                case nameof(UInt32):
                    return XValueDataType.UInt32;
                case nameof(Int64):
                    return XValueDataType.Int64;
                case nameof(UInt64):
                    return XValueDataType.UInt64;
                case nameof(Single):
                    return XValueDataType.Single;
                case nameof(Double):
                    return XValueDataType.Double;
                case nameof(Decimal):
                    return XValueDataType.Decimal;
                case nameof(String):
                    return XValueDataType.String;
                default:
                    return XValueDataType.Undefined;
            }
        }

        /// <summary>
        /// error is set on a miss and cleared on a hit; Validate passes it straight out.
        /// </summary>
        private static bool _GetValueValidator(
            string configurationName,
            string validatorName, 
            out XValueValidatorConfigurationItem valueValidator, 
            out string error)
        {
            valueValidator = null;
            if (!XConfiguration.TryGetConfigurationItem(
                configurationName,
                XConfiguration.ValueValidatorsSectionName,
                validatorName,
                out valueValidator))
            {
                error = $"Failed to find requested Value Validator '{validatorName}'";
                return false;
            }
            error = null;
            return true;
        }

        /// <summary>
        /// On a miss, the names are null and the operator is Or, which Validate relies on for its
        /// single-name fallback. On a hit, the names are copied into a new list.
        /// </summary>
        private static bool _GetValueValidatorNames(
            string configurationName,
            string validatorSetName,
            out List<string> validatorNames,
            out XValidatorSetOperator validationOperator)
        {
            if (!XConfiguration.TryGetConfigurationItem(
                configurationName,
                XConfiguration.ValueValidatorSetsSectionName,
                validatorSetName,
                out XValueValidatorSetConfigurationItem validatorItem))
            {
                validatorNames = null;
                validationOperator = XValidatorSetOperator.Or;
                return false;
            }
            validatorNames = validatorItem.ValueValidatorNames.ToList();
            validationOperator = validatorItem.ValidationOperator;
            return true;
        }
    }
}
