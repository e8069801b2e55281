using System;
using System.Collections.Generic;
using System.Linq;

namespace BrisaLio.Core.Configuration
{
    /// <summary>Parses true/false (also yes/no, 1/0, any case); blank reads as false.</summary>
    public sealed class XBooleanValueParser : XConfigurationPropertyValueParser
    {
        public override bool ParseValue(out object parsedPropertyValue, XConfigurationPropertyDescriptor configurationPropertyDescriptor,
            XConfigurationDirectiveTokens configurationDirectiveTokens, XSpecialConfigurationSections specialSections,
            IXConfigurationEncryptionProvider encryptionProvider, IDictionary<Type, XConfigurationPropertyValueParser> propertyValueParsers,
            ref XConfigurationException exception)
        {
            string value = configurationPropertyDescriptor.UnparsedValue;
            string error;
            if (!ResolvePropertyValue(ref value, false, configurationPropertyDescriptor.ConfigurationPropertyAttribute.ValidDirectives,
                configurationDirectiveTokens, specialSections, encryptionProvider, XConfiguration.DefaultListDelimiter, out error))
            {
                XConfiguration.AppendConfigurationError(ref exception,
                    $"[{configurationPropertyDescriptor.XmlSectionName}/{configurationPropertyDescriptor.XmlSectionElementName}/{configurationPropertyDescriptor.PropertyName}] Error resolving property value ({error})");
                parsedPropertyValue = null;
                return false;
            }
            if (string.IsNullOrWhiteSpace(value) || IsTrue(value) || IsFalse(value))
            {
                parsedPropertyValue = IsTrue(value);
                return true;
            }
            XConfiguration.AppendConfigurationError(ref exception,
                $"[{configurationPropertyDescriptor.XmlSectionName}/{configurationPropertyDescriptor.XmlSectionElementName}/" +
                $"{(configurationPropertyDescriptor.IsParameter ? "Parameter:" + configurationPropertyDescriptor.PropertyName : configurationPropertyDescriptor.PropertyName)}]" +
                $" Boolean value string '{value}' is not valid");
            parsedPropertyValue = null;
            return false;
        }
    }

    /// <summary>
    /// Parses one child item written as name-value pairs ("Name:=a|ClassName:=B|X:=1"); ClassName
    /// picks the class from the xConfigurationItemClasses section, else the property's type is used.
    /// </summary>
    public sealed class XConfigurationItemValueParser : XConfigurationPropertyValueParser
    {
        public override bool ParseValue(out object parsedPropertyValue, XConfigurationPropertyDescriptor configurationPropertyDescriptor,
            XConfigurationDirectiveTokens configurationDirectiveTokens, XSpecialConfigurationSections specialSections,
            IXConfigurationEncryptionProvider encryptionProvider, IDictionary<Type, XConfigurationPropertyValueParser> propertyValueParsers,
            ref XConfigurationException exception)
        {
            parsedPropertyValue = null;
            var descriptor = configurationPropertyDescriptor;
            if (string.IsNullOrWhiteSpace(descriptor.UnparsedValue))
                return true;
            Dictionary<string, string> namedValues;
            if (!ResolvePropertyValuePairs(descriptor.XmlSectionName, descriptor.XmlSectionElementName, descriptor.PropertyName,
                descriptor.UnparsedValue, descriptor.ConfigurationPropertyAttribute.SetDelimiter, descriptor.ConfigurationPropertyAttribute.PairDelimiter,
                configurationDirectiveTokens, specialSections, encryptionProvider, out namedValues, ref exception))
                return false;
            Type classType;
            if (!TryGetItemClass(descriptor, descriptor.PropertyInfo.PropertyType, namedValues, specialSections, out classType, ref exception))
                return false;
            if (!namedValues.ContainsKey(XConfiguration.NameAttrName))
                namedValues[XConfiguration.NameAttrName] = descriptor.PropertyName;
            var item = XConfigurationItemClassFactory.CreateChildItem(classType, namedValues, descriptor.XmlSectionName,
                descriptor.XmlSectionElementName, descriptor.PropertyName, configurationDirectiveTokens, specialSections, encryptionProvider,
                propertyValueParsers, ref exception);
            if (!item.ValidateConfigurationItem(descriptor.XmlSectionName, ref exception))
                return false;
            parsedPropertyValue = item;
            return true;
        }

        internal static bool TryGetItemClass(XConfigurationPropertyDescriptor descriptor, Type declaredType, Dictionary<string, string> namedValues,
            XSpecialConfigurationSections specialSections, out Type classType, ref XConfigurationException exception)
        {
            classType = declaredType;
            string className;
            if (!namedValues.TryGetValue(XConfiguration.ClassNameAttrName, out className) || string.IsNullOrWhiteSpace(className))
            {
                if (!declaredType.IsAbstract)
                    return true;
                XConfiguration.AppendConfigurationError(ref exception,
                    $"[{descriptor.XmlSectionName}/{descriptor.XmlSectionElementName}/{descriptor.PropertyName}] Missing required property '{XConfiguration.ClassNameAttrName}'.");
                return false;
            }
            namedValues.Remove(XConfiguration.ClassNameAttrName);
            XConfigurationItemSection classes;
            XConfigurationItemClassConfigurationItem classItem = null;
            if (specialSections.TryGetSection(XConfiguration.ConfigurationItemClassesSectionName, out classes))
                classes.Find(className, out classItem);
            if (classItem == null)
            {
                XConfiguration.AppendConfigurationError(ref exception,
                    $"[{descriptor.XmlSectionName}/{descriptor.XmlSectionElementName}/{descriptor.PropertyName}] ClassName '{className}' not found in {XConfiguration.ConfigurationItemClassesSectionName} section");
                return false;
            }
            classType = classItem.ClassType;
            return true;
        }
    }

    /// <summary>
    /// Parses an XConfigurationDictionary&lt;T&gt; written as a delimited list of
    /// "key:=value" pairs; each value is parsed with the parser of T.
    /// </summary>
    public sealed class XConfigurationDictionaryValueParser : XConfigurationPropertyValueParser
    {
        public override bool ParseValue(out object parsedPropertyValue, XConfigurationPropertyDescriptor configurationPropertyDescriptor,
            XConfigurationDirectiveTokens configurationDirectiveTokens, XSpecialConfigurationSections specialSections,
            IXConfigurationEncryptionProvider encryptionProvider, IDictionary<Type, XConfigurationPropertyValueParser> propertyValueParsers,
            ref XConfigurationException exception)
        {
            var descriptor = configurationPropertyDescriptor;
            var dictionaryType = descriptor.PropertyInfo.PropertyType;
            var dictionary = XActivator.CreateInstance(dictionaryType, true);
            var valueType = dictionaryType.GenericTypeArguments[0];
            var add = dictionaryType.GetMethod("AddReflective", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            parsedPropertyValue = dictionary;
            if (string.IsNullOrWhiteSpace(descriptor.UnparsedValue))
                return true;
            Dictionary<string, string> pairs;
            if (!ResolvePropertyValuePairs(descriptor.XmlSectionName, descriptor.XmlSectionElementName, descriptor.PropertyName,
                descriptor.UnparsedValue, descriptor.ConfigurationPropertyAttribute.ListDelimiter, descriptor.ConfigurationPropertyAttribute.PairDelimiter,
                configurationDirectiveTokens, specialSections, encryptionProvider, out pairs, ref exception))
            {
                parsedPropertyValue = null;
                return false;
            }
            var parserType = XConfigurationItemClassFactory.GetKnownPropertyValueParserType(valueType);
            if (!propertyValueParsers.ContainsKey(parserType))
                propertyValueParsers[parserType] = (XConfigurationPropertyValueParser)XActivator.CreateInstance(parserType, true);
            bool result = true;
            foreach (var pair in pairs)
            {
                object value;
                var valueDescriptor = new XConfigurationPropertyDescriptor(descriptor.XmlSectionName, descriptor.XmlSectionElementName,
                    pair.Value, descriptor.ConfigurationPropertyAttribute, new ValuePropertyInfo(descriptor.PropertyInfo, valueType), pair.Key);
                if (!propertyValueParsers[parserType].ParseValue(out value, valueDescriptor, configurationDirectiveTokens, specialSections,
                    encryptionProvider, propertyValueParsers, ref exception))
                {
                    result = false;
                    continue;
                }
                add.Invoke(dictionary, new[] { pair.Key, value });
            }
            if (!result)
                parsedPropertyValue = null;
            return result;
        }

        /// <summary>The dictionary property seen with its value type, so the value parsers parse T.</summary>
        private sealed class ValuePropertyInfo : System.Reflection.PropertyInfo
        {
            private readonly System.Reflection.PropertyInfo _inner;
            private readonly Type _type;
            public ValuePropertyInfo(System.Reflection.PropertyInfo inner, Type type) { _inner = inner; _type = type; }
            public override Type PropertyType => _type;
            public override string Name => _inner.Name;
            public override Type DeclaringType => _inner.DeclaringType;
            public override Type ReflectedType => _inner.ReflectedType;
            public override System.Reflection.PropertyAttributes Attributes => _inner.Attributes;
            public override bool CanRead => _inner.CanRead;
            public override bool CanWrite => _inner.CanWrite;
            public override System.Reflection.MethodInfo[] GetAccessors(bool nonPublic) => _inner.GetAccessors(nonPublic);
            public override System.Reflection.MethodInfo GetGetMethod(bool nonPublic) => _inner.GetGetMethod(nonPublic);
            public override System.Reflection.MethodInfo GetSetMethod(bool nonPublic) => _inner.GetSetMethod(nonPublic);
            public override System.Reflection.ParameterInfo[] GetIndexParameters() => _inner.GetIndexParameters();
            public override object GetValue(object obj, System.Reflection.BindingFlags invokeAttr, System.Reflection.Binder binder, object[] index, System.Globalization.CultureInfo culture) => _inner.GetValue(obj, invokeAttr, binder, index, culture);
            public override void SetValue(object obj, object value, System.Reflection.BindingFlags invokeAttr, System.Reflection.Binder binder, object[] index, System.Globalization.CultureInfo culture) => _inner.SetValue(obj, value, invokeAttr, binder, index, culture);
            public override object[] GetCustomAttributes(bool inherit) => _inner.GetCustomAttributes(inherit);
            public override object[] GetCustomAttributes(Type attributeType, bool inherit) => _inner.GetCustomAttributes(attributeType, inherit);
            public override bool IsDefined(Type attributeType, bool inherit) => _inner.IsDefined(attributeType, inherit);
        }
    }

    /// <summary>Parses a delimited list of "Type:value" constructor arguments into an XConfiguredObjectList.</summary>
    public sealed class XConfiguredObjectListValueParser : XConfigurationPropertyValueParser
    {
        public override bool ParseValue(out object parsedPropertyValue, XConfigurationPropertyDescriptor configurationPropertyDescriptor,
            XConfigurationDirectiveTokens configurationDirectiveTokens, XSpecialConfigurationSections specialSections,
            IXConfigurationEncryptionProvider encryptionProvider, IDictionary<Type, XConfigurationPropertyValueParser> propertyValueParsers,
            ref XConfigurationException exception)
        {
            var descriptor = configurationPropertyDescriptor;
            var list = new XConfiguredObjectList();
            parsedPropertyValue = list;
            if (string.IsNullOrWhiteSpace(descriptor.UnparsedValue))
                return true;
            foreach (string element in descriptor.UnparsedValue.Split(new[] { descriptor.ConfigurationPropertyAttribute.ListDelimiter }, StringSplitOptions.RemoveEmptyEntries))
            {
                object configuredObject;
                if (exception == null)
                    exception = new XConfigurationException(XConfiguration.DefaultConfigurationExceptionMessage);
                if (!XConfiguredObjectValueParser.ParseObjectValuePair(out configuredObject, element.Trim(), descriptor.XmlSectionName,
                    descriptor.XmlSectionElementName, descriptor.PropertyName, descriptor.ConfigurationPropertyAttribute.ObjectValuePairDelimiter, ref exception))
                {
                    parsedPropertyValue = null;
                    return false;
                }
                list.Add((XConfiguredObject)configuredObject);
            }
            if (exception != null && exception.Errors.Count == 0)
                exception = null;
            return true;
        }
    }
}
