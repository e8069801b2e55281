using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Threading;
using ZenbeTra.Models.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace ZenbeTra.Controls
{
    /// <summary>
    /// Represents a custom grid control for live video layout.
    /// </summary>
    public class LiveVideoCustomGridControl : Grid
    {
        /// <summary>
        /// Constants representing the parts of the custom grid control.
        /// </summary>
        private const string Part_NoiseReductionControl = "Part_NoiseReductionControl";
        private const string Part_FishEyeControl = "Part_FishEyeControl";
        private const string Part_DeviceExpander = "Part_DeviceExpander";
        private const string Part_FavoriteExpander = "Part_FavoriteExpander";
        private const string Part_ExpandedLayout = "Part_ExpandedLayout";
        private const string Part_ExpanderPTZ = "Part_ExpanderPTZ";

        /// <summary>
        /// Defines a tolerance value.
        /// </summary>
        private const double Tolerance = 0.905;

        /// <summary>
        /// Gets or sets the type of expander that was last used.
        /// </summary>
        public ExpanderType LastExpanderType
        {
            get => GetValue(LastExpanderTypeProperty);
            set => SetValue(LastExpanderTypeProperty, value);
        }

        private IList<Control> _controls = new List<Control>();

        private NoiseReductionControl _noiseReduction;
        private FishEyeControl _fishEye;
        private Expander _device;
        private Expander _favorite;
        private Expander _layout;
        private PTZControl _ptz;

        private IDisposable _noiseReductionDisposable;
        private IDisposable _fishEyeDisposable;
        private IDisposable _deviceDisposable;
        private IDisposable _favoriteDisposable;
        private IDisposable _layoutDisposable;
        private IDisposable _ptzDisposable;
        private IDisposable _customGridtDisposable;

        /// <summary>
        /// Handles the size changed event for the control.
        /// </summary>
        private void OnSizeChanged(object? sender, SizeChangedEventArgs e)
        {
            // Layout events can fire before all parts are found or before loading, and the
            // comparison needs every part, so until then nothing is collapsed.
            if (_ptz is null ||
                _layout is null ||
                _noiseReduction is null ||
                _fishEye is null ||
                _device is null ||
                _favorite is null ||
                IsLoaded is false)
                return;

            // The device expander is left out here and counted by its MinHeight instead, so its
            // own current height never pushes the total over the limit.
            double totalSize = _controls.Where(x => x.IsVisible && !x.Equals(_device)).Select(x => x.Bounds.Height).Sum();

            // Sections are collapsed once the visible sections other than the device tree, plus
            // the device tree's minimum height, reach 90.5% of this grid's height. For example,
            // with a 1000 high grid the limit is 905, so 700 of sections plus a 210 minimum
            // collapses them.
            if (Bounds.Height * Tolerance <= totalSize + _device.MinHeight)
                switch (LastExpanderType)
                {
                    case ExpanderType.NoiseReduction:
                        SetExpanders(_noiseReduction);
                        break;

                    case ExpanderType.FishEye:
                        SetExpanders(_fishEye);
                        break;

                    case ExpanderType.DeviceTree:
                        SetExpanders(_device);
                        break;

                    case ExpanderType.Favorite:
                        SetExpanders(_favorite);
                        break;

                    case ExpanderType.ExpandLayout:
                        SetExpanders(_layout);
                        break;

                    case ExpanderType.PTZ:
                        SetExpanders(_ptz);
                        break;
                }
        }

        #region Avalonia

        /// <summary>
        /// Handles the event when the control is attached to the visual tree.
        /// </summary>
        /// <param name="e">The event arguments.</param>
        protected override void OnAttachedToVisualTree(VisualTreeAttachmentEventArgs e)
        {
            // Find the required controls in the visual tree.
            _noiseReduction = this.FindControl<NoiseReductionControl>(Part_NoiseReductionControl);
            _fishEye = this.FindControl<FishEyeControl>(Part_FishEyeControl);
            _device = this.FindControl<Expander>(Part_DeviceExpander);
            _favorite = this.FindControl<Expander>(Part_FavoriteExpander);
            _layout = this.FindControl<Expander>(Part_ExpandedLayout);
            _ptz = this.FindControl<PTZControl>(Part_ExpanderPTZ);

            // Dispose of existing event handlers if any.
            _noiseReductionDisposable?.Dispose();
            _fishEyeDisposable?.Dispose();
            _deviceDisposable?.Dispose();
            _favoriteDisposable?.Dispose();
            _layoutDisposable?.Dispose();
            _ptzDisposable?.Dispose();
            _customGridtDisposable?.Dispose();

            // Check if all the required controls are found.
            if (_ptz is not null &&
                _layout is not null &&
                _noiseReduction is not null &&
                _fishEye is not null &&
                _device is not null &&
                _favorite is not null)
            {
                // Add size changed event handlers for all the controls.
                _customGridtDisposable = this.AddDisposableHandler(SizeChangedEvent, OnSizeChanged, RoutingStrategies.Direct | RoutingStrategies.Tunnel);
                _noiseReductionDisposable = _noiseReduction.AddDisposableHandler(SizeChangedEvent, OnSizeChanged, RoutingStrategies.Direct | RoutingStrategies.Tunnel);
                _fishEyeDisposable = _fishEye.AddDisposableHandler(SizeChangedEvent, OnSizeChanged, RoutingStrategies.Direct | RoutingStrategies.Tunnel);
                _deviceDisposable = _device.AddDisposableHandler(SizeChangedEvent, OnSizeChanged, RoutingStrategies.Direct | RoutingStrategies.Tunnel);
                _favoriteDisposable = _favorite.AddDisposableHandler(SizeChangedEvent, OnSizeChanged, RoutingStrategies.Direct | RoutingStrategies.Tunnel);
                _layoutDisposable = _layout.AddDisposableHandler(SizeChangedEvent, OnSizeChanged, RoutingStrategies.Direct | RoutingStrategies.Tunnel);
                _ptzDisposable = _ptz.AddDisposableHandler(SizeChangedEvent, OnSizeChanged, RoutingStrategies.Direct | RoutingStrategies.Tunnel);

                // Clear and add the controls to the controls collection.
                _controls.Clear();
                _controls.Add(_noiseReduction);
                _controls.Add(_fishEye);
                _controls.Add(_device);
                _controls.Add(_favorite);
                _controls.Add(_layout);
                _controls.Add(_ptz);
            }

            base.OnAttachedToVisualTree(e);
        }

        /// <summary>
        /// Handles the event when the control is loaded.
        /// </summary>
        /// <param name="e">The event arguments.</param>
        protected override void OnLoaded(RoutedEventArgs e)
        {
            // Expand the device control with a delay.
            Dispatcher.UIThread.Post(() =>
            {
                SetPropertyIfExists(_device, "IsExpanded", true);
            }, DispatcherPriority.Render);

            // Expand the favorite control with a delay.
            Dispatcher.UIThread.Post(() =>
            {
                SetPropertyIfExists(_favorite, "IsExpanded", true);
            }, DispatcherPriority.Render);

            // Expand the layout control with a delay.
            Dispatcher.UIThread.Post(() =>
            {
                SetPropertyIfExists(_layout, "IsExpanded", true);
            }, DispatcherPriority.Render);

            base.OnLoaded(e);
        }

        #endregion Avalonia

        /// <summary>
        /// Sets the expanders based on the specified object.
        /// </summary>
        /// <param name="obj">The object used for comparison.</param>
        private void SetExpanders(object obj)
        {
            foreach (Control control in _controls)
            {
                // Controls without a writable IsExpanded property are skipped, so every section in
                // the list can be handled alike whatever its type.
                SetPropertyIfExists(control, "IsExpanded", control.Equals(obj));
            }
        }

        /// <summary>
        /// Sets the value of a property if it exists.
        /// </summary>
        /// <param name="obj">The object to set the property on.</param>
        /// <param name="propertyName">The name of the property to set.</param>
        /// <param name="newValue">The new value to set.</param>
        public void SetPropertyIfExists(object obj, string propertyName, object newValue)
        {
            Type type = obj?.GetType();
            // A null obj gives a null type and returns early, as does an empty property name.
            if (type is null || string.IsNullOrEmpty(propertyName))
                return;

            // GetProperty throws AmbiguousMatchException when more than one public property has
            // this name, for example a new property that hides one in a base class.
            PropertyInfo propertyInfo = type.GetProperty(propertyName);

            if (propertyInfo is not null && propertyInfo.CanWrite)
                propertyInfo.SetValue(obj, newValue);
        }

        /// <summary>
        /// Gets the value of a property if it exists.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <param name="propertyName">The name of the property.</param>
        /// <returns>The value of the property if found; otherwise, null.</returns>
        public object GetPropertyIfExists(object obj, string propertyName)
        {
            if (obj is null || string.IsNullOrEmpty(propertyName))
                return null;

            PropertyInfo propertyInfo = obj.GetType().GetProperty(propertyName);

            if (propertyInfo is not null && propertyInfo.CanRead)
                return propertyInfo.GetValue(obj);

            return null;
        }

        /// <summary>
        /// Identifies the LastExpanderType avalonia property.
        /// </summary>
        public static readonly StyledProperty<ExpanderType> LastExpanderTypeProperty =
            AvaloniaProperty.Register<LiveVideoCustomGridControl, ExpanderType>(nameof(LastExpanderType));
    }
}
