/*
 * Parses a property holding several parameter sets. The unparsed value is split on ListDelimiter,
 * each piece is parsed by one XConfigurationParameterSetValueParser, and the successful results
 * are wrapped in an XConfigurationParameterSetList.
 */
using System;
using System.Collections.Generic;

namespace BrisaLio.Core.Configuration
{
    public sealed class XConfigurationParameterSetListValueParser : XConfigurationPropertyValueParser
    {
        public override sealed bool ParseValue(out object parsedPropertyValue,
            XConfigurationPropertyDescriptor configurationPropertyDescriptor,
            XConfigurationDirectiveTokens configurationDirectiveTokens, XSpecialConfigurationSections specialSections,
            IXConfigurationEncryptionProvider encryptionProvider,
            IDictionary<Type, XConfigurationPropertyValueParser> propertyValueParsers, ref XConfigurationException exception)
        {
            bool parseSucceeded = true;

            var unparsedValue = configurationPropertyDescriptor.UnparsedValue;
            // Null, empty or whitespace-only input gives an empty list and success.
            if (string.IsNullOrWhiteSpace(unparsedValue))
            {
                parsedPropertyValue = new XConfigurationParameterSetList();
                return true;
            }

            var listDelimiter = configurationPropertyDescriptor.ConfigurationPropertyAttribute.ListDelimiter;
            var unparsedValuePairs = unparsedValue.Split(new[] { listDelimiter }, StringSplitOptions.RemoveEmptyEntries);

            XConfigurationPropertyValueParser valueParameterSetParser;
            // The parameter-set parser is kept in the shared dictionary under its own parser type
            // as the key, so it is created once and reused by later calls that pass the same
            // dictionary.
            if (!propertyValueParsers.TryGetValue(typeof(XConfigurationParameterSetValueParser), out valueParameterSetParser))
            {
                valueParameterSetParser = new XConfigurationParameterSetValueParser();
                propertyValueParsers.Add(typeof(XConfigurationParameterSetValueParser), valueParameterSetParser);
            }

            var parsedParameterSets = new List<XConfigurationParameterSet>();
            var originalUnparsedValue = configurationPropertyDescriptor.UnparsedValue;

            foreach (var unparsedParameterSet in unparsedValuePairs)
            {
                // The same descriptor is reused for every piece by swapping its UnparsedValue,
                // because the inner parser reads its input from the descriptor. The original value
                // is put back after the loop so the caller sees it unchanged.
                configurationPropertyDescriptor.UnparsedValue = unparsedParameterSet;
                object parsedParameterSetObj;
                // Errors from each failing piece accumulate in exception, and the loop continues
                // with the next piece.
                if (valueParameterSetParser.ParseValue(out parsedParameterSetObj, configurationPropertyDescriptor, 
                    configurationDirectiveTokens, specialSections, encryptionProvider, propertyValueParsers, ref exception))
                    parsedParameterSets.Add((XConfigurationParameterSet)parsedParameterSetObj);
                else
                    parseSucceeded = false;
            }

            // Restore the original unparsed value
            configurationPropertyDescriptor.UnparsedValue = originalUnparsedValue;

            // A single failed piece makes the out value null and the return false, even though the
            // other pieces parsed.
            parsedPropertyValue = null;
            if (parseSucceeded)
                parsedPropertyValue = new XConfigurationParameterSetList(parsedParameterSets);

            return parseSucceeded;
        }
    }
}
