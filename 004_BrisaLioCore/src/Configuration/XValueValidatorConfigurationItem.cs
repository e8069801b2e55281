/*
 * Holds one configured value validator: a value data type, a validation method and the settings
 * that method reads, and checks values against them. ValidateConfigurationItem checks that the
 * method's required settings are present. For length and numeric methods it also parses the text
 * bounds RangeMinimum and RangeMaximum into typed fields. ValidateValue later compares values with
 * those fields, so it relies on that parse having run. For Custom, ValidateReferences resolves the
 * named custom validator and creates an instance; IsDataTypeAllowed and ValidateValue create one
 * from CustomValueValidatorClassType when none exists yet.
 */
using System;
using System.Globalization;
using System.Linq;

using BrisaLio.Core.Strings;

namespace BrisaLio.Core.Configuration
{
	[Serializable]
	public sealed class XValueValidatorConfigurationItem : XConfigurationItem, IXValueValidator
	{
		private XValueDataType _valueDataType;
		/// <summary>
		/// The pattern accepts exactly one of the listed names. Boolean, Object and Enum pass it,
		/// but IsDataTypeAllowed admits none of them for any built-in method, so only a Custom
		/// validator can accept them.
		/// </summary>
		[XConfigurationProperty(
			"", true,
			ValidationRegexString = @"^String$|^Character$|^Boolean$|^Byte$|^Int16$|^Int32$|^Int64$|^UInt16$|^UInt32$|^UInt64$|^Decimal$|^Single$|^Double$|^Object$|^Enum$",
			PickListValues = "String,Character,Boolean,Byte,Int16,Int32,Int64,UInt16,UInt32,UInt64,Decimal,Single,Double,Object,Enum"
			)]
		public XValueDataType ValueDataType
		{
			get
			{
				return _valueDataType;
			}
		}

		/// <summary>
		/// Applied last in ValidateValue, so MemberOfValueSet with Negate gives the same result as
		/// NotMemberOfValueSet for any value that raises no exception.
		/// </summary>
		private bool _negate;
		[XConfigurationProperty(
			"", false, DefaultValue = "false", PickListValues = "true,false"
			)]
		public bool Negate
		{
			get
			{
				return _negate;
			}
		}

		private XValueValidationMethod _validationMethod;
		[XConfigurationProperty(
			"", true,
			ValidationRegexString = @"^StringPattern$|^StringLengthRange$|^StringLengthGreaterThan$|^StringLengthLessThan$|^IntegerRange$|^IntegerGreaterThan$|^IntegerLessThan$|^MemberOfValueSet$|^NotMemberOfValueSet$|^Custom$",
			PickListValues = "StringPattern,StringLengthRange,StringLengthGreaterThan,StringLengthLessThan,IntegerRange,IntegerGreaterThan,IntegerLessThan,MemberOfValueSet,NotMemberOfValueSet,Custom"
			)]
		public XValueValidationMethod ValidationMethod
		{
			get
			{
				return _validationMethod;
			}
		}

		private XConfigurationValueList _stringPatternNames;
		/// <summary>
		/// Each name must start with a letter and continue with letters, digits, dots, hyphens or
		/// underscores, e.g. "Email.Basic" passes and "1Email" fails. The list must be non-empty
		/// only when ValidationMethod is StringPattern.
		/// </summary>
		[XConfigurationProperty(
			"", false,
			ValidationRegexString = @"^[A-Za-z]+[A-Za-z\d\.\-_]*$",
			PickListValues = "@dfxStringPatterns,@dfxStringPatternSets",
			IsMultivaluePickList = true
			)]
		public XConfigurationValueList StringPatternNames
		{
			get
			{
				return _stringPatternNames;
			}
		}

		/// <summary>
		/// Kept as text and parsed per ValueDataType by _IsRangeValidForDataType. The pattern
		/// admits forms such as "-3", "+7", "2.5" and ".5". The parse decides whether the form fits
		/// the type, so "2.5" with Int32 fails there with a FormatException and is reported.
		/// </summary>
		private string _rangeMinimum;
		[XConfigurationProperty(
			"", false, ValidationRegexString = @"^[-+]?\d*(\.\d+)?$", DefaultValue = "0"
			)]
		public string RangeMinimum
		{
			get
			{
				return _rangeMinimum;
			}
		}

		/// <summary>
		/// Chooses between &lt;= and &lt; for the lower bound in _IsInRange; it is inclusive by
		/// default, both here and in the attribute.
		/// </summary>
		private bool _includeMinInRange = true;
		[XConfigurationProperty(
			"", false, DefaultValue = "true", PickListValues = "true,false"
			)]
		public bool IncludeMinInRange
		{
			get
			{
				return _includeMinInRange;
			}
		}

		/// <summary>
		/// Parsed the same way as RangeMinimum; when both bounds are checked it must not be below
		/// the parsed minimum.
		/// </summary>
		private string _rangeMaximum;
		[XConfigurationProperty(
			"", false, ValidationRegexString = @"^[-+]?\d*(\.\d+)?$", DefaultValue = "0"
			)]
		public string RangeMaximum
		{
			get
			{
				return _rangeMaximum;
			}
		}

		/// <summary>
		/// Chooses between &lt;= and &lt; for the upper bound in _IsInRange.
		/// </summary>
		private bool _includeMaxInRange = true;
		[XConfigurationProperty(
			"", false, DefaultValue = "true", PickListValues = "true,false"
			)]
		public bool IncludeMaxInRange
		{
			get
			{
				return _includeMaxInRange;
			}
		}

		/// <summary>
		/// Entries are compared as text with the value's ToString result. The list must hold at
		/// least one entry for MemberOfValueSet and NotMemberOfValueSet.
		/// </summary>
		private XConfigurationValueList _valueSet;
		[XConfigurationProperty(
			"", false
			)]
		public XConfigurationValueList ValueSet
		{
			get
			{
				return _valueSet;
			}
		}

		/// <summary>
		/// Selects StringComparer.OrdinalIgnoreCase instead of StringComparer.Ordinal in
		/// _ValidateValueUsingSet, so "abc" matches an entry "ABC" only when this is true.
		/// </summary>
		private bool _ignoreValueSetCase = false;
		[XConfigurationProperty(
			"", false, DefaultValue = "false", PickListValues = "true,false"
			)]
		public bool IgnoreValueSetCase
		{
			get
			{
				return _ignoreValueSetCase;
			}
		}

		/// <summary>
		/// Must be non-blank when ValidationMethod is Custom; ValidateReferences looks it up in the
		/// custom validators section.
		/// </summary>
		private string _customValueValidatorName = string.Empty;
		[XConfigurationProperty(
			"", false
			)]
		public string CustomValueValidatorName
		{
			get
			{
				return _customValueValidatorName;
			}
		}

		/// <summary>
		/// IsDataTypeAllowed and ValidateValue use this to create the custom validator through
		/// XActivator while _customValidator is still null.
		/// </summary>
		private Type _customValidatorClassType;
		[XConfigurationProperty(
			"", false,
			IsKindOfType = typeof(IXValueValidator)
			)]
		public Type CustomValueValidatorClassType
		{
			get
			{
				return _customValidatorClassType;
			}
		}

		public XValueValidatorConfigurationItem()
		{

		}

		/// <summary>
		/// Appends one message to exception per failed rule and returns false if any rule failed.
		/// Besides checking, it fills the typed range fields for the length and numeric methods,
		/// and ValidateValue reads those fields later.
		/// </summary>
		public override bool ValidateConfigurationItem(
			string sectionName,
			ref XConfigurationException exception
			)
		{
			bool success = true;

			// Only the settings the selected method reads are checked; the others may stay empty.
			switch (_validationMethod)
			{
				case XValueValidationMethod.Custom:
					if (string.IsNullOrWhiteSpace(_customValueValidatorName))
					{
						XConfiguration.AppendConfigurationError(
							ref exception,
							string.Format(
								"[{0}/{1}/{2}] Property must be defined when '{3}' is '{4}'",
								sectionName, Name, "CustomValueValidatorName", "ValidationMethod", XValueValidationMethod.Custom.ToString()
								)
							);
						success = false;
					}
					break;

				case XValueValidationMethod.StringPattern:
					if (_stringPatternNames.Count <= 0)
					{
						XConfiguration.AppendConfigurationError(
							ref exception,
							string.Format(
								"[{0}/{1}/{2}] Property must be defined when '{3}' is '{4}'",
								sectionName, Name, "StringPatternNames", "ValidationMethod", XValueValidationMethod.StringPattern.ToString()
								)
							);
						success = false;
					}
					break;

				case XValueValidationMethod.StringLengthRange:
				case XValueValidationMethod.IntegerRange:
					// Both bounds are parsed and compared. StringLengthRange and IntegerRange
					// differ only in which data types IsDataTypeAllowed accepts later.
					success = _IsRangeValidForDataType(true, true, ref exception);
					break;

				case XValueValidationMethod.StringLengthGreaterThan:
				case XValueValidationMethod.IntegerGreaterThan:
					// A greater-than method parses only the minimum, and a less-than method below
					// parses only the maximum. The bound that is not used may hold any text that
					// passes the attribute pattern.
					success = _IsRangeValidForDataType(true, false, ref exception);
					break;

				case XValueValidationMethod.StringLengthLessThan:
				case XValueValidationMethod.IntegerLessThan:
					success = _IsRangeValidForDataType(false, true, ref exception);
					break;

				case XValueValidationMethod.MemberOfValueSet:
				case XValueValidationMethod.NotMemberOfValueSet:
					if (_valueSet.Count <= 0)
					{
						XConfiguration.AppendConfigurationError(
							ref exception,
							string.Format(
								"[{0}/{1}/{2}] Property must be defined when '{3}' is '{4}' or '{5}'",
								sectionName, Name, "ValueSet", "ValidationMethod", XValueValidationMethod.MemberOfValueSet.ToString(), XValueValidationMethod.NotMemberOfValueSet.ToString()
								)
							);
						success = false;
					}
					break;
			}

			// Runs for every method, including Custom when a validator or class type is known. For
			// Custom this builds the custom validator from CustomValueValidatorClassType.
			if ((_validationMethod != XValueValidationMethod.Custom || _customValidator != null || _customValidatorClassType != null) &&
				!IsDataTypeAllowed(ValueDataType))
			{
				XConfiguration.AppendConfigurationError(
					ref exception,
					string.Format(
						"[{0}/{1}/{2}] Value Data Type '{3}' is not valid for ValidationMethod = '{4}'",
						sectionName, Name, "ValueDataType", ValueDataType, ValidationMethod.ToString()
						)
					);
				success = false;
			}

			return success;
		}

		/// <summary>
		/// Holds the custom validator instance. ValidateReferences creates it from the referenced
		/// custom validator item's ClassType and replaces any earlier one. IsDataTypeAllowed and
		/// ValidateValue create it from CustomValueValidatorClassType only while it is null.
		/// </summary>
		private IXValueValidator _customValidator = null;
		/// <summary>
		/// Acts only for Custom. It checks that CustomValueValidatorName names an item in the
		/// custom validators section, creates that item's class, and asks the instance whether it
		/// accepts ValueDataType. Other methods return true. Error messages name the value
		/// validators section rather than the sectionName argument.
		/// </summary>
		public override bool ValidateReferences(
			string sectionName,
			System.Collections.Generic.Dictionary<string, object> sections,
			ref XConfigurationException exception
			)
		{
			if (_validationMethod == XValueValidationMethod.Custom)
			{
				if (!ValidateReferencesHelper(
					XConfiguration.ValueValidatorsSectionName, Name,
					"CustomValueValidatorName",
					CustomValueValidatorName,
					XConfiguration.CustomValidatorsSectionName, sections, ref exception
					)
					)
				{
					return false;
				}

				XConfigurationItemSection customValidatorsSection;
				XCustomValueValidatorConfigurationItem customValueValidatorCI;
				// If either lookup fails, no instance is created and the method returns true.
				if (XConfigurationItem.TryGetConfigurationSection(sections, XConfiguration.CustomValidatorsSectionName, out customValidatorsSection) &&
					XConfigurationItem.TryGetConfigurationItem(customValidatorsSection, this.CustomValueValidatorName, out customValueValidatorCI)
					)
				{
					this._customValidator = (IXValueValidator)Activator.CreateInstance(customValueValidatorCI.ClassType);

					if (!_customValidator.IsDataTypeAllowed(this.ValueDataType))
					{
						var errMsg =
							string.Format(
								"[{0}/{1}/{2}] '{3}' is not a valid value data type for Custom Value Validator '{4}'",
								XConfiguration.ValueValidatorsSectionName, Name, "ValueDataType", ValueDataType.ToString(), CustomValueValidatorName
								);
						XConfiguration.AppendConfigurationError(ref exception, errMsg);
						return false;
					}
				}
			}

			return true;
		}

		/// <summary>
		/// The answer depends on the selected method. StringPattern accepts String and Character,
		/// and the length methods accept String only. The numeric methods accept the ten numeric
		/// types, the set methods accept those plus String and Character, and Custom defers to the
		/// custom validator.
		/// </summary>
		public bool IsDataTypeAllowed(XValueDataType valueDataType)
		{
			switch (_validationMethod)
			{
				case XValueValidationMethod.StringPattern:
					return valueDataType == XValueDataType.String || valueDataType == XValueDataType.Character;

				case XValueValidationMethod.StringLengthRange:
				case XValueValidationMethod.StringLengthGreaterThan:
				case XValueValidationMethod.StringLengthLessThan:
					return valueDataType == XValueDataType.String;

				case XValueValidationMethod.IntegerRange:
				case XValueValidationMethod.IntegerGreaterThan:
				case XValueValidationMethod.IntegerLessThan:
					return valueDataType == XValueDataType.Byte ||
						   valueDataType == XValueDataType.Int16 ||
						   valueDataType == XValueDataType.Int32 ||
						   valueDataType == XValueDataType.Int64 ||
						   valueDataType == XValueDataType.UInt16 ||
						   valueDataType == XValueDataType.UInt32 ||
						   valueDataType == XValueDataType.UInt64 ||
						   valueDataType == XValueDataType.Single ||
						   valueDataType == XValueDataType.Double ||
						   valueDataType == XValueDataType.Decimal;

				case XValueValidationMethod.MemberOfValueSet:
				case XValueValidationMethod.NotMemberOfValueSet:
					return valueDataType == XValueDataType.String ||
						   valueDataType == XValueDataType.Character ||
						   valueDataType == XValueDataType.Byte ||
						   valueDataType == XValueDataType.Int16 ||
						   valueDataType == XValueDataType.Int32 ||
						   valueDataType == XValueDataType.Int64 ||
						   valueDataType == XValueDataType.UInt16 ||
						   valueDataType == XValueDataType.UInt32 ||
						   valueDataType == XValueDataType.UInt64 ||
						   valueDataType == XValueDataType.Single ||
						   valueDataType == XValueDataType.Double ||
						   valueDataType == XValueDataType.Decimal;

				case XValueValidationMethod.Custom:
					if (_customValidator == null)
					{
						// Created with XActivator from the configured class type the first time it
						// is needed; later calls reuse the instance.
						_customValidator = (IXValueValidator)XActivator.CreateInstance(_customValidatorClassType, true);
					}
					return _customValidator.IsDataTypeAllowed(valueDataType);

				default:
					return false;
			}
		}

		/// <summary>
		/// Dispatches on ValidationMethod. The range methods compare with the typed fields filled
		/// by ValidateConfigurationItem, and while those fields are unset every bound is zero. The
		/// valueDataType argument reaches only a Custom validator; the built-in range checks use
		/// the configured ValueDataType.
		/// </summary>
		public bool ValidateValue(
			object value,
			XValueDataType valueDataType
			)
		{
			try
			{
				bool ret = false;

				switch (_validationMethod)
				{
					case XValueValidationMethod.Custom:
						if (_customValidator == null)
						{
							_customValidator = (IXValueValidator)XActivator.CreateInstance(_customValidatorClassType, true);
						}
						ret = _customValidator.ValidateValue(value, valueDataType);
						break;

					case XValueValidationMethod.StringLengthRange:
						// Compares the string's length with the bounds as int. With both flags
						// true both bounds are checked: with bounds 2 and 5 inclusive, "abc"
						// (length 3) passes and "abcdef" fails.
						ret = _IsInRange(true, true, (value as string).Length, (int)_int64RangeMin, (int)_int64RangeMax);
						break;

					case XValueValidationMethod.StringLengthGreaterThan:
						// _IsInRange takes the max flag first, so (false, true) checks only the
						// lower bound. With RangeMinimum 3 and IncludeMinInRange false, length 3
						// fails and length 4 passes.
						ret = _IsInRange(false, true, (value as string).Length, (int)_int64RangeMin, (int)_int64RangeMax);
						break;

					case XValueValidationMethod.StringLengthLessThan:
						// (true, false) checks only the upper bound: with RangeMaximum 10
						// inclusive, length 10 passes and 11 fails.
						ret = _IsInRange(true, false, (value as string).Length, (int)_int64RangeMin, (int)_int64RangeMax);
						break;

					case XValueValidationMethod.StringPattern:
						// For a non-string value, value as string yields null, and the pattern
						// matcher receives that null.
						ret = XStringPattern.MatchStringPattern(value as string, _stringPatternNames);
						break;

					case XValueValidationMethod.IntegerRange:
						ret = _ValidateValueUsingRange(true, true, value);
						break;

					case XValueValidationMethod.IntegerGreaterThan:
						// _ValidateValueUsingRange forwards its flags unchanged into _IsInRange's
						// max-first parameters. So (false, true) here ends up checking only the
						// lower bound, as in the string length case.
						ret = _ValidateValueUsingRange(false, true, value);
						break;

					case XValueValidationMethod.IntegerLessThan:
						// Likewise, (true, false) ends up checking only the upper bound.
						ret = _ValidateValueUsingRange(true, false, value);
						break;

					case XValueValidationMethod.MemberOfValueSet:
						ret = _ValidateValueUsingSet(value, true);
						break;

					case XValueValidationMethod.NotMemberOfValueSet:
						ret = _ValidateValueUsingSet(value, false);
						break;

					default:
						ret = false;
						break;
				}

				if (Negate)
				{
					ret = !ret;
				}

				return ret;
			}
			catch (Exception)
			{
				// An exception in any branch, such as reading Length on a null or non-string
				// value, returns false here without Negate being applied.
				return false;
			}
		}

		/// <summary>
		/// Compares the value's ToString text with each ValueSet entry, so the Int32 5 matches an
		/// entry "5". When memberOfSet is false, a hit yields false. A null value throws, and
		/// ValidateValue then returns false.
		/// </summary>
		private bool _ValidateValueUsingSet(
			object value,
			bool memberOfSet
			)
		{
			string strValue = value.ToString();
			var comparer = (_ignoreValueSetCase ? StringComparer.OrdinalIgnoreCase : StringComparer.Ordinal);
			return memberOfSet == _valueSet.Contains(strValue, comparer);
		}

		/// <summary>
		/// Converts value to the configured ValueDataType with Convert and compares it with the
		/// matching typed bounds. A value that cannot be converted, such as 300 for Byte, yields
		/// false. Data types without a case leave the result true.
		/// </summary>
		private bool _ValidateValueUsingRange(
			bool checkRangeMin,
			bool checkRangeMax,
			object value
			)
		{
			bool ret = true;
			try
			{
				switch (_valueDataType)
				{
					case XValueDataType.Byte:
						// Byte and the unsigned types keep their bounds in the UInt64 fields and
						// cast them down; the signed types do the same with the Int64 fields.
						ret = _IsInRange(checkRangeMin, checkRangeMax, Convert.ToByte(value), (byte)_uint64RangeMin, (byte)_uint64RangeMax);
						break;
					case XValueDataType.Int16:
						ret = _IsInRange(checkRangeMin, checkRangeMax, Convert.ToInt16(value), (Int16)_int64RangeMin, (Int16)_int64RangeMax);
						break;
					case XValueDataType.Int32:
						ret = _IsInRange(checkRangeMin, checkRangeMax, Convert.ToInt32(value), (Int32)_int64RangeMin, (Int32)_int64RangeMax);
						break;
					case XValueDataType.Int64:
						ret = _IsInRange(checkRangeMin, checkRangeMax, Convert.ToInt64(value), _int64RangeMin, _int64RangeMax);
						break;
					case XValueDataType.UInt16:
						ret = _IsInRange(checkRangeMin, checkRangeMax, Convert.ToUInt16(value), (UInt16)_uint64RangeMin, (UInt16)_uint64RangeMax);
						break;
					case XValueDataType.UInt32:
						ret = _IsInRange(checkRangeMin, checkRangeMax, Convert.ToUInt32(value), (UInt32)_uint64RangeMin, (UInt32)_uint64RangeMax);
						break;
					case XValueDataType.UInt64:
						ret = _IsInRange(checkRangeMin, checkRangeMax, Convert.ToUInt64(value), _uint64RangeMin, _uint64RangeMax);
						break;
					case XValueDataType.Single:
						// Single bounds are stored as double and cast back, which restores the
						// value Convert.ToSingle parsed, e.g. 0.1f.
						ret = _IsInRange(checkRangeMin, checkRangeMax, Convert.ToSingle(value), (Single)_doubleRangeMin, (Single)_doubleRangeMax);
						break;
					case XValueDataType.Double:
						ret = _IsInRange(checkRangeMin, checkRangeMax, Convert.ToDouble(value), _doubleRangeMin, _doubleRangeMax);
						break;
					case XValueDataType.Decimal:
						ret = _IsInRange(checkRangeMin, checkRangeMax, Convert.ToDecimal(value), _decimalRangeMin, _decimalRangeMax);
						break;
				}
			}
			catch (Exception)
			{
				ret = false;
			}

			return ret;
		}

		/// <summary>
		/// The first flag enables the upper-bound check and the second the lower-bound check; a
		/// bound that is not checked counts as met. Example: rangeMin 5, value 5, IncludeMinInRange
		/// false gives 5.CompareTo(5) = 0, which is not below 0, so the lower bound fails.
		/// </summary>
		private bool _IsInRange<T>(
			bool checkRangeMax,
			bool checkRangeMin,
			T value,
			T rangeMin,
			T rangeMax
			)
			where T : IComparable<T>
		{
			bool successLowerRange = true;
			bool successUpperRange = true;

			if (checkRangeMin)
			{
				if (_includeMinInRange)
				{
					successLowerRange = (rangeMin.CompareTo(value) <= 0);
				}
				else
				{
					successLowerRange = (rangeMin.CompareTo(value) < 0);
				}
			}

			if (checkRangeMax)
			{
				if (_includeMaxInRange)
				{
					successUpperRange = (value.CompareTo(rangeMax) <= 0);
				}
				else
				{
					successUpperRange = (value.CompareTo(rangeMax) < 0);
				}
			}

			return (successLowerRange && successUpperRange);
		}

		/// <summary>
		/// Typed copies of the bounds, written by _IsRangeValidForDataType. String and the signed
		/// types use the Int64 pair, Byte and the unsigned types the UInt64 pair, Single and Double
		/// the double pair, and Decimal its own pair. Only the bounds of the current method are
		/// written; the others keep their earlier or default values.
		/// </summary>
		private Int64 _int64RangeMin;
		private Int64 _int64RangeMax;
		private UInt64 _uint64RangeMin;
		private UInt64 _uint64RangeMax;
		private Decimal _decimalRangeMin;
		private Decimal _decimalRangeMax;
		private double _doubleRangeMin;
		private double _doubleRangeMax;

		/// <summary>
		/// Parses RangeMinimum and/or RangeMaximum as ValueDataType into the typed fields and
		/// appends an error for each failure. The minimum is parsed first because the maximum is
		/// compared with the stored minimum.
		/// </summary>
		private bool _IsRangeValidForDataType(
			bool checkRangeMin,
			bool checkRangeMax,
			ref XConfigurationException exception
			)
		{
			// Other methods have no bounds, so there is nothing to parse.
			if (this._validationMethod != XValueValidationMethod.IntegerRange &&
				this._validationMethod != XValueValidationMethod.IntegerGreaterThan &&
				this._validationMethod != XValueValidationMethod.IntegerLessThan &&
				this._validationMethod != XValueValidationMethod.StringLengthRange &&
				this._validationMethod != XValueValidationMethod.StringLengthGreaterThan &&
				this._validationMethod != XValueValidationMethod.StringLengthLessThan
				)
			{
				return true;
			}

			// A bound the caller does not need counts as valid without being parsed.
			bool successRangeMin = !checkRangeMin;
			if (!successRangeMin)
			{
				try
				{
					switch (this._valueDataType)
					{
						case XValueDataType.String:
							// A string length bound is parsed as Int32 and must be above zero, so
							// "0" or "-2" is rejected and "1" passes.
							this._int64RangeMin = Convert.ToInt32(_rangeMinimum);
							if (_int64RangeMin <= 0)
							{
								XConfiguration.AppendConfigurationError(
									ref exception,
									string.Format(
										"[{0}/{1}/{2}] Property value must be greater than zero when '{3}' is '{4}'",
										XConfiguration.ValueValidatorsSectionName, Name, "RangeMinimum", "ValueDataType", XValueDataType.String.ToString()
										)
									);
								successRangeMin = false;
							}
							else
							{
								successRangeMin = true;
							}
							break;

						case XValueDataType.Byte:
							_uint64RangeMin = Convert.ToByte(_rangeMinimum);
							successRangeMin = true;
							break;

						case XValueDataType.Int16:
							_int64RangeMin = Convert.ToInt16(_rangeMinimum);
							successRangeMin = true;
							break;

						case XValueDataType.Int32:
							_int64RangeMin = Convert.ToInt32(_rangeMinimum);
							successRangeMin = true;
							break;

						case XValueDataType.Int64:
							_int64RangeMin = Convert.ToInt64(_rangeMinimum);
							successRangeMin = true;
							break;

						case XValueDataType.UInt16:
							_uint64RangeMin = Convert.ToUInt16(_rangeMinimum);
							successRangeMin = true;
							break;

						case XValueDataType.UInt32:
							_uint64RangeMin = Convert.ToUInt32(_rangeMinimum);
							successRangeMin = true;
							break;

						case XValueDataType.UInt64:
							_uint64RangeMin = Convert.ToUInt64(_rangeMinimum);
							successRangeMin = true;
							break;

						case XValueDataType.Decimal:
							_decimalRangeMin = Convert.ToDecimal(_rangeMinimum, CultureInfo.InvariantCulture);
							successRangeMin = true;
							break;

						case XValueDataType.Single:
							_doubleRangeMin = Convert.ToSingle(_rangeMinimum, CultureInfo.InvariantCulture);
							successRangeMin = true;
							break;

						case XValueDataType.Double:
							_doubleRangeMin = Convert.ToDouble(_rangeMinimum, CultureInfo.InvariantCulture);
							successRangeMin = true;
							break;

						// Types such as Character or Boolean have no numeric form and are rejected
						// here.
						default:
							XConfiguration.AppendConfigurationError(
								ref exception,
								string.Format(
									"[{0}/{1}/{2}] Invalid property value '{3}'",
									XConfiguration.ValueValidatorsSectionName, Name, "ValueDataType", _valueDataType.ToString()
									)
								);
							successRangeMin = false;
							break;
					}
				}
				catch (FormatException)
				{
					// Text that passes the attribute pattern can still fail here, e.g. "1.5" for
					// Int32.
					XConfiguration.AppendConfigurationError(
						ref exception,
						string.Format(
							"[{0}/{1}/{2}] Property value not valid representation of ValueDataType '{3}'",
							XConfiguration.ValueValidatorsSectionName, Name, "RangeMinimum", _valueDataType.ToString()
							)
						);
					successRangeMin = false;
				}
				catch (OverflowException)
				{
					// Raised for values outside the type, e.g. "300" for Byte or "-1" for UInt16.
					XConfiguration.AppendConfigurationError(
						ref exception,
						string.Format(
							"[{0}/{1}/{2}] Converted property value is not valid for ValueDataType '{3}'",
							XConfiguration.ValueValidatorsSectionName, Name, "RangeMinimum", _valueDataType.ToString()
							)
						);
					successRangeMin = false;
				}
			}

			bool successRangeMax = !checkRangeMax;
			if (!successRangeMax)
			{
				try
				{
					switch (_valueDataType)
					{
						case XValueDataType.String:
							_int64RangeMax = Convert.ToInt32(_rangeMaximum);
							// The max check compares against the min field. The result counts only
							// when the min is also checked in this call.
							successRangeMax = (_int64RangeMin <= _int64RangeMax);
							break;

						case XValueDataType.Byte:
							_uint64RangeMax = Convert.ToByte(_rangeMaximum);
							// Example: for Byte, RangeMinimum 10 and RangeMaximum 5 give 10 <= 5,
							// which is false, and this is reported below when both bounds are
							// checked.
							successRangeMax = (_uint64RangeMin <= _uint64RangeMax);
							break;

						case XValueDataType.Int16:
							_int64RangeMax = Convert.ToInt16(_rangeMaximum);
							successRangeMax = (_int64RangeMin <= _int64RangeMax);
							break;

						case XValueDataType.Int32:
							_int64RangeMax = Convert.ToInt32(_rangeMaximum);
							successRangeMax = (_int64RangeMin <= _int64RangeMax);
							break;

						case XValueDataType.Int64:
							_int64RangeMax = Convert.ToInt64(_rangeMaximum);
							successRangeMax = (_int64RangeMin <= _int64RangeMax);
							break;

						case XValueDataType.UInt16:
							_uint64RangeMax = Convert.ToUInt16(_rangeMaximum);
							successRangeMax = (_uint64RangeMin <= _uint64RangeMax);
							break;

						case XValueDataType.UInt32:
							_uint64RangeMax = Convert.ToUInt32(_rangeMaximum);
							successRangeMax = (_uint64RangeMin <= _uint64RangeMax);
							break;

						case XValueDataType.UInt64:
							_uint64RangeMax = Convert.ToUInt64(_rangeMaximum);
							successRangeMax = (_uint64RangeMin <= _uint64RangeMax);
							break;

						case XValueDataType.Decimal:
							_decimalRangeMax = Convert.ToDecimal(_rangeMaximum, CultureInfo.InvariantCulture);
							successRangeMax = (_decimalRangeMin <= _decimalRangeMax);
							break;

						case XValueDataType.Single:
							_doubleRangeMax = Convert.ToSingle(_rangeMaximum, CultureInfo.InvariantCulture);
							successRangeMax = (_doubleRangeMin <= _doubleRangeMax);
							break;

						case XValueDataType.Double:
							_doubleRangeMax = Convert.ToDouble(_rangeMaximum, CultureInfo.InvariantCulture);
							successRangeMax = (_doubleRangeMin <= _doubleRangeMax);
							break;
					}

					// The parse above still ran, so a malformed or out-of-range maximum is
					// reported by the catch blocks even though the comparison is dropped.
					if (!checkRangeMin)
					{
						successRangeMax = true;
					}

					// An error is reported only when both bounds are checked. For a less-than
					// method, the maximum is not compared with the minimum.
					if (checkRangeMin && !successRangeMax)
					{
						XConfiguration.AppendConfigurationError(
							ref exception,
							string.Format(
								"[{0}/{1}/{2}] Property value must be less than or equal to RangeMaximum",
								XConfiguration.ValueValidatorsSectionName, Name, "RangeMinimum"
								)
							);
					}
				}
				catch (FormatException)
				{
					XConfiguration.AppendConfigurationError(
						ref exception,
						string.Format(
							"[{0}/{1}/{2}] Property value not valid representation of ValueDataType '{3}'",
							XConfiguration.ValueValidatorsSectionName, Name, "RangeMaximum", _valueDataType.ToString()
							)
						);
					successRangeMax = false;
				}
				catch (OverflowException)
				{
					XConfiguration.AppendConfigurationError(
						ref exception,
						string.Format(
							"[{0}/{1}/{2}] Converted property value is not valid for ValueDataType '{3}'",
							XConfiguration.ValueValidatorsSectionName, Name, "RangeMaximum", _valueDataType.ToString()
							)
						);
					successRangeMax = false;
				}
			}

			// Both results must hold; a bound the method does not use passes through as true.
			return successRangeMin && successRangeMax;
		}
	}
}
