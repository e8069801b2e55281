/*
 * Turns a parsed XML configuration document into the sections of an XConfigurationSet, gathering
 * every problem as error text in one shared XConfigurationException rather than stopping at the
 * first one. The flow has four stages. First, parser types are registered from the custom-sections
 * element, and that element is removed from the document. Second, seven special sections are
 * parsed one at a time, and each is registered in both Sections and SpecialSections. Third, the
 * remaining normal sections are parsed in parallel. Finally, pick-list values are validated. The
 * directive tokens object is shared by every stage and is changed in place when the document
 * defines tokens.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using BrisaLio.Core.Strings;

namespace BrisaLio.Core.Configuration
{
    /// <summary>
    /// Stateless helper: all state passes through parameters. The parser dictionary and the
    /// configuration set are the only objects written by more than one stage.
    /// </summary>
    internal static class XConfigurationProcessor
    {
        #region Public
        /// <summary>
        /// Returns true only when the ref exception is null or holds no errors once every stage has
        /// run. If the caller passes in an exception that already holds errors, the result is false
        /// and the new errors are added to it. Any exception thrown by a stage ends processing
        /// early: its errors or message are recorded and false is returned.
        /// </summary>
        public static Boolean ProcessConfiguration(XConfigurationSet configurationSet, XmlDocument xmlDocument, XConfigurationDirectiveTokens configurationDirectiveTokens, IXConfigurationEncryptionProvider encryptionProvider, ref XConfigurationException exception)
        {
            try
            {
                // Parse Custom Sections, then Special Sections
                var customSectionsParserTypeNames =
                    new Dictionary<String, String>();
                // A concurrent dictionary is used because the normal-section stage reads it from
                // several threads at once.
                IDictionary<String, IXConfigurationSectionParser> sectionParsers =
                    new ConcurrentDictionary<String, IXConfigurationSectionParser>();
                // Must run before anything else: it fills sectionParsers and removes the
                // custom-sections element, so no later stage sees that element as a section.
                _ParseCustomSectionsSection(
                    xmlDocument, customSectionsParserTypeNames, sectionParsers, ref exception);
                // Sections is replaced with a new dictionary here, before the special-section
                // stage adds entries to it, so entries from any earlier processing are discarded.
                configurationSet.Sections = new Dictionary<String, Object>();

                // The special sections must be parsed before the normal sections, because the
                // normal-section stage skips every name that SpecialSections already contains and
                // passes SpecialSections to every parser.
                _ParseSpecialSections(
                    configurationSet, xmlDocument.DocumentElement, configurationDirectiveTokens, encryptionProvider,
                    sectionParsers, ref exception);
                // Validates only the special sections here, so a pick list that references a
                // section name can resolve only to sections in ValidationDictionary at this point.
                _Validate(configurationSet.SpecialSections.ValidationDictionary, ref exception);

                _ParseNormalSections(
                    configurationSet, xmlDocument, configurationDirectiveTokens, configurationSet.SpecialSections,
                    encryptionProvider, sectionParsers, ref exception);
                // By now Sections holds both the special sections added earlier and the normal
                // sections, so references in pick lists can resolve to either kind.
                _Validate(configurationSet.Sections, ref exception);

                // Errors are added to exception, not thrown, so a run with problems still reaches
                // this line; the count check tells success from failure.
                return exception == null || exception.Errors.Count == 0;
            }
            catch (XConfigurationException ex)
            {
                // An XConfigurationException thrown by a parser brings a list of errors, which is
                // merged as a whole rather than as one message.
                XConfiguration.AppendConfigurationErrors(ref exception, ex.Errors);
            }
            catch (Exception ex)
            {
                // Any other exception contributes only its Message. This includes the
                // AggregateException that Parallel.Invoke throws when a special-section task
                // fails.
                XConfiguration.AppendConfigurationError(ref exception, ex.Message);
            }
            return false;
        }
        #endregion

        #region Private
        /// <summary>
        /// Reads the CustomSections child of the configuration root, which maps section names to
        /// parser class names, and fills sectionParsers with one parser instance per name. The
        /// shared default item parser is always registered.
        /// </summary>
        private static void _ParseCustomSectionsSection(
            XmlDocument xmlDocument, IDictionary<String, String> sectionParserTypeNames,
            IDictionary<String, IXConfigurationSectionParser> sectionParsers, ref XConfigurationException exception)
        {
            // The path starts at the document, so it only matches a CustomSections element that is
            // a direct child of the root element, which is what makes the RemoveChild call on
            // DocumentElement later valid.
            String customSectionsXPath = XConfiguration.ConfigurationRootName + "/" +
                XConfiguration.CustomSectionsSectionName;
            XmlNode customSectionsNode = xmlDocument.SelectSingleNode(customSectionsXPath);
            // With no custom-sections element, only the default parser is registered and the
            // document is left unchanged.
            if (customSectionsNode == null)
            {
                sectionParsers[XConfiguration.ConfigurationItemSectionParserName] = new XConfigurationItemSectionParser();
                return;
            }

            XmlNode element = customSectionsNode.FirstChild;
            while (element != null)
            {
                // Text, comment and whitespace nodes between entries are skipped, so only elements
                // define parsers.
                if (element.NodeType != XmlNodeType.Element)
                {
                    element = element.NextSibling;
                    continue;
                }

                var name = element.Name;
                String parserTypeName = String.Empty;
                var attributes = element.Attributes;
                // ParserClassType is the only attribute accepted. Any other attribute is reported
                // but does not stop the entry from being used if ParserClassType is also present.
                foreach (XmlAttribute attribute in attributes)
                {
                    var attributeName = attribute.Name;
                    switch (attributeName)
                    {
                        case "ParserClassType":
                            parserTypeName = attribute.Value;
                            break;
                        default:
                            XConfiguration.AppendConfigurationError(ref exception,
                                $"Section '{XConfiguration.CustomSectionsSectionName}', Element '{name
                                    }', Attribute '{attribute.Name}', Error: Invalid Attribute");
                            break;
                    }
                }

                // An entry without a parser type is reported and skipped, so no parser is
                // registered under its name.
                if (String.IsNullOrEmpty(parserTypeName))
                {
                    XConfiguration.AppendConfigurationError(ref exception,
                        $"Section '{XConfiguration.CustomSectionsSectionName}', Element '{name
                            }', Error: Missing required Attribute '{"ParserClassType"}'");
                    element = element.NextSibling;
                    continue;
                }
                // Dictionary.Add throws ArgumentException on a repeated key. The first entry for a
                // name is kept, and every later one is reported as a duplicate.
                try
                {
                    sectionParserTypeNames.Add(name, parserTypeName);
                }
                catch (ArgumentException)
                {
                    XConfiguration.AppendConfigurationError(ref exception,
                        $"Section '{XConfiguration.CustomSectionsSectionName}', Element '{name
                            }', Error: Duplicate Custom Section Name");
                }

                element = element.NextSibling;
            }

            // Now remove 'CustomSections' element from configuration
            xmlDocument.DocumentElement.RemoveChild(customSectionsNode);

            // Types are resolved and instantiated only after every entry has been read and the
            // element has been removed. A type that cannot be resolved or cast throws from here,
            // and ProcessConfiguration's catch blocks record it.
            foreach (KeyValuePair<String, String> typePair in sectionParserTypeNames)
            {
                Type parserType = null;
                parserType = XActivator.GetTypeFromName(typePair.Value, true, false);
                sectionParsers[typePair.Key] = (IXConfigurationSectionParser)XActivator.CreateInstance(parserType, true);
            }

            // The default parser is written last, so it replaces any custom entry that uses the
            // same key.
            sectionParsers[XConfiguration.ConfigurationItemSectionParserName] = new XConfigurationItemSectionParser();
        }

        /// <summary>
        /// Parses the directive tokens section with an empty XSpecialConfigurationSections, so this
        /// section cannot depend on any other special section.
        /// </summary>
        private static XConfigurationItemSection _ParseConfigurationDirectivesSection(
                        XConfigurationItemSectionParser configurationItemSectionParser, XmlNode sectionNode, XConfigurationDirectiveTokens configurationDirectiveTokens, IXConfigurationEncryptionProvider encryptionProvider,  ref XConfigurationException exception)
        {
            return configurationItemSectionParser.Create(configurationDirectiveTokens, new XSpecialConfigurationSections(), encryptionProvider, XConfiguration.ConfigurationDirectiveTokensSectionName, sectionNode, ref exception);
        }

        /// <summary>
        /// Like the directive tokens section, language strings are parsed against an empty
        /// special-sections set, so they cannot draw on aliases, classes or parameters.
        /// </summary>
        private static XConfigurationItemSection _ParseLanguageStringsSection(
            XConfigurationItemSectionParser configurationItemSectionParser, XmlNode sectionNode, XConfigurationDirectiveTokens configurationDirectiveTokens, IXConfigurationEncryptionProvider encryptionProvider, ref XConfigurationException exception)
        {
            return configurationItemSectionParser.Create(configurationDirectiveTokens, new XSpecialConfigurationSections(), encryptionProvider, XConfiguration.LanguageStringsSectionName, sectionNode, ref exception);
        }

        /// <summary>
        /// Parses the aliases section, then follows every alias chain to check that each link
        /// exists and that no chain loops back on itself. Returns null when the parser throws an
        /// XConfigurationException; the caller then leaves aliases unregistered.
        /// </summary>
        private static XConfigurationItemSection _ParseAliasesSection(XConfigurationItemSectionParser configurationItemSectionParser, XmlNode sectionNode, XConfigurationDirectiveTokens configurationDirectiveTokens, XSpecialConfigurationSections specialSections, IXConfigurationEncryptionProvider encryptionProvider, ref XConfigurationException exception)
        {
            try
            {
                XConfigurationItemSection configurationItemSection = configurationItemSectionParser.Create(configurationDirectiveTokens, specialSections, encryptionProvider, XConfiguration.AliasesSectionName, sectionNode, ref exception);

                // Check aliases for referential integrity and circular references
                String aliasName;
                // One set is reused for every alias and cleared before each chain, so it holds
                // only the names visited along the current chain.
                HashSet<String> referenceSet = new HashSet<String>();
                foreach (var kvp in configurationItemSection)
                {
                    aliasName = kvp.Key;
                    // Example: alias A has the value token+"B" and alias B has the value "x". The
                    // loop visits A, strips the token to get B, visits B, sees that "x" is not
                    // aliased, and stops with no error. If B's value were token+"A", the second
                    // visit to A would hit the set and report A as circular.
                    referenceSet.Clear();

                    // Dereference chained aliases
                    while (true)
                    {
                        // A name seen twice in one chain means a loop. The error names the alias
                        // at which the loop closed, not the alias where the chain started.
                        if (referenceSet.Contains(aliasName))
                        {
                            // Circular reference detected
                            XConfiguration.AppendConfigurationError(ref exception,
                                $"Section '{XConfiguration.AliasesSectionName}', Error: Alias '{aliasName}' is circular");
                            break;
                        }

                        XAliasConfigurationItem alias;
                        // A missing alias and an alias with a null value are both reported as not
                        // existing, and the chain stops there.
                        if (!configurationItemSection.Find(aliasName, out alias) || alias.Value == null)
                        {
                            XConfiguration.AppendConfigurationError(ref exception,
                                $"Section '{XConfiguration.AliasesSectionName}', Error: Alias '{aliasName}' does not exist");
                            break;
                        }

                        // The name is added to the set only after the lookup succeeds, so a
                        // missing name is never recorded as visited.
                        referenceSet.Add(aliasName);

                        // A value without the alias prefix is a plain value, so the chain ends
                        // here.
                        if (!configurationDirectiveTokens.IsAliased(alias.Value))
                            break;

                        // The next name in the chain is the value with the alias token prefix
                        // removed, so the token's length must match the prefix that IsAliased
                        // accepted.
                        aliasName = alias.Value.Substring(configurationDirectiveTokens.AliasDirectiveToken.Length);
                    }
                }

                return configurationItemSection;
            }
            catch (XConfigurationException ex)
            {
                XConfiguration.AppendConfigurationErrors(ref exception, ex.Errors);
            }
            return null;
        }

        /// <summary>
        /// Parsed with the live special sections, so directive tokens, language strings and aliases
        /// are available to this section's parser.
        /// </summary>
        private static XConfigurationItemSection _ParseConfigurationItemClassesSection(XConfigurationItemSectionParser configurationItemSectionParser, XmlNode sectionNode, XConfigurationDirectiveTokens configurationDirectiveTokens, XSpecialConfigurationSections specialSections, IXConfigurationEncryptionProvider encryptionProvider, ref XConfigurationException exception)
        {
            return configurationItemSectionParser.Create(configurationDirectiveTokens, specialSections, encryptionProvider, XConfiguration.ConfigurationItemClassesSectionName, sectionNode, ref exception);
        }

        /// <summary>
        /// Parses the parameters section and makes sure it contains an entry under the default
        /// parameters name.
        /// </summary>
        private static XConfigurationItemSection _ParseParametersSection(XConfigurationItemSectionParser configurationItemSectionParser, XmlNode sectionNode, XConfigurationDirectiveTokens configurationDirectiveTokens, XSpecialConfigurationSections specialSections, IXConfigurationEncryptionProvider encryptionProvider, ref XConfigurationException exception)
        {
            XConfigurationItemSection configurationItemSection = configurationItemSectionParser.Create(configurationDirectiveTokens, specialSections, encryptionProvider, XConfiguration.ParametersSectionName, sectionNode, ref exception);
            // The fallback entry carries only its name and the XDefaultParametersClass type; the
            // two middle arguments are null.
            var defaultParameters = new XParametersConfigurationItem(XConfiguration.DefaultParametersName, null, null, typeof(XDefaultParametersClass));

            if (configurationItemSection != null)
            {
                // An entry with this name defined in the document takes priority; the built-in
                // default is added only when that name is missing.
                if (!configurationItemSection.ContainsKey(XConfiguration.DefaultParametersName))
                    configurationItemSection.Add(XConfiguration.DefaultParametersName, defaultParameters);
            }
            else
            {
                // When the parser returns no section, a section is built that holds only the
                // default entry, so callers always get a section that contains the default name.
                var items = new Dictionary<String, XConfigurationItem>();
                items.Add(XConfiguration.DefaultParametersName, defaultParameters);
                configurationItemSection = new XConfigurationItemSection(items);
            }

            return configurationItemSection;
        }

        /// <summary>
        /// Parsed with the live special sections, like the classes and parameters sections.
        /// </summary>
        private static XConfigurationItemSection _ParseObjectTypeValidatorsSection(
            XConfigurationItemSectionParser configurationItemSectionParser, XmlNode sectionNode, XConfigurationDirectiveTokens configurationDirectiveTokens, XSpecialConfigurationSections specialSections, IXConfigurationEncryptionProvider encryptionProvider, ref XConfigurationException exception)
        {
            return configurationItemSectionParser.Create(configurationDirectiveTokens, specialSections, encryptionProvider, XConfiguration.ObjectTypeValidatorsSectionName, sectionNode, ref exception);
        }

        /// <summary>
        /// Depth-first walk over object references. The references argument is the path from the
        /// starting object to sectionItem. Example: A references B and B references A. The walk
        /// starts with path [A], finds B, recurses with [A,B], then finds A already on the path and
        /// reports "A,B,A".
        /// </summary>
        private static void _FindCircularReferences(XmlNode section, XmlNode sectionItem, List<String> references, ref XConfigurationException exception)
        {
            List<String> referenceNames = _GetReferencedObjectNames(sectionItem, ref exception);
            if ((referenceNames != null) && (referenceNames.Count > 0))
            {
                foreach (String referenceName in referenceNames)
                {
                    // A match anywhere on the current path closes a loop. The walk does not
                    // recurse further down this branch, which is what lets it end on cyclic input.
                    if (references.Contains(referenceName))
                    {
                        // The copy keeps the reported chain from changing the caller's path list.
                        List<String> circularReferenceNames = new List<String>(references);

                        circularReferenceNames.Add(referenceName);

                        StringBuilder stringBuilder = new StringBuilder();
                        foreach (String circularReferenceName in circularReferenceNames)
                        {
                            if (stringBuilder.Length != 0)
                                stringBuilder.Append(",");
                            stringBuilder.Append(circularReferenceName);
                        }

                        XConfiguration.AppendConfigurationError(ref exception,
                            $"Section '{XConfiguration.ObjectsSectionName}', The following object references are circular: '{stringBuilder.ToString()}'");
                    }
                    else
                    {
                        // References are followed by XML lookup, so a name that does not match any
                        // object element is reported as missing rather than followed.
                        XmlNode referenceNode = _GetObjectNodeByNameFromObjectSection(section, referenceName);
                        if (referenceNode == null)
                        {
                            XConfiguration.AppendConfigurationError(ref exception,
                                $"Section '{XConfiguration.ObjectsSectionName}', The referenced object does not exist: '{referenceName}'");
                        }
                        else
                        {
                            // Each branch gets its own copy of the path, so sibling references do
                            // not see one another's names as ancestors.
                            List<String> crefs = new List<String>(references);
                            crefs.Add(referenceName);
                            _FindCircularReferences(section, referenceNode, crefs, ref exception);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Finds the first descendant object element whose Name attribute equals objectName, in
        /// document order, searching below section at any depth.
        /// </summary>
        private static XmlNode _GetObjectNodeByNameFromObjectSection(XmlNode section, String objectName)
        {
            // objectName is placed directly inside single quotes in the XPath expression.
            return section.SelectSingleNode($"descendant::{XConfiguration.ConfigurationItemElementName}[@{XConfiguration.NameAttrName}='{objectName}']");
        }

        /// <summary>
        /// Collects the object names referenced by an item's constructor arguments and member
        /// values, without duplicates. Names keep the order in which they first appear, and the
        /// result is empty rather than null when the item has no such attributes.
        /// </summary>
        private static List<String> _GetReferencedObjectNames(XmlNode sectionItem, ref XConfigurationException exception)
        {
            List<String> references = new List<String>();
            XmlAttribute attribute;

            // Missing or empty attributes contribute nothing and produce no error.
            attribute = sectionItem.Attributes[XConfiguration.ConstructorArgumentsAttrName];
            if ((attribute != null) && !String.IsNullOrEmpty(attribute.Value))
                _ExtractObjectReferencesFromConstructorArguments(sectionItem.Name, attribute.Value, ref references, ref exception);

            attribute = sectionItem.Attributes[XConfiguration.MemberValuesAttrName];
            if ((attribute != null) && !String.IsNullOrEmpty(attribute.Value))
                _ExtractObjectReferencesFromMemberValues(sectionItem.Name, attribute.Value, ref references, ref exception);

            // Distinct removes a name referenced by both attributes, or twice in one attribute, so
            // a single repeat reference is followed and reported only once.
            return new List<String>(references.Distinct());
        }

        /// <summary>
        /// Splits the attribute into arguments on the list delimiter, dropping empty pieces, and
        /// checks each argument as a type/value pair. Only arguments of the Object type add a
        /// reference.
        /// </summary>
        private static void _ExtractObjectReferencesFromConstructorArguments(String itemName, String constructorArguments, ref List<String> references, ref XConfigurationException exception)
        {
            // RemoveEmptyEntries means two delimiters in a row, or a trailing delimiter, add no
            // empty argument and no error.
            String[] args = constructorArguments.Split(new String[] { XConfiguration.DefaultListDelimiter }, StringSplitOptions.RemoveEmptyEntries);
            foreach (String arg in args)
            {
                String reference = String.Empty;
                if (!_ExtractObjectReferenceFromTypeValuePair(arg, ref reference))
                    XConfiguration.AppendConfigurationError(ref exception, $"Section '{XConfiguration.ObjectsSectionName}', Element '{itemName}', Attribute 'ConstructorArguments', Malformed Type:Value Pair '{arg}'");
                else if (!String.IsNullOrEmpty(reference))
                    references.Add(reference);
            }
        }

        /// <summary>
        /// Splits the member values into sets on the parameter set delimiter, using the GetFields
        /// extension. Each set is then split into pieces on the pair delimiter, and the second
        /// piece is checked as a type/value pair.
        /// </summary>
        private static void _ExtractObjectReferencesFromMemberValues(String itemName, String memberValues, ref List<String> references, ref XConfigurationException exception)
        {
            StringBuilder stringBuilder = new StringBuilder(memberValues);

            // GetFields comes from BrisaLio.Core.Strings; its boolean flag is passed as true here.
            IEnumerable<String> fields = stringBuilder.GetFields(XConfiguration.DefaultParameterSetDelimiter, true);

            foreach (String field in fields)
            {
                // Empty pieces are removed before indexing, so piece [1] is the second non-empty
                // piece: the type/value pair that follows the member name.
                var memberValueParameters = field.Split(new String[] { XConfiguration.DefaultParameterPairDelimiter }, StringSplitOptions.RemoveEmptyEntries).ToList();
                String reference = String.Empty;
                // An error from this check quotes the whole member-value set, not just the pair,
                // so the member name shows in the message.
                if (!_ExtractObjectReferenceFromTypeValuePair(memberValueParameters[1], ref reference))
                    XConfiguration.AppendConfigurationError(ref exception, $"Section '{XConfiguration.ObjectsSectionName}', Element '{itemName}', Attribute 'MemberValue', Malformed Member Value '{field}'");
                else if (!String.IsNullOrEmpty(reference))
                    references.Add(reference);
            }
        }

        /// <summary>
        /// Returns false only for a malformed pair. The reference is set only when the pair has
        /// exactly two pieces and the type piece is exactly "Object", compared case-sensitively. In
        /// every other valid case it stays null.
        /// </summary>
        private static Boolean _ExtractObjectReferenceFromTypeValuePair(String typeValuePair, ref String reference)
        {
            reference = null;
            // Example: the pieces "Object" and "Logger" set the reference to "Logger". The single
            // piece "5" is accepted with no reference. Three pieces are rejected. Because empty
            // pieces are dropped, a pair with an empty value counts as one piece.
            var typeValue = typeValuePair.Split(new String[] { XConfiguration.DefaultTypeValuePairDelimiter }, StringSplitOptions.RemoveEmptyEntries);
            var typeValueCount = typeValue.Length;
            // A one-piece value is treated as valid but carries no type, so it can never be an
            // object reference.
            switch (typeValueCount)
            {
                case 2:
                    if (typeValue[0].Equals("Object", StringComparison.Ordinal))
                        reference = typeValue[1];
                    break;
                case 1:
                    break;
                default:
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Checks every active object for missing or circular references, reorders the object
        /// elements in the XML so that each object comes before the objects that reference it, and
        /// then parses the reordered section. Returns false when any error occurred or there are no
        /// active objects. In that case objectsSection may be null or only partly filled.
        /// </summary>
        private static Boolean _ParseObjectsSection(
            XConfigurationItemSectionParser configurationItemSectionParser, XmlNode section, XConfigurationDirectiveTokens configurationDirectiveTokens, XSpecialConfigurationSections specialSections, IXConfigurationEncryptionProvider encryptionProvider, ref XConfigurationException exception, out XConfigurationItemSection objectsSection)
        {
            List<String> items = new List<String>();
            objectsSection = null;

            // Only direct children of the section are considered here, although reference lookups
            // search all descendants.
            foreach (XmlNode sectionItem in section.ChildNodes)
            {
                if (sectionItem.NodeType == XmlNodeType.Element)
                {
                    // Elements whose names start with an underscore are skipped completely: they
                    // are not checked, not sorted and not reported.
                    if (sectionItem.Name.StartsWith("_"))
                        continue;

                    // An element without an attributes collection is reported and left out of the
                    // sort.
                    if (sectionItem.Attributes == null)
                    {
                        XConfiguration.AppendConfigurationError(ref exception,
                            $"Section '{section.Name}', Element '{sectionItem.Name}', Error: No attributes found");
                        continue;
                    }

                    // An element is active unless its Ignore attribute parses as true. Ignored
                    // elements are not checked for cycles and are not added to the sort list.
                    XmlAttribute attribute = sectionItem.Attributes[XConfiguration.IgnoreAttrName];
                    if ((attribute == null) || !XConfigurationPropertyValueParser.IsTrue(attribute.Value))
                    {
                        items.Add(sectionItem.Name);

                        // Check for circular references of objects
                        List<String> references = new List<String>();
                        // Seeding the path with the object's own name makes a direct
                        // self-reference show up as a loop of length one.
                        references.Add(sectionItem.Name);
                        _FindCircularReferences(section, sectionItem, references, ref exception);
                    }
                }
            }

            // exception here is the wrapper's own instance, which starts as null, so any error
            // from the checks above stops sorting before the loop below could spin forever on a
            // cycle.
            if (exception != null)
                return false;

            // With no active objects, no section is produced and the wrapper leaves Objects
            // unregistered.
            if (items.Count == 0)
                return false;

            // Topologically sort objects
            Int32 i = items.Count - 1;
            // The sort works backwards from the last item. Whenever an earlier item references the
            // current one, the current item is moved in front of it and the scan restarts from the
            // end. Example: [A,B] where A references B becomes [B,A]; the next pass finds that B
            // does not reference A, and i falls to 0.
            while (i > 0)
            {
                // The candidate item is looked up again on every pass, because items can be moved
                // earlier in the list after any reorder.
                var itemName = items[i];
                Int32 j = 0;
                for (; j < i; j++)
                {
                    var itemName2 = items[j];
                    var section2 = _GetObjectNodeByNameFromObjectSection(section, itemName2);
                    var refs = _GetReferencedObjectNames(section2, ref exception);
                    // Every comparison parses the referencing item's attributes again, so the sort
                    // does repeated work that grows with the number of objects and moves.
                    if (refs.Contains(itemName))
                    {
                        // Found reference.  Move itemName in front of itemName2
                        items.Remove(itemName);
                        items.Insert(j, itemName);
                        var sectionItem = _GetObjectNodeByNameFromObjectSection(section, itemName);
                        // The XML element is moved together with the list entry, because the
                        // parser reads element order from the section node, not from this list.
                        section.RemoveChild(sectionItem);
                        section.InsertBefore(sectionItem, section2);
                        // A restart rescans the whole list, because the move may have placed the
                        // item in front of another item that references it.
                        i = items.Count - 1;
                        break;
                    }
                }

                // The inner loop reached i without finding a referencing item, so everything
                // before i is settled with respect to items[i], and the scan moves one step left.
                if (j == i)
                    i--;
            }

            // Parse objects section with topologically ordered, circular-free elements
            objectsSection = configurationItemSectionParser.Create(configurationDirectiveTokens, specialSections, encryptionProvider, XConfiguration.ObjectsSectionName, section, ref exception);

            // A section is reported as usable only if neither the checks nor the parse recorded
            // any error.
            return exception == null;
        }

        /// <summary>
        /// Parses every top-level section element not already handled as a special section. It uses
        /// each section's registered parser, or the default parser when none is registered, and
        /// adds the results to configurationSet.Sections.
        /// </summary>
        private static void _ParseNormalSections(
            XConfigurationSet configurationSet, XmlDocument configurationXml, XConfigurationDirectiveTokens configurationDirectiveTokens, XSpecialConfigurationSections specialSections, IXConfigurationEncryptionProvider encryptionProvider, IDictionary<String, IXConfigurationSectionParser> sectionParsers, ref XConfigurationException exception)
        {
            XmlNode rootNode = configurationXml.DocumentElement;

            // Worker threads must not share the ref exception, so each one records error strings
            // in this bag. The bag is merged into exception on the calling thread once the loop
            // finishes.
            ConcurrentBag<String> exceptionBag = new ConcurrentBag<String>();
            ConcurrentDictionary<String, XConfigurationItemSection> sections =
                new ConcurrentDictionary<String, XConfigurationItemSection>();

            // A value of -1 sets no limit on parallelism; the scheduler chooses how many sections
            // are parsed at once.
            ParallelOptions parallelOptions =
                            new ParallelOptions()
                            {
                                MaxDegreeOfParallelism = -1
                            };
            // Only direct children of the root whose element name matches the section element name
            // are parsed. Sections nested deeper are ignored here, even though the special-section
            // lookups search all descendants.
            Parallel.ForEach(
                rootNode.ChildNodes.Cast<XmlNode>().Where(n => n.NodeType == XmlNodeType.Element && (n.Name == XConfiguration.ConfigurationItemSectionName)), parallelOptions, sectionNode =>
                {
                    try
                    {
                        // Without a Name attribute there is no key to store the section under, so
                        // it is reported and skipped.
                        XmlAttribute nameAttr = sectionNode.Attributes.GetNamedItem(XConfiguration.NameAttrName) as XmlAttribute;
                        if (nameAttr == null)
                        {
                            exceptionBag.Add("Encountered normal section missing required 'Name' attribute");
                            return;
                        }

                        String sectionName = nameAttr.Value;
                        // Special sections were already parsed and registered, so they are skipped
                        // here to avoid a second parse and a duplicate key.
                        if (specialSections.ContainsSection(sectionName))
                            return;

                        IXConfigurationSectionParser sectionParser;
                        // A section without its own registered parser falls back to the default
                        // item parser.
                        if (!sectionParsers.TryGetValue(sectionName, out sectionParser))
                            sectionParser = sectionParsers[XConfiguration.ConfigurationItemSectionParserName];

                        // Custom parsers may implement only the interface. This stage can only use
                        // the item-section parser type, so any other parser type is reported as an
                        // error.
                        XConfigurationItemSectionParser configurationItemSectionParser = sectionParser as XConfigurationItemSectionParser;
                        if (configurationItemSectionParser == null)
                        {
                            exceptionBag.Add($"Section '{sectionName}', Error: The section handler must be of type '{typeof(XConfigurationItemSectionParser).Name}'");
                            return;
                        }

                        // A separate exception per worker avoids concurrent writes to a shared
                        // object; its errors are copied into the bag below.
                        XConfigurationException exception2 = null;
                        XConfigurationItemSection configurationItemSection =
                            configurationItemSectionParser.Create(
                                configurationDirectiveTokens, specialSections, encryptionProvider, sectionName, sectionNode, ref exception2);
                        // TryAdd fails when another element with the same Name was parsed first.
                        // The first section stored is kept, and which one that is depends on
                        // thread timing.
                        if ((configurationItemSection != null) && !sections.TryAdd(sectionName, configurationItemSection))
                        {
                            XConfiguration.AppendConfigurationError(ref exception2, $"Duplicate section name '{sectionName}' detected");
                        }

                        // Errors are copied even when the section itself was returned, so a partly
                        // valid section is kept while its problems are still reported.
                        if (exception2 != null)
                            foreach (String error in exception2.Errors)
                                exceptionBag.Add(error);
                    }
                    catch (Exception ex)
                    {
                        // Unexpected exceptions are recorded with ToString, so the full type and
                        // stack trace appear in the error text, not just the message.
                        exceptionBag.Add(ex.ToString());
                    }
                });
            // The bag does not preserve insertion order, so the order of normal-section errors can
            // differ from run to run.
            foreach (String error in exceptionBag)
                XConfiguration.AppendConfigurationError(ref exception, error);

            // Merged on the calling thread after all workers have finished. A name that clashes
            // with a key already in Sections, such as a special section, is reported and the
            // existing entry is kept.
            foreach (var kvp in sections)
            {
                if (configurationSet.Sections.ContainsKey(kvp.Key))
                    XConfiguration.AppendConfigurationError(ref exception, $"Duplicate section name '{kvp.Key}' detected");
                else
                    configurationSet.Sections.Add(kvp.Key, kvp.Value);
            }
        }

        /// <summary>
        /// Finds the language strings section anywhere under the root and parses it with its
        /// registered or default parser. The result is registered in both Sections and
        /// SpecialSections. Returns this task's own errors, or null when it has none.
        /// </summary>
        private static XConfigurationException _ParseLanguageStringsSection(XConfigurationSet configurationSet, XmlNode rootNode, XConfigurationDirectiveTokens configurationDirectiveTokens, IXConfigurationEncryptionProvider encryptionProvider, IDictionary<String, IXConfigurationSectionParser> sectionParsers)
        {
            // The descendant axis finds the first matching section at any depth, unlike the
            // normal-section stage, which looks only at direct children.
            XmlNode languageStringsSection = rootNode.SelectSingleNode(
                $"descendant::{XConfiguration.ConfigurationItemSectionName}[@{XConfiguration.NameAttrName}='{XConfiguration.LanguageStringsSectionName}']");
            IXConfigurationSectionParser sectionParser;
            XConfigurationItemSection configurationItemSection = null;

            // An absent section is still registered as an empty section, so later code can look it
            // up without a null check.
            if (languageStringsSection == null)
            {
                configurationItemSection = new XConfigurationItemSection(new Dictionary<String, XConfigurationItem>());
                configurationSet.Sections.Add(XConfiguration.LanguageStringsSectionName, configurationItemSection);
                configurationSet.SpecialSections.Add(XConfiguration.LanguageStringsSectionName, configurationItemSection);
                return null;
            }

            // Parser lookup is by section name, falling back to the default parser.
            if (!sectionParsers.TryGetValue(XConfiguration.LanguageStringsSectionName, out sectionParser))
                sectionParser = sectionParsers[XConfiguration.ConfigurationItemSectionParserName];

            XConfigurationException exception = null;
            // Only the concrete item parser can be used, because the section-specific parse
            // helpers take that type.
            XConfigurationItemSectionParser configurationItemSectionParser = sectionParser as XConfigurationItemSectionParser;
            if (configurationItemSectionParser == null)
            {
                XConfiguration.AppendConfigurationError(ref exception,
                    $"Section '{XConfiguration.LanguageStringsSectionName
                        }', Error: The section handler must be of type '{typeof(XConfigurationItemSectionParser).Name}'");
                return exception;
            }

            // Calls the node-level overload of the same name. Its errors go into this task's local
            // exception, which is then returned for merging.
            configurationItemSection = _ParseLanguageStringsSection(configurationItemSectionParser, languageStringsSection, configurationDirectiveTokens, encryptionProvider, ref exception);
            configurationSet.Sections.Add(XConfiguration.LanguageStringsSectionName, configurationItemSection);

            configurationSet.SpecialSections.Add(XConfiguration.LanguageStringsSectionName, configurationItemSection);
            return exception;
        }

        /// <summary>
        /// Same lookup-and-register pattern as the language strings task, but for aliases. The
        /// section is registered only when the alias parse returned a section, so a thrown parse
        /// error leaves the aliases name unregistered.
        /// </summary>
        private static XConfigurationException _ParseAliasesSection(XConfigurationSet configurationSet, XmlNode rootNode, XConfigurationDirectiveTokens configurationDirectiveTokens, IXConfigurationEncryptionProvider encryptionProvider, IDictionary<String, IXConfigurationSectionParser> sectionParsers)
        {
            XmlNode aliasesNode = rootNode.SelectSingleNode(
                $"descendant::{XConfiguration.ConfigurationItemSectionName}[@{XConfiguration.NameAttrName}='{XConfiguration.AliasesSectionName}']");
            IXConfigurationSectionParser sectionParser;
            XConfigurationItemSection configurationItemSection = null;

            // An absent aliases section is registered as empty, so alias lookups during later
            // stages find an empty section rather than no entry.
            if (aliasesNode == null)
            {
                configurationItemSection = new XConfigurationItemSection(new Dictionary<String, XConfigurationItem>());
                configurationSet.Sections.Add(XConfiguration.AliasesSectionName, configurationItemSection);
                configurationSet.SpecialSections.Add(XConfiguration.AliasesSectionName, configurationItemSection);
                return null;
            }

            if (!sectionParsers.TryGetValue(XConfiguration.AliasesSectionName, out sectionParser))
                sectionParser = sectionParsers[XConfiguration.ConfigurationItemSectionParserName];

            XConfigurationItemSectionParser configurationItemSectionParser = sectionParser as XConfigurationItemSectionParser;
            XConfigurationException exception = null;
            if (configurationItemSectionParser == null)
            {
                XConfiguration.AppendConfigurationError(ref exception,
                    $"Section '{XConfiguration.AliasesSectionName
                        }', Error: The section handler must be of type '{typeof(XConfigurationItemSectionParser).Name}'");
                return exception;
            }

            // Receives the live SpecialSections, so the alias parser can see the directive tokens
            // and language strings registered by the tasks before it.
            configurationItemSection = _ParseAliasesSection(configurationItemSectionParser, aliasesNode, configurationDirectiveTokens, configurationSet.SpecialSections, encryptionProvider, ref exception);
            // A null result means the alias parser threw; its errors are already in exception.
            if (configurationItemSection != null)
            {
                configurationSet.Sections.Add(XConfiguration.AliasesSectionName, configurationItemSection);

                configurationSet.SpecialSections.Add(XConfiguration.AliasesSectionName, configurationItemSection);
            }
            return exception;
        }

        /// <summary>
        /// Locates the configuration item classes section, parses it against the current special
        /// sections, and registers it under its fixed name, or registers an empty section when it
        /// is absent.
        /// </summary>
        private static XConfigurationException _ParseConfigurationItemClassesSection(XConfigurationSet configurationSet, XmlNode rootNode, XConfigurationDirectiveTokens configurationDirectiveTokens, IXConfigurationEncryptionProvider encryptionProvider, IDictionary<String, IXConfigurationSectionParser> sectionParsers)
        {
            XmlNode configurationItemClassesSection = rootNode.SelectSingleNode(
                $"descendant::{XConfiguration.ConfigurationItemSectionName}[@{XConfiguration.NameAttrName}='{XConfiguration.ConfigurationItemClassesSectionName}']");
            IXConfigurationSectionParser sectionParser;
            XConfigurationItemSection configurationItemSection = null;

            if (configurationItemClassesSection == null)
            {
                configurationItemSection = new XConfigurationItemSection(new Dictionary<String, XConfigurationItem>());
                configurationSet.Sections.Add(XConfiguration.ConfigurationItemClassesSectionName, configurationItemSection);
                configurationSet.SpecialSections.Add(XConfiguration.ConfigurationItemClassesSectionName, configurationItemSection);
                return null;
            }

            if (!sectionParsers.TryGetValue(XConfiguration.ConfigurationItemClassesSectionName, out sectionParser))
                sectionParser = sectionParsers[XConfiguration.ConfigurationItemSectionParserName];

            XConfigurationItemSectionParser configurationItemSectionParser = sectionParser as XConfigurationItemSectionParser;
            XConfigurationException exception = null;
            if (configurationItemSectionParser == null)
            {
                XConfiguration.AppendConfigurationError(ref exception,
                    $"Section '{XConfiguration.ConfigurationItemClassesSectionName
                        }', Error: The section handler must be of type '{typeof(XConfigurationItemSectionParser).Name}'");
                return exception;
            }

            configurationItemSection = _ParseConfigurationItemClassesSection(configurationItemSectionParser, configurationItemClassesSection, configurationDirectiveTokens, configurationSet.SpecialSections, encryptionProvider, ref exception);
            configurationSet.Sections.Add(XConfiguration.ConfigurationItemClassesSectionName, configurationItemSection);

            configurationSet.SpecialSections.Add(XConfiguration.ConfigurationItemClassesSectionName, configurationItemSection);
            return exception;
        }

        /// <summary>
        /// Locates the parameters section and registers it in both collections. When the section
        /// exists, the parse helper makes sure it contains a default parameters entry. When it is
        /// absent, the empty section registered here has no default entry.
        /// </summary>
        private static XConfigurationException _ParseParametersSection(XConfigurationSet configurationSet, XmlNode rootNode, XConfigurationDirectiveTokens configurationDirectiveTokens, IXConfigurationEncryptionProvider encryptionProvider, IDictionary<String, IXConfigurationSectionParser> sectionParsers)
        {
            XmlNode parametersSection = rootNode.SelectSingleNode(
                $"descendant::{XConfiguration.ConfigurationItemSectionName}[@{XConfiguration.NameAttrName}='{XConfiguration.ParametersSectionName}']");
            IXConfigurationSectionParser sectionParser;
            XConfigurationItemSection configurationItemSection = null;

            if (parametersSection == null)
            {
                configurationItemSection = new XConfigurationItemSection(new Dictionary<String, XConfigurationItem>());
                configurationSet.Sections.Add(XConfiguration.ParametersSectionName, configurationItemSection);
                configurationSet.SpecialSections.Add(XConfiguration.ParametersSectionName, configurationItemSection);
                return null;
            }

            if (!sectionParsers.TryGetValue(XConfiguration.ParametersSectionName, out sectionParser))
                sectionParser = sectionParsers[XConfiguration.ConfigurationItemSectionParserName];

            XConfigurationException exception = null;
            XConfigurationItemSectionParser configurationItemSectionParser = sectionParser as XConfigurationItemSectionParser;
            if (configurationItemSectionParser == null)
            {
                XConfiguration.AppendConfigurationError(ref exception,
                    $"Section '{XConfiguration.ParametersSectionName
                        }', Error: The section handler must be of type '{typeof(XConfigurationItemSectionParser).Name}'");
                return exception;
            }

            // The helper replaces a null parse result with a section that holds only the default
            // entry, so a non-null section is always registered here.
            configurationItemSection = _ParseParametersSection(configurationItemSectionParser, parametersSection, configurationDirectiveTokens, configurationSet.SpecialSections, encryptionProvider, ref exception);
            configurationSet.Sections.Add(XConfiguration.ParametersSectionName, configurationItemSection);

            configurationSet.SpecialSections.Add(XConfiguration.ParametersSectionName, configurationItemSection);
            return exception;
        }

        /// <summary>
        /// Locates the object type validators section and registers it in both collections once
        /// parsed.
        /// </summary>
        private static XConfigurationException _ParseObjectTypeValidatorsSection(XConfigurationSet configurationSet, XmlNode rootNode, XConfigurationDirectiveTokens configurationDirectiveTokens, IXConfigurationEncryptionProvider encryptionProvider, IDictionary<String, IXConfigurationSectionParser> sectionParsers)
        {
            XmlNode objectTypeValidatorsSection = rootNode.SelectSingleNode(
                $"descendant::{XConfiguration.ConfigurationItemSectionName}[@{XConfiguration.NameAttrName}='{XConfiguration.ObjectTypeValidatorsSectionName}']");
            IXConfigurationSectionParser sectionParser;
            XConfigurationItemSection configurationItemSection = null;

            // Unlike the other special sections, an absent validators section is registered only
            // in SpecialSections, not in Sections.
            if (objectTypeValidatorsSection == null)
            {
                configurationItemSection = new XConfigurationItemSection(new Dictionary<String, XConfigurationItem>());
                configurationSet.SpecialSections.Add(XConfiguration.ObjectTypeValidatorsSectionName, configurationItemSection);
                return null;
            }

            if (!sectionParsers.TryGetValue(XConfiguration.ObjectTypeValidatorsSectionName, out sectionParser))
                sectionParser = sectionParsers[XConfiguration.ConfigurationItemSectionParserName];

            XConfigurationException exception = null;
            XConfigurationItemSectionParser configurationItemSectionParser = sectionParser as XConfigurationItemSectionParser;
            if (configurationItemSectionParser == null)
            {
                XConfiguration.AppendConfigurationError(ref exception,
                    $"Section '{XConfiguration.ObjectTypeValidatorsSectionName
                        }', Error: The section handler must be of type '{typeof(XConfigurationItemSectionParser).Name}'");
                return exception;
            }

            configurationItemSection = _ParseObjectTypeValidatorsSection(configurationItemSectionParser, objectTypeValidatorsSection, configurationDirectiveTokens, configurationSet.SpecialSections, encryptionProvider, ref exception);
            configurationSet.Sections.Add(XConfiguration.ObjectTypeValidatorsSectionName, configurationItemSection);

            configurationSet.SpecialSections.Add(XConfiguration.ObjectTypeValidatorsSectionName, configurationItemSection);
            return exception;
        }

        /// <summary>
        /// Locates the objects section and runs the reference checks, reordering and parsing in the
        /// node-level overload. The section is registered only when that overload returns true, so
        /// if there are any errors or no active objects, Objects does not appear in either
        /// collection.
        /// </summary>
        private static XConfigurationException _ParseObjectsSection(XConfigurationSet configurationSet, XmlNode rootNode, XConfigurationDirectiveTokens configurationDirectiveTokens, IXConfigurationEncryptionProvider encryptionProvider, IDictionary<String, IXConfigurationSectionParser> sectionParsers)
        {
            XmlNode objectsSection = rootNode.SelectSingleNode(
                $"descendant::{XConfiguration.ConfigurationItemSectionName}[@{XConfiguration.NameAttrName}='{XConfiguration.ObjectsSectionName}']");
            IXConfigurationSectionParser sectionParser;
            XConfigurationItemSection configurationItemSection = null;

            if (objectsSection == null)
            {
                configurationItemSection = new XConfigurationItemSection(new Dictionary<String, XConfigurationItem>());
                configurationSet.Sections.Add(XConfiguration.ObjectsSectionName, configurationItemSection);
                configurationSet.SpecialSections.Add(XConfiguration.ObjectsSectionName, configurationItemSection);
                return null;
            }

            if (!sectionParsers.TryGetValue(XConfiguration.ObjectsSectionName, out sectionParser))
                sectionParser = sectionParsers[XConfiguration.ConfigurationItemSectionParserName];

            XConfigurationException exception = null;
            XConfigurationItemSectionParser configurationItemSectionParser = sectionParser as XConfigurationItemSectionParser;
            if (configurationItemSectionParser == null)
            {
                XConfiguration.AppendConfigurationError(ref exception,
                    $"Section '{XConfiguration.ObjectsSectionName
                        }', Error: The section handler must be of type '{typeof(XConfigurationItemSectionParser).Name}'");
                return exception;
            }

            // On failure configurationItemSection may still hold a partly parsed section, but it
            // is discarded.
            if (_ParseObjectsSection(configurationItemSectionParser, objectsSection, configurationDirectiveTokens, configurationSet.SpecialSections, encryptionProvider, ref exception, out configurationItemSection))
            {
                configurationSet.Sections.Add(XConfiguration.ObjectsSectionName, configurationItemSection);

                configurationSet.SpecialSections.Add(XConfiguration.ObjectsSectionName, configurationItemSection);
            }
            return exception;
        }

        /// <summary>
        /// The seven special sections run one at a time, in the order listed, and each one adds
        /// to configurationSet.Sections and SpecialSections. The directive tokens section runs
        /// first, so the other sections see the updated tokens.
        /// </summary>
        private static void _ParseSpecialSections(
            XConfigurationSet configurationSet, XmlNode rootNode, XConfigurationDirectiveTokens configurationDirectiveTokens, IXConfigurationEncryptionProvider encryptionProvider, IDictionary<String, IXConfigurationSectionParser> sectionParsers, ref XConfigurationException exception)
        {
            // Each task returns its own exception object or null, and the bag collects them. Tasks
            // therefore never write to the shared ref exception.
            ConcurrentBag<XConfigurationException> exceptions =
                new ConcurrentBag<XConfigurationException>();

            configurationSet.SpecialSections = new XSpecialConfigurationSections();

            // With a maximum degree of one, no two of these tasks run at the same time. That keeps
            // the plain dictionaries in configurationSet, and the shared tokens object, from being
            // written by two threads at once.
            Parallel.Invoke(
                new ParallelOptions()
                {
                    MaxDegreeOfParallelism = 1
                },
                () => exceptions.Add(_ParseConfigurationDirectiveTokens(configurationSet, rootNode, configurationDirectiveTokens, encryptionProvider, sectionParsers)),
                () => exceptions.Add(_ParseLanguageStringsSection(configurationSet, rootNode, configurationDirectiveTokens, encryptionProvider, sectionParsers)),
                () => exceptions.Add(_ParseAliasesSection(configurationSet, rootNode, configurationDirectiveTokens, encryptionProvider, sectionParsers)),
                () => exceptions.Add(_ParseConfigurationItemClassesSection(configurationSet, rootNode, configurationDirectiveTokens, encryptionProvider, sectionParsers)),
                () => exceptions.Add(_ParseParametersSection(configurationSet, rootNode, configurationDirectiveTokens, encryptionProvider, sectionParsers)),
                () => exceptions.Add(_ParseObjectTypeValidatorsSection(configurationSet, rootNode, configurationDirectiveTokens, encryptionProvider, sectionParsers)),
                () => exceptions.Add(_ParseObjectsSection(configurationSet, rootNode, configurationDirectiveTokens, encryptionProvider, sectionParsers)));

            // Null entries come from tasks without errors. The first non-null result becomes the
            // combined exception when the caller had none; every later one is appended to it.
            foreach (var ex in exceptions)
            {
                if (ex != null)
                {
                    if (exception == null)
                        exception = ex;
                    else
                        exception.AppendErrors(ex);
                }
            }
        }

        /// <summary>
        /// Parses the directive tokens section, when one exists, and writes each token it defines
        /// into the shared tokens object. The section is then registered in both collections.
        /// </summary>
        private static XConfigurationException _ParseConfigurationDirectiveTokens(XConfigurationSet configurationSet, XmlNode rootNode, XConfigurationDirectiveTokens configurationDirectiveTokens, IXConfigurationEncryptionProvider encryptionProvider, IDictionary<String, IXConfigurationSectionParser> sectionParsers)
        {
            XmlNode configurationDirectiveTokensNode = rootNode.SelectSingleNode(
                $"descendant::{XConfiguration.ConfigurationItemSectionName}[@{XConfiguration.NameAttrName}='{XConfiguration.ConfigurationDirectiveTokensSectionName}']");
            IXConfigurationSectionParser sectionParser;
            XConfigurationItemSection configurationItemSection = null;

            // With no tokens section, the shared tokens object keeps its incoming values and no
            // section is registered under this name.
            if (configurationDirectiveTokensNode == null)
                return null;

            if (!sectionParsers.TryGetValue(XConfiguration.ConfigurationDirectiveTokensSectionName, out sectionParser))
                sectionParser = sectionParsers[XConfiguration.ConfigurationItemSectionParserName];

            XConfigurationException exception = null;
            XConfigurationItemSectionParser configurationItemSectionParser = sectionParser as XConfigurationItemSectionParser;
            if (configurationItemSectionParser == null)
            {
                XConfiguration.AppendConfigurationError(ref exception,
                    $"Section '{XConfiguration.ConfigurationDirectiveTokensSectionName
                        }', Error: The section handler must be of type '{typeof(XConfigurationItemSectionParser).Name}'");
                return exception;
            }

            // Parsed without access to other special sections, since none have been registered yet
            // when this task runs.
            configurationItemSection = _ParseConfigurationDirectivesSection(configurationItemSectionParser, configurationDirectiveTokensNode, configurationDirectiveTokens, encryptionProvider, ref exception);
            // Tokens read from the configuration overwrite the token object that is shared with
            // the other special-section tasks, which run after this one.
            foreach (XConfigurationDirectiveTokensConfigurationItem item in configurationItemSection.Values)
                configurationDirectiveTokens.UpdateToken(item.Name, item.Token);

            // Registered under the directive tokens name, which is also what makes the
            // normal-section stage skip any top-level section with this name.
            configurationSet.Sections.Add(XConfiguration.ConfigurationDirectiveTokensSectionName, configurationItemSection);
            configurationSet.SpecialSections.Add(XConfiguration.ConfigurationDirectiveTokensSectionName, configurationItemSection);

            return exception;
        }

        /// <summary>
        /// Checks every string or value-list property that declares a pick list against its allowed
        /// values. Allowed values are either literal entries or the item keys of another section
        /// that the pick list names. Each value not in the list adds one error.
        /// </summary>
        private static void _Validate(Dictionary<String, Object> sections, ref XConfigurationException exception)
        {
            // References in pick lists are resolved only inside the sections dictionary passed in,
            // so the same reference can fail on one call and succeed on another.
            foreach (var sectionsKvp in sections)
            {
                XConfigurationItemSection section = sectionsKvp.Value as XConfigurationItemSection;
                // Non-item sections and empty sections have nothing to check.
                if ((section != null) && (section.Count > 0))
                {
                    // Property metadata is read once, from the first item, and reused for every
                    // item in the section.
                    Boolean sectionItemCached = false;
                    PropertyInfo[] sectionItemProperties = null;
                    foreach (var sectionItemKvp in section)
                    {
                        XConfigurationItem sectionItem = sectionItemKvp.Value;
                        if (!sectionItemCached)
                        {
                            sectionItemCached = true;
                            // GetProperties returns only public properties, so only public
                            // properties are checked.
                            sectionItemProperties = sectionItem.GetType().GetProperties();
                        }

                        foreach (PropertyInfo sectionItemProperty in sectionItemProperties)
                        {
                            // Only String and XConfigurationValueList properties can hold
                            // pick-list values; properties of any other type are skipped.
                            if ((sectionItemProperty.PropertyType != typeof(XConfigurationValueList)) &&
                                (sectionItemProperty.PropertyType != typeof(String)))
                                continue;

                            // Inherited attributes are included. Only the first
                            // XConfigurationPropertyAttribute found is used.
                            Object[] attributes = sectionItemProperty.GetCustomAttributes(typeof(XConfigurationPropertyAttribute), true);
                            if ((attributes == null) || (attributes.Length < 1))
                                continue;

                            XConfigurationPropertyAttribute attribute = (XConfigurationPropertyAttribute)attributes[0];
                            // A property with the attribute but no pick list is not restricted.
                            if (attribute.PickListValueList == null)
                                continue;

                            Object itemPropValue = sectionItemProperty.GetValue(sectionItem);
                            if (itemPropValue != null)
                            {
                                // A single string is wrapped in a one-element array, so both
                                // property types are checked the same way below.
                                String[] values;
                                if (itemPropValue.GetType() == typeof(XConfigurationValueList))
                                    values = ((XConfigurationValueList)itemPropValue).ToArray();
                                else
                                    values = new String[] { (String)itemPropValue };

                                // The allowed set is rebuilt for every item and property, so it
                                // always reflects the current keys of any referenced section.
                                HashSet<String> pickListValues = new HashSet<String>();
                                foreach (String pickListValue in attribute.PickListValueList)
                                {
                                    // An entry without the reference prefix is a literal allowed
                                    // value. Example: with the entries "Low" and "High", the value
                                    // "Mid" is reported and "High" passes.
                                    if (!pickListValue.StartsWith(XConfiguration.ReferencePickListToken))
                                    {
                                        pickListValues.Add(pickListValue);
                                        continue;
                                    }

                                    Object configurationItemSectionRef;
                                    // The rest of the entry after the prefix is a section name.
                                    // Every key of that section becomes an allowed value.
                                    String refSectionName = pickListValue.Substring(XConfiguration.ReferencePickListToken.Length);
                                    if (!sections.TryGetValue(refSectionName, out configurationItemSectionRef))
                                    {
                                        XConfiguration.AppendConfigurationError(ref exception,
                                            $"Referenced Section '{refSectionName}' does not exist");
                                        continue;
                                    }

                                    XConfigurationItemSection configurationItemSection = configurationItemSectionRef as XConfigurationItemSection;
                                    if (configurationItemSection == null)
                                    {
                                        XConfiguration.AppendConfigurationError(ref exception,
                                            $"Referenced Section '{refSectionName}' must be a DFX Configuration Section");
                                        continue;
                                    }

                                    // Only keys are added, not item values, so a value must match
                                    // an item name in the referenced section.
                                    foreach (var refSectionKey in configurationItemSection.Keys)
                                        pickListValues.Add(refSectionKey);
                                }

                                // Every value of a value list is checked, and each value that
                                // fails adds its own error.
                                foreach (String value in values)
                                {
                                    // An empty string always passes, so blank values are never
                                    // rejected by a pick list.
                                    if ((value == String.Empty) || pickListValues.Contains(value))
                                        continue;

                                    // The error lists every allowed value, joined with commas in
                                    // the set's enumeration order. That order is not guaranteed to
                                    // match the declared pick-list order.
                                    StringBuilder valueList = new StringBuilder();
                                    foreach (var v in pickListValues)
                                        valueList.AppendField(",", v, false);

                                    XConfiguration.AppendConfigurationError(ref exception,
                                        $"[{sectionsKvp.Key}/{sectionItemKvp.Key}/{sectionItemProperty.Name}] property value '{
                                        value}' is not a member of the valid values list {valueList.ToString()}");
                                }
                            }
                        }
                    }
                }
            }
        }
        #endregion
    }
}
