// Stands in for Eto.Serialization.Xaml (not served here): XamlReader.Load(instance) reads the
// .xeto layout embedded next to the instance's class (a resource whose name ends in
// "<ClassName>.xeto"), sets the root's properties, builds the child widgets, puts each into its
// parent's content property (Eto's ContentPropertyAttribute), assigns x:Name/ID elements to the
// owner's fields and wires event attributes to the owner's methods of that name.
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Eto.Serialization.Xaml
{
    public static class XamlReader
    {
        private const string EtoNamespace = "http://schema.picoe.ca/eto.forms";
        private const string XamlNamespace = "http://schemas.microsoft.com/winfx/2006/xaml";
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        public static T Load<T>(T instance) where T : Widget
        {
            Type type = instance.GetType();
            Assembly assembly = type.Assembly;
            string resource = assembly.GetManifestResourceNames().FirstOrDefault(n => n.EndsWith("." + type.Name + ".xeto", StringComparison.Ordinal))
                ?? throw new InvalidOperationException($"No layout '{type.Name}.xeto' is embedded in {assembly.GetName().Name}");
            using (Stream stream = assembly.GetManifestResourceStream(resource))
                return Load(stream, instance);
        }

        public static T Load<T>(Stream stream, T instance) where T : Widget
        {
            XElement root = XDocument.Load(stream).Root;
            Populate(instance, root, instance);
            return instance;
        }

        private static void Populate(object target, XElement element, object owner)
        {
            Type type = target.GetType();
            foreach (XAttribute attribute in element.Attributes())
            {
                if (attribute.IsNamespaceDeclaration)
                    continue;
                string name = attribute.Name.LocalName;
                if (name == "Name" && attribute.Name.NamespaceName == XamlNamespace || name == "ID" && attribute.Name.Namespace == XNamespace.None)
                {
                    if (target is Widget widget)
                        widget.ID = attribute.Value;
                    if (target != owner)
                    {
                        FieldInfo field = owner.GetType().GetField(attribute.Value, Members);
                        if (field != null)
                            field.SetValue(owner, target);
                        else
                            owner.GetType().GetProperty(attribute.Value, Members)?.SetValue(owner, target);
                    }
                    continue;
                }
                if (attribute.Name.Namespace != XNamespace.None)
                    continue;
                EventInfo eventInfo = type.GetEvent(name, Members);
                if (eventInfo != null)
                {
                    MethodInfo handler = owner.GetType().GetMethod(attribute.Value, Members)
                        ?? throw new InvalidOperationException($"{owner.GetType().Name} has no method '{attribute.Value}' for event {name}");
                    eventInfo.AddEventHandler(target, Delegate.CreateDelegate(eventInfo.EventHandlerType, owner, handler));
                    continue;
                }
                PropertyInfo property = type.GetProperty(name, Members)
                    ?? throw new InvalidOperationException($"{type.Name} has no property or event '{name}'");
                property.SetValue(target, Convert(attribute.Value, property.PropertyType));
            }

            foreach (XElement child in element.Elements())
            {
                string localName = child.Name.LocalName;
                int dot = localName.IndexOf('.');
                if (dot > 0)
                {
                    PropertyInfo property = type.GetProperty(localName.Substring(dot + 1), Members)
                        ?? throw new InvalidOperationException($"{type.Name} has no property '{localName}'");
                    foreach (XElement value in child.Elements())
                        AddToProperty(target, property, Create(value, owner));
                    continue;
                }
                var content = type.GetCustomAttributes(typeof(ContentPropertyAttribute), true).OfType<ContentPropertyAttribute>().FirstOrDefault()
                    ?? throw new InvalidOperationException($"{type.Name} takes no child elements");
                AddToProperty(target, type.GetProperty(content.Name, Members), Create(child, owner));
            }
        }

        private static object Create(XElement element, object owner)
        {
            Type type = ResolveType(element.Name);
            object instance = Activator.CreateInstance(type);
            Populate(instance, element, owner);
            return instance;
        }

        private static Type ResolveType(XName name)
        {
            string ns = name.NamespaceName;
            if (ns == EtoNamespace || ns.Length == 0)
                return typeof(Widget).Assembly.GetType("Eto.Forms." + name.LocalName)
                    ?? typeof(Widget).Assembly.GetType("Eto.Drawing." + name.LocalName)
                    ?? throw new InvalidOperationException($"Unknown Eto type '{name.LocalName}'");
            // clr-namespace:Some.Namespace;assembly=Some.Assembly
            string[] parts = ns.Substring(ns.IndexOf(':') + 1).Split(';');
            string assemblyName = parts.Length > 1 ? parts[1].Substring(parts[1].IndexOf('=') + 1) : null;
            Assembly assembly = assemblyName != null ? Assembly.Load(assemblyName) : Assembly.GetEntryAssembly();
            return assembly.GetType(parts[0] + "." + name.LocalName)
                ?? throw new InvalidOperationException($"Unknown type '{parts[0]}.{name.LocalName}'");
        }

        private static void AddToProperty(object target, PropertyInfo property, object value)
        {
            object current = property.GetValue(target);
            if (current is IList || current != null && current.GetType().GetMethod("Add") != null && !(current is Eto.Forms.Control))
            {
                var adds = current.GetType().GetMethods().Where(m => m.Name == "Add" && m.GetParameters().Length == 1).ToList();
                MethodInfo add = adds.FirstOrDefault(m => m.GetParameters()[0].ParameterType.IsInstanceOfType(value)) ?? adds.First();
                add.Invoke(current, new[] { Coerce(value, add.GetParameters()[0].ParameterType) });
                return;
            }
            property.SetValue(target, Coerce(value, property.PropertyType));
        }

        /// <summary>Applies the target type's implicit conversion (a Control into a StackLayoutItem or TableCell).</summary>
        private static object Coerce(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value))
                return value;
            MethodInfo implicitOperator = type.GetMethods(BindingFlags.Public | BindingFlags.Static)
                .FirstOrDefault(m => m.Name == "op_Implicit" && m.ReturnType == type && m.GetParameters()[0].ParameterType.IsInstanceOfType(value));
            return implicitOperator != null ? implicitOperator.Invoke(null, new[] { value }) : value;
        }

        private static object Convert(string text, Type type)
        {
            Type underlying = Nullable.GetUnderlyingType(type) ?? type;
            if (underlying == typeof(string) || underlying == typeof(object))
                return text;
            if (underlying.IsEnum)
                return Enum.Parse(underlying, text, true);
            int[] numbers = text.Contains(',') || underlying.Namespace == "Eto.Drawing"
                ? Array.ConvertAll(text.Split(','), n => int.Parse(n.Trim(), System.Globalization.CultureInfo.InvariantCulture)) : null;
            if (underlying == typeof(Eto.Drawing.Size))
                return new Eto.Drawing.Size(numbers[0], numbers[numbers.Length - 1]);
            if (underlying == typeof(Eto.Drawing.Point))
                return new Eto.Drawing.Point(numbers[0], numbers[numbers.Length - 1]);
            if (underlying == typeof(Eto.Drawing.Padding))
                return numbers.Length == 4 ? new Eto.Drawing.Padding(numbers[0], numbers[1], numbers[2], numbers[3])
                    : numbers.Length == 2 ? new Eto.Drawing.Padding(numbers[0], numbers[1]) : new Eto.Drawing.Padding(numbers[0]);
            return System.Convert.ChangeType(text, underlying, System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
