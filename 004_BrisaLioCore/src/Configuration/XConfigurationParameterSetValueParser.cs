/* XConfigurationParameterSetValueParser.cs
 * 
 *  This module contains the implementation of the parser that parses non-scalar configuration values that are
 *  defined using the type XConfigurationParameterSet.
 *  
 *  The parser takes a specially formatted string as its input and builds an instance of a class that derives from
 *  XConfigurationParameterSet that it finds in the Parameters section of the configuration instance it is parsing.
 *  
 *  Property members in classes that derive from XConfigurationParameterSet are decorated with XConfigurationPropertyAttribute
 *  that describes formatting and semantic declarations for the property member.
 *
 */

using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;

using BrisaLio.Core.Strings;

namespace BrisaLio.Core.Configuration
{
  /// <summary>
  /// Turns a delimited name/value string into a typed parameter-set object, chosen by name from the
  /// Parameters special section, and sets its private fields from the individually parsed values.
  /// </summary>
  public sealed class XConfigurationParameterSetValueParser : XConfigurationPropertyValueParser
  {
    /// <summary>
    /// Errors are accumulated into exception rather than thrown, so one call can report several
    /// problems. On most failures parsedPropertyValue still holds an object (the generic set or the
    /// partly filled instance); it is null only when the raw string cannot be split.
    /// </summary>
    public override bool ParseValue(out object parsedPropertyValue, 
                                    XConfigurationPropertyDescriptor configurationPropertyDescriptor,
                                    XConfigurationDirectiveTokens configurationDirectiveTokens,
                                    XSpecialConfigurationSections specialSections, IXConfigurationEncryptionProvider encryptionProvider,
                                    IDictionary<Type, XConfigurationPropertyValueParser> propertyValueParsers, ref XConfigurationException exception)
    {
      // Starts true and is cleared by per-parameter failures. The loop keeps going so that later
      // parameters are still reported.
      bool returnValue = true;
      XConfigurationParameterSet configurationParameterSet = null;

      try
      {
        // The first pass splits the raw string into a generic name/value set, using the set and
        // pair delimiters declared on the owning property's attribute.
        configurationParameterSet = 
          new XConfigurationParameterSet(configurationPropertyDescriptor.UnparsedValue, configurationDirectiveTokens,
                                         specialSections, encryptionProvider, 
                                         configurationPropertyDescriptor.ConfigurationPropertyAttribute.SetDelimiter,
                                         configurationPropertyDescriptor.ConfigurationPropertyAttribute.PairDelimiter);
      }
      catch (Exception exc)
      {
        // The splitter reports bad input by throwing. That is turned into a configuration error
        // with the section/element/property path as a prefix.
        XConfiguration.AppendConfigurationError(ref exception, String.Format("[{0}/{1}/{2}], Exception thrown while parsing property ({3})",
                                                configurationPropertyDescriptor.XmlSectionName, configurationPropertyDescriptor.XmlSectionElementName,
                                                configurationPropertyDescriptor.PropertyName, exc.ToString()));
        parsedPropertyValue = null;
        return false;
      }

      XConfigurationParameter parametersClassNameParameter;

      // The parameter named by ParametersNameParameterName selects which registered parameter
      // class to build. If it is absent, DefaultParametersName is used, so a string without it
      // still resolves to the default class.
      if (!configurationParameterSet.TryGetValue(XConfiguration.ParametersNameParameterName, out parametersClassNameParameter))
      {
        parametersClassNameParameter = new XConfigurationParameter(XConfiguration.ParametersNameParameterName,
                                                                   XConfiguration.DefaultParametersName);
      }

      XConfigurationItemSection configurationItemSection;

      // Without the Parameters section the target class cannot be found. The caller gets back the
      // untyped set it already parsed, together with false.
      if (!specialSections.TryGetSection(XConfiguration.ParametersSectionName, out configurationItemSection))
      {
        XConfiguration.AppendConfigurationError(ref exception, String.Format("[{0}/{1}/{2}] Section not found ({3})",
                                                configurationPropertyDescriptor.XmlSectionName, configurationPropertyDescriptor.XmlSectionElementName,
                                                configurationPropertyDescriptor.PropertyName, XConfiguration.ParametersSectionName));
        parsedPropertyValue = configurationParameterSet;
        return false;
      }

      XParametersConfigurationItem configurationItem;

      // The class name is matched against the items of the Parameters section, and each item
      // carries the concrete ClassType to instantiate.
      if (!configurationItemSection.Find<XParametersConfigurationItem>(parametersClassNameParameter.Value, out configurationItem))
      {
        XConfiguration.AppendConfigurationError(ref exception, String.Format("[{0}/{1}/{2}] Section '{3}' does not contain item '{4}'",
                                                configurationPropertyDescriptor.XmlSectionName, configurationPropertyDescriptor.XmlSectionElementName, 
                                                configurationPropertyDescriptor.PropertyName, XConfiguration.ParametersSectionName, parametersClassNameParameter.Value));
        parsedPropertyValue = configurationParameterSet;
        return false;
      }

      // The instance is created from the item's ClassType and given the class name and both
      // delimiters, so it records the format it was parsed from.
      XConfigurationParameterSet parameterSetInstance = (XConfigurationParameterSet)XActivator.CreateInstance(configurationItem.ClassType, true);
      parameterSetInstance.SetParametersClassName(parametersClassNameParameter.Value);
      parameterSetInstance.SetParameterSetDelimiter(configurationPropertyDescriptor.ConfigurationPropertyAttribute.SetDelimiter);
      parameterSetInstance.SetParameterPairDelimiter(configurationPropertyDescriptor.ConfigurationPropertyAttribute.PairDelimiter);

      // Every key except the class-name key begins as unknown. Keys are removed as they match
      // attributed properties below, and whatever is left is reported at the end.
      List<String> unknownParameters = new List<String>();

      foreach (KeyValuePair<String, XConfigurationParameter> pair in configurationParameterSet)
      {
        if (pair.Key != XConfiguration.ParametersNameParameterName)
          unknownParameters.Add(pair.Key);
      }

      // The class-name parameter is stored first, including when it came from the default rather
      // than the input.
      parameterSetInstance.AddParameter(parametersClassNameParameter);

      // GetProperties() with no flags returns only public properties. Non-public properties are
      // never matched to parameters, even when they carry the attribute.
      PropertyInfo[] parameterProperties = configurationItem.ClassType.GetProperties();

      foreach (PropertyInfo parameterProperty in parameterProperties)
      {
        XConfigurationPropertyAttribute attribute = null;
        object [] customAttributes = parameterProperty.GetCustomAttributes(true);

        // Only the first XConfigurationPropertyAttribute found is used. Properties without one are
        // ignored, and a key with the same name stays in the unknown list.
        foreach (object customAttribute in customAttributes)
        {
          attribute = customAttribute as XConfigurationPropertyAttribute;

          if (attribute != null)
            break;
        }

        if (attribute != null)
        {
          String parameterName = parameterProperty.Name;
          XConfigurationParameter parsedParameter;
          String parameterValue;

          // Parameter names are matched to property names exactly as TryGetValue on the parsed set
          // compares them.
          if (!configurationParameterSet.TryGetValue(parameterName, out parsedParameter))
          {
            if (attribute.IsRequired)
            {
              XConfiguration.AppendConfigurationError(ref exception, String.Format("[{0}/{1}/{2}] Missing required parameter '{3}'",
                                                      configurationPropertyDescriptor.XmlSectionName, configurationPropertyDescriptor.XmlSectionElementName,
                                                      configurationPropertyDescriptor.PropertyName, parameterName));
              continue;
            }
            else
            {
              // An optional parameter with no default is skipped entirely, so its backing field
              // keeps whatever value the instance was constructed with.
              if (attribute.DefaultValue != null)
                parameterValue = attribute.DefaultValue;
              else
                continue;
            }
          }
          else
          {
            // Removing the key here is what keeps a matched parameter out of the final
            // unknown-parameters error.
            unknownParameters.Remove(parameterName);
            parameterValue = parsedParameter.Value;
          }

          // ResolvePropertyValue may rewrite parameterValue in place, and the rewritten text is
          // what later parsing and the stored parameter use.
          if (!ResolvePropertyValue(ref parameterValue, attribute.IsRequired, attribute.ValidDirectives, configurationDirectiveTokens, specialSections,
                                    encryptionProvider, attribute.ListDelimiter, out String propertyParsingError))
          {
            // A resolution failure is only an error for required parameters. An optional one
            // continues with parameterValue as left by the call.
            if (attribute.IsRequired)
            {
              XConfiguration.AppendConfigurationError(ref exception, String.Format("[{0}/{1}/{2}/Parameter:{3}] Error resolving parameter set ({4})",
                                                      configurationPropertyDescriptor.XmlSectionName, configurationPropertyDescriptor.XmlSectionElementName,
                                                      configurationPropertyDescriptor.PropertyName, parameterName, propertyParsingError));
              returnValue = false;
              continue;
            }
          }

          object parsedValue = null;

          // Booleans are converted directly with IsTrue and never go through a per-type parser.
          if (parameterProperty.PropertyType == typeof(bool))
          {
            parsedValue = IsTrue(parameterValue, true);
          }
          else
          {
            if (parameterProperty.PropertyType == typeof(XConfigurationValueList))
            {
              // A value list gets an extra resolution step over its delimited items. It then still
              // passes through the regular parser below.
              if (!XConfigurationValueList.ResolveValueList(ref parameterValue, attribute.ValidDirectives, configurationDirectiveTokens, specialSections, encryptionProvider,
                                                             attribute.ListDelimiter, out propertyParsingError))
              {
                XConfiguration.AppendConfigurationError(ref exception, String.Format("[{0}/{1}/{2}] Error resolving value '{3}' of parameter '{4}' ({5})",
                                                        configurationPropertyDescriptor.XmlSectionName, configurationPropertyDescriptor.XmlSectionElementName,
                                                        parameterProperty.Name, parameterValue, parameterName, propertyParsingError));
                returnValue = false;
                continue;
              }
            }

            // A nested descriptor that reuses the outer section and element names lets the
            // per-type parser prefix its errors with the same path.
            XConfigurationPropertyDescriptor parameterDescriptor = new XConfigurationPropertyDescriptor(configurationPropertyDescriptor.XmlSectionName,
                                                                                                      configurationPropertyDescriptor.XmlSectionElementName,
                                                                                                      parameterValue, attribute, 
                                                                                                      parameterProperty, parameterName);

            // An explicit parser type on the attribute takes precedence. Otherwise the factory
            // supplies the parser known for the property's type.
            Type propertyValueParserType = attribute.PropertyParserType;
            if (propertyValueParserType == null)
              propertyValueParserType = XConfigurationItemClassFactory.GetKnownPropertyValueParserType(parameterProperty.PropertyType);

            // Parser instances are created once per type and cached in the shared dictionary. The
            // same dictionary is passed into the nested ParseValue, so recursive parameter sets
            // reuse and add to it.
            if (!propertyValueParsers.ContainsKey(propertyValueParserType))
              propertyValueParsers[propertyValueParserType] = (XConfigurationPropertyValueParser)XActivator.CreateInstance(propertyValueParserType, true);

            // The nested parser receives the same exception reference, so any errors it records
            // are added to this call's list.
            bool resolvedValue = propertyValueParsers[propertyValueParserType].ParseValue(out parsedValue, parameterDescriptor,
                                                                                     configurationDirectiveTokens, specialSections, encryptionProvider, propertyValueParsers,
                                                                                     ref exception);
            if (!resolvedValue)
            {
              returnValue = false;
              continue;
            }
          }

          // The resolved string is kept alongside the typed field value, so the instance holds the
          // text form of each accepted parameter.
          parameterSetInstance.AddParameter(new XConfigurationParameter(parameterName, parameterValue));

          // Values are written to a backing field rather than through the property, which lets
          // properties without a setter still be filled.
          String propertyTargetFieldName = _GetPrivateFieldName(attribute, parameterProperty);

          if (!_SetPrivateFieldValue(parameterSetInstance, propertyTargetFieldName, parsedValue, ref exception))
            returnValue = false;
        }
      }

      parsedPropertyValue = parameterSetInstance;

      // Unknown keys make the call fail even when every known parameter parsed. The typed instance
      // is still returned to the caller.
      if (unknownParameters.Count > 0)
      {
        StringBuilder unknownParameterList = new StringBuilder();

        foreach (String unknownParameter in unknownParameters)
          unknownParameterList.AppendField(XConfiguration.DefaultListDelimiter, unknownParameter);

        // The wording changes with the count. For example, two leftovers 'a' and 'b' on class Foo
        // give "Parameters 'a<delim>b' are not properties of 'Foo'", while a single one gives
        // "Parameter 'a' is not a property of 'Foo'".
        String parsedError = String.Format("[{0}/{1}/{2}] Parameter{3} '{4}' {5} of '{6}'",
                                           configurationPropertyDescriptor.XmlSectionName, configurationPropertyDescriptor.XmlSectionElementName,
                                           configurationPropertyDescriptor.PropertyName, unknownParameters.Count > 1 ? "s" : "", 
                                           unknownParameterList.ToString(), unknownParameters.Count > 1 ? "are not properties" : "is not a property",
                                           configurationItem.ClassType.Name);
        XConfiguration.AppendConfigurationError(ref exception, parsedError);
        parsedPropertyValue = parameterSetInstance;
        return false;
      }

      return returnValue;
    }

    /// <summary>
    /// Returns the field that backs a parameter property: the attribute's PrivateFieldName trimmed,
    /// or else a name derived from the property name.
    /// </summary>
    private String _GetPrivateFieldName(XConfigurationPropertyAttribute configurationPropertyAttribute, PropertyInfo propertyInfo)
    {
      String propertyTargetFieldName = configurationPropertyAttribute.PrivateFieldName;

      if (!String.IsNullOrEmpty(propertyTargetFieldName))
        return propertyTargetFieldName.Trim();
      else
      {
        String propertyName = propertyInfo.Name;
        // The first character keeps its case, so this equals "_" plus the full name. For example,
        // property Timeout maps to field _Timeout.
        return propertyTargetFieldName = "_" + propertyName[0].ToString() + propertyName.Substring(1);
      }
    }

    private bool _SetPrivateFieldValue(XConfigurationParameterSet configurationParameterSet, String privateFieldName, object value, ref XConfigurationException exception)
    {
      // Type.GetField with NonPublic does not return private fields declared on base classes. The
      // loop therefore walks from the runtime type up through each base type below Object and uses
      // the first match, the most derived one.
      for (Type type = configurationParameterSet.GetType(); type != typeof(Object); type = type.BaseType)
      {
        FieldInfo fieldInfo = type.GetField(privateFieldName, BindingFlags.NonPublic | BindingFlags.Instance);

        if (fieldInfo != null)
        {
          fieldInfo.SetValue(configurationParameterSet, value);
          return true;
        }
      }

      // Reached only when no class in the hierarchy declares a non-public instance field with that
      // exact name.
      XConfiguration.AppendConfigurationError(ref exception, String.Format("Private Field '{0}' was not found in the Parameters type '{1}'",
                                              privateFieldName, configurationParameterSet.GetType().Name));
      return false;
    }
  }
}
