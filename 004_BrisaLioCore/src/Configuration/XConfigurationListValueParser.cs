/*
 * Turns one delimited configuration string into a typed list for a list-typed property. The value
 * is split on the attribute's ListDelimiter. When the element type is XConfigurationItem or a
 * subclass, each piece is split into name-value pairs and given a class type, either from its
 * ClassName pair looked up in the item-classes special section or from the declared element type.
 * XConfigurationItemClassFactory then builds the item and the item validates itself. Any other
 * element type is handed to that type's value parser, taken from or added to the shared parser
 * dictionary. Items enter the list through a non-public AddReflective method, called through a
 * compiled delegate cached per list type.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;
using System.Linq;

namespace BrisaLio.Core.Configuration
{
    public sealed class XConfigurationListValueParser: XConfigurationPropertyValueParser
    {
        /// <summary>
        /// Keyed by the list's runtime type or one of its base types; a failed lookup is cached
        /// too, as a null entry.
        /// </summary>
        private static ConcurrentDictionary<Type, FastMethodInfo> typeAddReflexiveCache =
            new ConcurrentDictionary<Type, FastMethodInfo>();

        /// <summary>
        /// Wraps a MethodInfo in a compiled expression-tree delegate taking (object instance,
        /// object[] arguments), so repeated calls skip MethodInfo.Invoke; one instance is built per
        /// list type and reused from typeAddReflexiveCache.
        /// </summary>
        public class FastMethodInfo
        {
            public FastMethodInfo(MethodInfo methodInfo)
            {
                var paramInstance = Expression.Parameter(typeof(object), "instance");
                var paramArguments = Expression.Parameter(typeof(object[]), "arguments");

                var argumentExpressions = new List<Expression>();
                var paramInfos = methodInfo.GetParameters();
                for (var i = 0; i < paramInfos.Length; i++)
                {
                    var paramInfo = paramInfos[i];
                    // Each argument is read from its array slot and cast to the declared parameter
                    // type, so a wrong-typed argument fails with InvalidCastException at call
                    // time, and an array shorter than the parameter list fails on the index.
                    argumentExpressions.Add(Expression.Convert(Expression.ArrayIndex(paramArguments, Expression.Constant(i)), paramInfo.ParameterType));
                }

                // A static method is called with no target; otherwise the object instance is cast
                // to the method's ReflectedType before the call.
                var methodCall = Expression.Call(methodInfo.IsStatic ? null : Expression.Convert(paramInstance, methodInfo.ReflectedType), methodInfo, argumentExpressions);
                // A void call cannot be converted to object, so it is compiled as a VoidDelegate
                // and wrapped to return null, giving both cases the same ReturnValueDelegate
                // shape.
                if (methodCall.Type == typeof(void))
                {
                    var lambda = Expression.Lambda<VoidDelegate>(methodCall, paramInstance, paramArguments);
                    var voidDelegate = lambda.Compile();
                    Delegate = (instance, arguments) =>
                    {
                        voidDelegate(instance, arguments);
                        return null;
                    };
                }
                else
                {
                    // This conversion boxes a value-type return so every result fits the
                    // object-returning delegate.
                    var castMethodCall = Expression.Convert(methodCall, typeof(object));
                    var lambda = Expression.Lambda<ReturnValueDelegate>(castMethodCall, paramInstance, paramArguments);
                    Delegate = lambda.Compile();
                }
            }

            private delegate void VoidDelegate(object instance, object[] arguments);

            private delegate object ReturnValueDelegate(object instance, object[] arguments);

            private ReturnValueDelegate Delegate { get; }

            /// <summary>
            /// Passes the arguments array straight to the compiled delegate; for AddReflective it
            /// is a one-element array holding the item.
            /// </summary>
            public object Invoke(object instance, params object[] arguments)
            {
                return Delegate(instance, arguments);
            }
        }

        /// <summary>
        /// In the XConfigurationItem branch, the result turns false when an element fails pair
        /// resolution, lacks a Name, lacks a required ClassName, names an unknown class or fails
        /// its own validation. Each error is appended to exception and the loop moves on, so every
        /// bad element is reported in one pass.
        /// </summary>
        public override sealed bool ParseValue(out object parsedPropertyValue,
            XConfigurationPropertyDescriptor configurationPropertyDescriptor,
            XConfigurationDirectiveTokens configurationDirectiveTokens, XSpecialConfigurationSections specialSections,
            IXConfigurationEncryptionProvider encryptionProvider,
            IDictionary<Type, XConfigurationPropertyValueParser> propertyValueParsers,
            ref XConfigurationException exception)
        {
            bool parseSucceeded = true;

            // Type is confirmed to be IList<> generic list by time we get here so this
            // is safe from exceptions.
            var listType = configurationPropertyDescriptor.PropertyInfo.PropertyType;

            // Use activator to construct instance of list and create instances of items
            var list = XActivator.CreateInstance(listType, true);

            // Get type of items in the list (may be configuration items or primitive)
            var listItemType = configurationPropertyDescriptor.PropertyInfo.PropertyType.GenericTypeArguments[0];

            var unparsedValue = configurationPropertyDescriptor.UnparsedValue;

            // If empty of null then return new list, can't be empty if minOccurs = 1 but that will be caught in
            // validation
            if (string.IsNullOrWhiteSpace(unparsedValue))
            {
                // The new empty list comes from the same XActivator call as a filled one, so its
                // concrete type matches the property type.
                parsedPropertyValue = list;
                return parseSucceeded;
            }

            // Break the value into items representing what will be a list of named-set objects "{name:value}, {name:value}...
            var listDelimiter = configurationPropertyDescriptor.ConfigurationPropertyAttribute.ListDelimiter;
            // RemoveEmptyEntries drops empty pieces: with a "," delimiter, "a,,b," yields two
            // elements, "a" and "b".
            var listItmesUnparsed = unparsedValue.Split(new[] { listDelimiter }, StringSplitOptions.RemoveEmptyEntries);

            // if the list is of type XConfigurationItem or derivatives then work with it directly
            if (listItemType == typeof(XConfigurationItem) || listItemType.IsSubclassOf(typeof(XConfigurationItem)))
            {
                foreach (var listItemUnparsed in listItmesUnparsed)
                {
                    // Resolve name-value pairs
                    string classNameValue;
                    Dictionary<string, string> namedValues;

                    // Splits one element into name-value pairs using SetDelimiter and
                    // PairDelimiter, passing along the directive tokens, special sections and
                    // encryption provider. On failure the element is skipped and the whole result
                    // is marked failed.
                    if (!ResolvePropertyValuePairs(configurationPropertyDescriptor.XmlSectionName,
                        configurationPropertyDescriptor.XmlSectionElementName,
                        configurationPropertyDescriptor.PropertyName, listItemUnparsed,
                        configurationPropertyDescriptor.ConfigurationPropertyAttribute.SetDelimiter,
                        configurationPropertyDescriptor.ConfigurationPropertyAttribute.PairDelimiter,
                        configurationDirectiveTokens, specialSections, encryptionProvider, out namedValues,
                        ref exception))
                    {
                        parseSucceeded = false;
                        continue;
                    }

                    // Get name of new item to be added to list
                    string listItemName = null;
                    // The Name pair becomes listItemName, which appears in the later error
                    // messages and is passed to _AddItemToList.
                    if (
                        !namedValues.TryGetValue(XConfiguration.NameAttrName, out listItemName) ||
                        string.IsNullOrWhiteSpace(listItemName))
                    {
                        XConfiguration.AppendConfigurationError(ref exception,
                            string.Format(
                                "[{0}/{1}/{2}] Each item of Configuration List of type XConfigurationItem or derivative must provide the 'Name' attribute",
                                configurationPropertyDescriptor.XmlSectionName,
                                configurationPropertyDescriptor.XmlSectionElementName,
                                configurationPropertyDescriptor.PropertyName));
                        parseSucceeded = false;
                        continue;
                    }

                    if (!namedValues.TryGetValue(XConfiguration.ClassNameAttrName, out classNameValue))
                        classNameValue = null;

                    Type classType = listItemType;
                    // ClassName is required only when the declared element type is the abstract
                    // base itself. For a subclass, the declared type is used unless a ClassName
                    // pair overrides it.
                    if (listItemType == typeof(XConfigurationItem) && string.IsNullOrWhiteSpace(classNameValue))
                    {
                        XConfiguration.AppendConfigurationError(ref exception, string.Format(
                            "[{0}/{1}/{2}/{3}] Missing required property '{4}'.",
                            configurationPropertyDescriptor.XmlSectionName,
                            configurationPropertyDescriptor.XmlSectionElementName,
                            configurationPropertyDescriptor.PropertyName, listItemName,
                            XConfiguration.ClassNameAttrName));
                        parseSucceeded = false;
                        continue;
                    }

                    if (!string.IsNullOrWhiteSpace(classNameValue))
                    {
                        {
                            XConfigurationItemSection itemClassConfigurationSection;
                            var itemClassSectionFound = specialSections.TryGetSection(XConfiguration.ConfigurationItemClassesSectionName,
                                out itemClassConfigurationSection);
                            // Finds the class entry by Name among the item-classes section's
                            // values. A missing section, a missing entry, or an entry that is not
                            // XConfigurationItemClassConfigurationItem all give null and lead to
                            // the same "not found" error.
                            var configurationItem = !itemClassSectionFound || itemClassConfigurationSection == null ? null
                                : itemClassConfigurationSection.Values.FirstOrDefault(classItem => classItem.Name == classNameValue)
                                as XConfigurationItemClassConfigurationItem;
                            if (configurationItem == null)
                            {
                                XConfiguration.AppendConfigurationError(ref exception, string.Format(
                                    "[{0}/{1}/{2}/{3}] ClassName '{4}' not found in {5} section",
                                    configurationPropertyDescriptor.XmlSectionName,
                                    configurationPropertyDescriptor.XmlSectionElementName,
                                    configurationPropertyDescriptor.PropertyName, listItemName, classNameValue,
                                    XConfiguration.ConfigurationItemClassesSectionName));
                                parseSucceeded = false;
                                continue;
                            }

                            // The type registered for that ClassName replaces the declared element
                            // type for this one element only.
                            classType = configurationItem.ClassType;
                        }
                    }

                    // The factory receives the section, element and property names along with the
                    // pairs, so errors it appends carry the same bracketed location prefix.
                    var item = XConfigurationItemClassFactory.CreateChildItem(classType, namedValues,
                        configurationPropertyDescriptor.XmlSectionName,
                        configurationPropertyDescriptor.XmlSectionElementName,
                        configurationPropertyDescriptor.PropertyName,
                        configurationDirectiveTokens, specialSections, encryptionProvider, propertyValueParsers,
                        ref exception);

                    // Only items that pass their own ValidateConfigurationItem reach the list; a
                    // failing item is left out and marks the result failed.
                    if (!item.ValidateConfigurationItem(configurationPropertyDescriptor.XmlSectionName, ref exception))
                        parseSucceeded = false;
                    else
                        _AddItemToList(listType, list, configurationPropertyDescriptor.XmlSectionName,
                            configurationPropertyDescriptor.XmlSectionElementName,
                            configurationPropertyDescriptor.PropertyName,
                            listItemName, item, ref exception);
                }
            }
            else
            {
                // the list is a less flexible IList<T>, so we process it accordingly

                // if the value type parser known to this instance has not already been cached
                XConfigurationPropertyValueParser itemValueParser;
                // The element parser is looked up by element type in the shared dictionary. On a
                // miss, the factory's known parser type is instantiated and stored, so later lists
                // with the same element type reuse it.
                if (!propertyValueParsers.TryGetValue(listItemType, out itemValueParser))
                {
                    var knownParserType = XConfigurationItemClassFactory.GetKnownPropertyValueParserType(listItemType);
                    itemValueParser = (XConfigurationPropertyValueParser)XActivator.CreateInstance(knownParserType, true);
                    propertyValueParsers[listItemType] = itemValueParser;
                }

                foreach (var listItemUnparsed in listItmesUnparsed)
                {
                    object parsedValue = null;

                    // Create a configuration directive with list item name so parser can access the information needed.
                    var listItemDescriptor = new XConfigurationPropertyDescriptor(
                        configurationPropertyDescriptor.XmlSectionName,
                        configurationPropertyDescriptor.XmlSectionElementName, listItemUnparsed,
                        configurationPropertyDescriptor.ConfigurationPropertyAttribute,
                        configurationPropertyDescriptor.PropertyInfo);

                    // Each piece gets its own descriptor holding the piece as UnparsedValue but
                    // the same attribute and PropertyInfo, so the element parser sees one item at
                    // a time; only values it parses successfully are added.
                    if (itemValueParser.ParseValue(out parsedValue, listItemDescriptor, configurationDirectiveTokens,
                        specialSections, encryptionProvider, propertyValueParsers, ref exception))
                    {
                        _AddItemToList(listType, list, configurationPropertyDescriptor.XmlSectionName,
                            configurationPropertyDescriptor.XmlSectionElementName,
                            configurationPropertyDescriptor.PropertyName, "List Item", parsedValue, ref exception);
                    }
                }
            }

            // On failure the out value is null and the partly filled list is discarded.
            parsedPropertyValue = null;
            if (parseSucceeded)
                parsedPropertyValue = list;

            return parseSucceeded;
        }

        /// <summary>
        /// Walks from listType up the base-type chain to the first type on which GetMethod finds a
        /// non-public instance AddReflective method, calls it once with the item, and stops. If the
        /// chain reaches object first, the loop ends without adding.
        /// </summary>
        private static void _AddItemToList(Type listType, object list,
            string sectionName, string itemName, string propertyName, string listItemName, object listItem, ref XConfigurationException exception)
        {
            while(listType != typeof(object))
            {
                FastMethodInfo methodInfo;

                // Lookup and insertion share one lock, so concurrent callers build at most one
                // delegate per type. A miss is stored as null, so a type without AddReflective is
                // not searched again.
                lock (typeAddReflexiveCache)
                {
                    if (!typeAddReflexiveCache.TryGetValue(listType, out methodInfo))
                    {
                        // GetMethod by name alone throws AmbiguousMatchException if the type has
                        // more than one AddReflective overload.
                        var addMethod = listType.GetMethod("AddReflective",
                            BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.InvokeMethod);
                        methodInfo = addMethod == null ? null : new FastMethodInfo(addMethod);
                        typeAddReflexiveCache.TryAdd(listType, methodInfo);
                    }
                }

                if(methodInfo == null)
                {
                    listType = listType.BaseType;
                }
                else
                {
                    try
                    {
                        methodInfo.Invoke(list, new object[] { listItem });
                    }
                    catch (Exception e)
                    {
                        // An exception thrown inside AddReflective is recorded as a configuration
                        // error with its type name and full text instead of propagating to the
                        // caller.
                        XConfiguration.AppendConfigurationError(ref exception,
                            string.Format("[{0}/{1}/{2}/{3}] {4} occurred. Error: {5}", sectionName, itemName,
                            propertyName, listItemName, e.GetType().Name, e.ToString()));
                    }

                    // Returns after the first AddReflective found, whether the call succeeded or
                    // not, so base types are not tried.
                    return;
                }
            }
        }
    }
}
