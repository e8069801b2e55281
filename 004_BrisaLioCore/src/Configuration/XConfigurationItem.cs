using System;
using System.Collections.Generic;
using System.Text;
using System.Reflection;

namespace BrisaLio.Core.Configuration
{
    /// <summary>
    /// <para>Configuration item objects are the fundamental building blocks of SAF configuration. These
    /// objects are created solely through the Configuration Manager and are never returned directly as
    /// the result of SAF configuration API calls. Rather configuration item objects themselves
    /// contain immutable runtime properties (fields associated with their element within a SAF
    /// configuration file).
    /// </para>
    /// <para>
    /// Any SAF components requiring either system defined or custom configuration that doesn't
    /// change during the execution of applications and services are ideal use cases for SAF.
    /// </para>
    /// <para>New configuration functionality can be entirely defined through SAF configuration file and
    /// included configuration item class objects or can extend the class functionality by
    /// inheriting from XConfigurationItem and adding new XConfigurationProperty attributes.</para>
    /// </summary>
    [Serializable]
    public abstract class XConfigurationItem
    {
        /// <summary>
        /// Name has no default and stays null when the parameterless constructor is used; the other
        /// texts default to empty strings.
        /// </summary>
        private string _name;
        private string _className = string.Empty;
        private string _description = string.Empty;

        private string _friendlyName = string.Empty;

        private string _comment = string.Empty;

        /// <summary>
        /// Default constructor required for serialization
        /// </summary>
        public XConfigurationItem()
        {}

        /// <summary>
        /// Creates new instance of configuration item.
        /// </summary>
        /// <param name="name">Required name that uniquely identifies this instance of the configuration item (when combined with containing xml section element name).</param>
        /// <param name="friendlyName">Display name of the configuration item</param>
        /// <param name="description">Description of the configuration item</param>
        public XConfigurationItem(string name, string friendlyName, string description)
        {
            // Name must be non-blank because it identifies the item within its section.
            XArgumentChecker.ThrowIfNullOrWhitespace(name, "name");
            _name = name;
            _description = description;
            _friendlyName = friendlyName;
        }

        /// <summary>
        /// Required name that identifies configuration item in the configuration file; corresponds to XML 'Name' attribute.
        /// </summary>
        public string Name
        {
            get { return _name; }
        }

        [XConfigurationProperty("", false, ValidDirectives = XConfigurationDirectives.LanguageString)]
        public virtual string FriendlyName
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(_friendlyName))
                    return _friendlyName;

                // Falls back to Name and caches it in the field, so a blank friendly name reads as
                // the name.
                return _friendlyName = Name;
            }
        }

        [XConfigurationProperty("", false, ValidDirectives = XConfigurationDirectives.LanguageString)]
        public virtual string Description
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(_description))
                    return _description;

                // Falls back through FriendlyName, so an item with neither gets its Name as
                // description.
                return _description = FriendlyName;
            }
        }

        [XConfigurationProperty("", false, ValidDirectives = XConfigurationDirectives.LanguageString)]
        public virtual string Comment
        {
            get { return _comment; }
        }

        public virtual string Key
        {
            get { return _name; }
        }

        /// <summary>
        /// Allows for validations on individual item that cannot be performed by the configuration marshaller.
        /// </summary>
        /// <param name="sectionName"></param>
        /// <param name="exception"></param>
        public virtual bool ValidateConfigurationItem(string sectionName, ref XConfigurationException exception)
        {
            return true;
        }

        public virtual bool ValidateReferences(string sectionName, Dictionary<string, object> sections, ref XConfigurationException exception)
        {
            return true;
        }

        /// <summary>
        /// Checks that every name in the list exists in the referenced section, reporting each
        /// missing one rather than stopping at the first.
        /// </summary>
        public static bool ValidateReferencesHelper(string sectionName, string itemName, string propertyName, XConfigurationList<string> names,
            string referenceSectionName, Dictionary<string, object> sections, ref XConfigurationException exception)
        {
            // A null or empty list, or one whose first entry is empty, counts as no reference and
            // passes.
            if (names == null || names.Count == 0 || String.IsNullOrEmpty(names[0]))
                return true;   // no names to reference opertion passes

            XConfigurationItemSection configurationsection;
            // A missing section, or one that is not an XConfigurationItemSection, fails the whole
            // check.
            if (!TryGetConfigurationSection(sections, referenceSectionName, out configurationsection))
            {
                XConfiguration.AppendConfigurationError(ref exception, string.Format(
                    "[{0}/{1}/{2}] Referenced section '{3}'", sectionName, itemName, propertyName, referenceSectionName));
                return false;
            }

            bool valid = true;
            foreach (string name in names)
            {
                if (!configurationsection.ContainsKey(name))
                {
                    XConfiguration.AppendConfigurationError(ref exception, string.Format(
                        "[{0}/{1}/{2}] Item '{3}' not found in referenced section '{4}'", sectionName, itemName, propertyName, name, referenceSectionName));
                    valid = false;
                }
            }

            return valid;
        }

        /// <summary>
        /// Single-name form; a null or empty name passes.
        /// </summary>
        public static bool ValidateReferencesHelper(string sectionName, string itemName, string propertyName, string name,
            string referenceSectionName, Dictionary<string, object> sections, ref XConfigurationException exception)
        {
            // if there is not name to validate, return true because that's the configurations intent 
            // (usually things are optional)
            if (string.IsNullOrEmpty(name))
                return true;

            XConfigurationItemSection configurationsection;
            if (!TryGetConfigurationSection(sections, referenceSectionName, out configurationsection))
            {
                XConfiguration.AppendConfigurationError(ref exception, string.Format(
                    "[{0}/{1}/{2}] Referenced section '{3}'", sectionName, itemName, propertyName, referenceSectionName));

                return false;
            }

            if (!configurationsection.ContainsKey(name))
            {
                XConfiguration.AppendConfigurationError(ref exception, string.Format(
                    "[{0}/{1}/{2}] Item '{3}' not found in referenced section '{4}'", sectionName, itemName, propertyName, name, referenceSectionName));

                return false;
            }

            return true;
        }

        public static bool TryGetConfigurationSection(Dictionary<string, object> sections
            , string sectionName, out XConfigurationItemSection readonlySection)
        {
            object section;
            if (!sections.TryGetValue(sectionName, out section))
            {
                readonlySection = null;
                return false;
            }

            // The section dictionary holds other kinds of sections too, so a failed cast is
            // treated as not found.
            var itemSection = section as XConfigurationItemSection;

            if (itemSection == null)
            {
                readonlySection = null;
                return false;
            }
            else
            {
                readonlySection = itemSection;
                return true;
            }
        }

        public static bool TryGetConfigurationItem<T>(XConfigurationItemSection section
            , string itemName, out T configurationItem) where T : XConfigurationItem
        {
            XConfigurationItem configurationItemBase;
            if (!section.Find(itemName, out configurationItemBase))
            {
                configurationItem = null;
                return false;
            }

            // A direct cast throws InvalidCastException if the found item is not of type T.
            configurationItem = (T)configurationItemBase;
            return true;
        }

        /// <summary>
        /// Basic but effective abstract information about this configuration item object instance.
        /// </summary>
        /// <returns>(ClassName) Name="{name}" where "ClassName" and "Name"
        /// are abstract and get corresponding values from the constructed instance of the concrete type.</returns>
        public override string ToString()
        {
            string fullTypeName = base.ToString();
            // Keeps only the simple type name, such as "MyItem" from "Ns.Sub.MyItem".
            fullTypeName = fullTypeName.Substring(fullTypeName.LastIndexOf(".") + 1);

            return String.Format("({0}) Name=\"{1}\"", fullTypeName, Name);
        }

        /// <summary>
        /// This method examines the public properties of this XConfigurationItem and returns the debug information
        /// associated with those properties. Overridden implementations should call this
        /// base type functionality first then follow with self debug information. The 'lineSeparator'
        /// is passed to provided flexibility for the caller to control line termination for Console output
        /// versus debug logging for example. This method uses XConfigurationProperty attributes only to find
        /// debug information to append to the 'dump'.
        /// </summary>
        /// <param name="lineSeparator">Characters to terminate lines in the debug output.</param>
        /// <returns>A string (formatted with the 'lineSeparator' parameter) that contains 'Dump' information for the
        /// current XConfigurationItem instance.</returns>
        public virtual string Dump(string lineSeparator)
        {
            Type configItemTyp = GetType();
            StringBuilder dump = new StringBuilder(1000); // just choose a reasonable initial capacity

            dump.Append("Configuration Item Type = ");
            dump.Append(configItemTyp.Name);
            dump.Append(lineSeparator);

            dump.Append("Name = ");
            dump.Append(Name);
            dump.Append("  (string)");
            dump.Append(lineSeparator);

            // Get the public properties of the configuration item type
            PropertyInfo[] properties = configItemTyp.GetProperties();

            // iterate over the property infos
            foreach (PropertyInfo propertyInfo in properties)
            {
                // get the custom attributes of the current property
                Object[] customAttributes = propertyInfo.GetCustomAttributes(true);

                XConfigurationPropertyAttribute foundXmlElementAttribute = null;

                // look for the first XConfigurationPropertyAttribute on the current property
                foreach (object customAttribute in customAttributes)
                {
                    foundXmlElementAttribute = customAttribute as XConfigurationPropertyAttribute;

                    // break on first XConfigurationPropertyAttribute found
                    if (foundXmlElementAttribute != null) break;
                }

                // when an XConfigurationPropertyAttribute is found for the property being investigated...
                if (foundXmlElementAttribute != null)
                {
                    dump.Append(propertyInfo.Name);
                    dump.Append(" = ");

                    object value = propertyInfo.GetValue(this, null);

                    if (value != null)
                    {
                        dump.Append("\"");
                        dump.Append(value.ToString());
                        dump.Append("\"");
                    }
                    else
                        dump.Append("<null>");

                    dump.Append("  (");
                    dump.Append(propertyInfo.PropertyType.Name);
                    dump.Append(") ");
                    dump.Append(lineSeparator);
                }
            }

            return dump.ToString();
        }

        /// <summary>
        /// This method is not implemented at this time.
        /// </summary>
        /// <returns>Throws not implemented exception</returns>
        /// <exception cref="System.NotImplementedException" />
        public string ToXmlString()
        {
            throw new NotImplementedException("ToXmlString() is not implemented.");
        }

        /// <summary>
        /// See ToXmlString()
        /// </summary>
        /// <param name="xml"></param>
        /// <exception cref="System.NotImplementedException" />
        public void FromXmlString(string xml)
        {
            throw new NotImplementedException("FromXmlString(string xml) is not implemented.");
        }

        /// <summary>
        /// Reflects on the properties adorned with Configuration attributes and builds up string of properties and values.
        /// </summary>
        /// <remarks>The base property always outputs the configuration item object's name first as its first property</remarks>
        public virtual string DebugView
        {
            get { return Dump("\r\n"); }
        }

        /// <summary>
        /// Custom reference checks run first; parameter-set references are checked only if they
        /// pass, because &amp;&amp; short-circuits.
        /// </summary>
        internal bool ValidateReferencesInternal(string sectionName, Dictionary<string, object> sections, ref XConfigurationException exception)
        {
            return ValidateReferences(sectionName, sections, ref exception)
                && _ValidateParameterSetReferences(sectionName, Name, sections, ref exception);
        }

        /// <summary>
        /// Validates references in every attributed property whose value is an
        /// XConfigurationParameterSet, checking them all to report every error.
        /// </summary>
        private bool _ValidateParameterSetReferences(string sectionName, string itemName, Dictionary<string, object> sections, ref XConfigurationException exception)
        {
            bool valid = true;

            foreach (PropertyInfo propertyInfo in GetType().GetProperties())
            {
                XConfigurationPropertyAttribute configurationAttribute = null;
                foreach (object customAttribute in propertyInfo.GetCustomAttributes(true))
                {
                    configurationAttribute = customAttribute as XConfigurationPropertyAttribute;
                    if (configurationAttribute != null) break;
                }

                if (configurationAttribute == null)
                    continue;

                var parameterSet = propertyInfo.GetValue(this, null) as XConfigurationParameterSet;
                if (parameterSet != null && !parameterSet.ValidateReferences(sectionName, itemName, propertyInfo.Name, sections, ref exception))
                    valid = false;
            }

            return valid;
        }
    }
}
