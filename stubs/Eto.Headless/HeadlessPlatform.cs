// Stands in for an Eto.Forms platform (Gtk/Wpf/Mac are not served here): a headless platform. One
// generic proxy serves every handler interface: it keeps the values set on it and gives them back,
// draws nothing, and raises the events a real window raises (load, shown, closing, closed) when a
// window is shown or closed; a container passes loading on to its controls, so a control added to a
// loaded container is loaded. Application.Run processes invoked actions until Quit.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading;
using Eto.Forms;

namespace Eto.Headless
{
    public class HeadlessPlatform : Eto.Platform
    {
        public HeadlessPlatform()
        {
            foreach (Type handlerType in typeof(Widget).Assembly.GetTypes().Where(t => t.IsInterface && t.IsNested && t.Name == "IHandler"))
                Add(handlerType, () => HandlerProxy.Create(handlerType));
        }

        public override string ID => "headless";
        public override bool IsDesktop => true;
    }

    public class HandlerProxy : DispatchProxy
    {
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        private readonly ConcurrentDictionary<string, object> _values = new ConcurrentDictionary<string, object>();
        private static readonly BlockingCollection<Action> UiQueue = new BlockingCollection<Action>();
        private static volatile bool _quit;

        private Type _handlerType;

        public static object Create(Type handlerType)
        {
            object proxy = DispatchProxy.Create(handlerType, typeof(HandlerProxy));
            var handler = (HandlerProxy)proxy;
            handler._handlerType = handlerType;
            // Controls start enabled and visible, as on every platform.
            handler._values["Enabled"] = true;
            handler._values["Visible"] = true;
            // A container loads its children, so a control added to a loaded container is loaded.
            handler._values["RecurseToChildren"] = true;
            return proxy;
        }

        private Widget Widget => _values.TryGetValue("Widget", out object widget) ? (Widget)widget : null;

        protected override object Invoke(MethodInfo method, object[] args)
        {
            string name = method.Name;
            if (name.StartsWith("set_", StringComparison.Ordinal) && args.Length == 1)
            {
                string property = name.Substring(4);
                bool changed = !_values.TryGetValue(property, out object old) || !Equals(old, args[0]);
                _values[property] = args[0];
                // A loaded control raises the change events a user's edit would (SelectedIndex
                // also changes the selected value and key).
                if (changed && Widget is Control control && control.Loaded)
                {
                    Raise(control, "On" + property + "Changed", EventArgs.Empty);
                    if (property == "SelectedIndex")
                    {
                        Raise(control, "OnSelectedValueChanged", EventArgs.Empty);
                        Raise(control, "OnSelectedKeyChanged", EventArgs.Empty);
                    }
                }
                return null;
            }
            // A container's visual tree is its controls, so loading passes on to them.
            if (name == "get_VisualControls" && Widget is Eto.Forms.Container container)
                return container.Controls;
            if (name.StartsWith("get_", StringComparison.Ordinal) && args.Length == 0)
                return _values.TryGetValue(name.Substring(4), out object value) ? value : Default(method.ReturnType);

            switch (name)
            {
                case "ShowDialog":
                    if (_handlerType == typeof(MessageBox.IHandler))
                        return DefaultAnswer();
                    break;
                case "Show":
                case "ShowModal":
                case "ShowModalAsync":
                    Shown();
                    break;
                case "Close":
                    Closed();
                    break;
                case "Run":
                    if (Widget is Application application)
                        RunApplication(application);
                    break;
                case "Quit":
                    _quit = true;
                    UiQueue.Add(() => { });
                    break;
                case "Invoke":
                case "AsyncInvoke":
                    if (args.Length == 1 && args[0] is Action action)
                        action();
                    break;
            }
            return Default(method.ReturnType);
        }

        /// <summary>A message box is answered with its default button, as pressing Enter would.</summary>
        private DialogResult DefaultAnswer()
        {
            var buttons = _values.TryGetValue("Buttons", out object b) ? (MessageBoxButtons)b : MessageBoxButtons.OK;
            var defaultButton = _values.TryGetValue("DefaultButton", out object d) ? (MessageBoxDefaultButton)d : MessageBoxDefaultButton.Default;
            switch (defaultButton)
            {
                case MessageBoxDefaultButton.No: return DialogResult.No;
                case MessageBoxDefaultButton.Cancel: return DialogResult.Cancel;
                case MessageBoxDefaultButton.OK: // the same value as Yes
                    return buttons == MessageBoxButtons.YesNo || buttons == MessageBoxButtons.YesNoCancel ? DialogResult.Yes : DialogResult.Ok;
            }
            return buttons == MessageBoxButtons.YesNo || buttons == MessageBoxButtons.YesNoCancel ? DialogResult.Yes : DialogResult.Ok;
        }

        private static object Default(Type type)
        {
            if (type == typeof(void))
                return null;
            if (type.IsValueType)
                return Activator.CreateInstance(type);
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(IEnumerable<>))
                return Array.CreateInstance(type.GetGenericArguments()[0], 0);
            if (type == typeof(System.Threading.Tasks.Task))
                return System.Threading.Tasks.Task.CompletedTask;
            return null;
        }

        private static void Raise(object target, string method, EventArgs e)
        {
            for (Type type = target.GetType(); type != null; type = type.BaseType)
            {
                MethodInfo on = type.GetMethod(method, Members, null, new[] { e.GetType() }, null)
                    ?? type.GetMethod(method, Members, null, new[] { typeof(EventArgs) }, null);
                if (on != null)
                {
                    on.Invoke(target, new object[] { e });
                    return;
                }
            }
        }

        /// <summary>A window shown: it loads (pre-load, load, load complete; passed on to its controls), then its controls are shown.</summary>
        private void Shown()
        {
            if (!(Widget is Window window))
                return;
            foreach (string step in new[] { "OnPreLoad", "OnLoad", "OnLoadComplete" }.Where(step => step != "OnPreLoad" || !window.Loaded))
                Raise(window, step, EventArgs.Empty);
            foreach (Control control in new Control[] { window }.Concat(window.Children))
                Raise(control, "OnShown", EventArgs.Empty);
        }

        private void Closed()
        {
            if (!(Widget is Window window))
                return;
            var closing = new CancelEventArgs();
            Raise(window, "OnClosing", closing);
            if (!closing.Cancel)
                Raise(window, "OnClosed", EventArgs.Empty);
        }

        /// <summary>Initializes the application (which shows its main form) and runs queued actions until Quit.</summary>
        private static void RunApplication(Application application)
        {
            Raise(application, "OnInitialized", EventArgs.Empty);
            application.MainForm?.Show();
            while (!_quit)
                UiQueue.Take()();
        }
    }
}
