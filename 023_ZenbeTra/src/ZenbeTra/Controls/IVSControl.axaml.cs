/*
 * Loads the control's XAML markup, then passes its load, unload and data-context events to one
 * xBedded instance built in the constructor. That instance receives the changed-command value and
 * three private flags by reference, so those flags are state the control and xBedded share. The
 * rest of the class declares styled properties for bindings: a command with its parameter, and
 * five boolean switches that all start false.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.Threading;
using ZenbeTra.Constants;
using ZenbeTra.Core;
using ZenbeTra.Localization;
using ZenbeTra.Logging;
using ZenbeTra.Models.Configs;
using ZenbeTra.Models.Helper;
using ZenbeTra.Models.Protocols;
using ZenbeTra.Models.Protocols.Models;
using ZenbeTra.Services;
using ZenbeTra.Services.DeviceArtificialIntelligence.IVSService;
using System;
using System.Diagnostics.CodeAnalysis;

namespace ZenbeTra.Controls
{
    public class IVSControl : UserControl
    {
        /// <summary>
        /// Init-only, so it is assigned only during construction; every lifecycle override below
        /// calls through it.
        /// </summary>
        private XBedded xBedded { get; init; }
        /// <summary>
        /// Both flags start false and are passed by reference to the xBedded constructor.
        /// </summary>
        private bool _isLoaded, _canLoaded;
        /// <summary>
        /// Also passed by reference, with an explicit starting value of false.
        /// </summary>
        private bool _cannotUnsubscription = false;
        public IVSControl()
        {
            AvaloniaXamlLoader.Load(this);
            // The XAML load runs first, so a command set in the markup is the value passed here.
            // Later rebinding of IVSChangedCommand does not change this argument. The ref flags
            // let the constructor write straight into this control's fields.
            xBedded = new(IVSChangedCommand, ref _isLoaded, ref _canLoaded, ref _cannotUnsubscription);
        }
        /// <summary>
        /// Passes the DataContext current at load time, which may still be null.
        /// </summary>
        protected override void OnLoaded(RoutedEventArgs e) => xBedded.Loaded(DataContext);
        protected override void OnUnloaded(RoutedEventArgs e) => xBedded.Unloaded();

        /// <summary>
        /// Forwards the new DataContext on each change, including a change to null.
        /// </summary>
        protected override void OnDataContextChanged(EventArgs e) => xBedded.DataContextChanged(DataContext);

        #region Command
        /// <summary>
        /// TwoWay by default, so a binding with no explicit mode also writes a command set on the
        /// control back to its source.
        /// </summary>
        public static readonly StyledProperty<GeneralCommonCommand?> IVSChangedCommandProperty =
        AvaloniaProperty.Register<IVSControl, GeneralCommonCommand?>(nameof(IVSChangedCommand), defaultBindingMode: Avalonia.Data.BindingMode.TwoWay);
        public GeneralCommonCommand? IVSChangedCommand
        {
            get => GetValue(IVSChangedCommandProperty);
            set => SetValue(IVSChangedCommandProperty, value);
        }

        public static readonly StyledProperty<object?> IVSChangedCommandParameterProperty =
            AvaloniaProperty.Register<IVSControl, object?>(nameof(IVSChangedCommandParameter), defaultBindingMode: Avalonia.Data.BindingMode.TwoWay);
        public object? IVSChangedCommandParameter
        {
            get => GetValue(IVSChangedCommandParameterProperty);
            set => SetValue(IVSChangedCommandParameterProperty, value);
        }
        #endregion

        /// <summary>
        /// Uses the default one-way mode, so values flow from source to control unless a binding
        /// requests otherwise.
        /// </summary>
        public static readonly StyledProperty<bool> IsLinkageEnableProperty =
            AvaloniaProperty.Register<IVSControl, bool>(nameof(IsLinkageEnable), defaultValue: false);
        public bool IsLinkageEnable
        {
            get => GetValue(IsLinkageEnableProperty);
            set => SetValue(IsLinkageEnableProperty, value);
        }

        public static readonly StyledProperty<bool> IsIVSAlarmEventEnableProperty =
            AvaloniaProperty.Register<IVSControl, bool>(nameof(IsIVSAlarmEventEnable), defaultValue: false);
        public bool IsIVSAlarmEventEnable
        {
            get => GetValue(IsIVSAlarmEventEnableProperty);
            set => SetValue(IsIVSAlarmEventEnableProperty, value);
        }

        public static readonly StyledProperty<bool> IsIVSMotionDetectionEnableProperty =
            AvaloniaProperty.Register<IVSControl, bool>(nameof(IsIVSMotionDetectionEnable), defaultValue: false);
        public bool IsIVSMotionDetectionEnable
        {
            get => GetValue(IsIVSMotionDetectionEnableProperty);
            set => SetValue(IsIVSMotionDetectionEnableProperty, value);
        }

        public static readonly StyledProperty<bool> IsIVSRuleEnableProperty =
            AvaloniaProperty.Register<IVSControl, bool>(nameof(IsIVSRuleEnable), defaultValue: false);
        public bool IsIVSRuleEnable
        {
            get => GetValue(IsIVSRuleEnableProperty);
            set => SetValue(IsIVSRuleEnableProperty, value);
        }

        /// <summary>
        /// Same false default as the other switches; nothing in this class reads it.
        /// </summary>
        public static readonly StyledProperty<bool> IsExpandedProperty =
            AvaloniaProperty.Register<IVSControl, bool>(nameof(IsExpanded), defaultValue: false);

        public bool IsExpanded
        {
            get => GetValue(IsExpandedProperty);
            set => SetValue(IsExpandedProperty, value);
        }
    }
}
