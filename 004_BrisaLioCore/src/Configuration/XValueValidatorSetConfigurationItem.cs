/*
 * Groups value validators by name with an Or or And operator. It checks that every name resolves
 * to a value validator and that all of them share one ValueDataType.
 */
using System;

namespace BrisaLio.Core.Configuration
{
	[Serializable]
	public sealed class XValueValidatorSetConfigurationItem : XConfigurationItem
	{
		private XConfigurationList<string> _valueValidatorNames;
		/// <summary>
		/// Each name must start with a letter, e.g. "Zip.Code5"; ValidateReferences resolves the
		/// names in the value validators section.
		/// </summary>
		[XConfigurationProperty(
			@"XValueValidatorSetConfigurationItem.ValueValidatorNames",
			false, 
			ValidationRegexString = @"^[A-Za-z]+[A-Za-z\d\.\-_]*$",
			PickListValues = "@dfxValueValidators",
			IsMultivaluePickList = true
			)]
		public XConfigurationList<string> ValueValidatorNames
		{
			get
			{
				return _valueValidatorNames;
			}
		}

		private XValidatorSetOperator _validationOperator;
		[XConfigurationProperty(
			"", false,
			ValidationRegexString = @"^Or$|^And$",
			DefaultValue = "Or",
			PickListValues = "Or,And"
			)]
		public XValidatorSetOperator ValidationOperator
		{
			get
			{
				return _validationOperator;
			}
		}

		public override bool ValidateReferences(
			string sectionName,
			System.Collections.Generic.Dictionary<string, object> sections,
			ref XConfigurationException exception
			)
		{
			bool success = true;

			// The helper's result is kept, and the loop below still runs, so the data-type rule is
			// checked as well.
			if (!XConfigurationItem.ValidateReferencesHelper(
				sectionName, Name, "ValueValidatorNames",
				ValueValidatorNames,
				XConfiguration.ValueValidatorsSectionName, sections, ref exception
				)
				)
			{
				success = false;
			}

			// Undefined marks that no validator has been seen yet. The first resolved validator
			// sets the type, e.g. Int32, and a later String one ends the loop with an error.
			XValueDataType l_dataType = XValueDataType.Undefined;
			foreach (var valueValidatorName in ValueValidatorNames)
			{
				XConfigurationItemSection valueValidatorsSection;
				XConfigurationItem.TryGetConfigurationSection(sections, XConfiguration.ValueValidatorsSectionName, out valueValidatorsSection);
				XValueValidatorConfigurationItem valueValidatorCI;
				// An unresolved name leaves valueValidatorCI null; it is skipped here.
				XConfigurationItem.TryGetConfigurationItem(valueValidatorsSection, valueValidatorName, out valueValidatorCI);
				if (valueValidatorCI == null)
				{
					success = false;
					continue;
				}

				if (l_dataType == XValueDataType.Undefined)
				{
					l_dataType = valueValidatorCI.ValueDataType;
				}
				else if (l_dataType != valueValidatorCI.ValueDataType)
				{
					var errMsg =
						string.Format(
							"[{0}/{1}/{2}] All referenced Value Validators must be of the same ValueDataType",
							XConfiguration.ValueValidatorSetsSectionName, Name, "ValueValidatorNames"
							);
					XConfiguration.AppendConfigurationError(ref exception, errMsg);
					success = false;
					break;
				}
			}

			return success;
		}
	}
}
