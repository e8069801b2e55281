/*
 * Defines a templated control that holds fisheye settings (position, visualization mode, a fisheye
 * flag) and two commands as Avalonia direct properties, so its template and views can bind to
 * them. Each property keeps its value in a private field, and its setter goes through SetAndRaise,
 * which raises a change notification only when the value actually differs. Those notifications
 * arrive in OnPropertyChanged. That method reacts only to IsExpanded, mirroring it as the
 * ":expanded" pseudo-class so styles can change the look. The commands are only stored here, for
 * bound elements to invoke.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using ZenbeTra.Models.Enums;
using ZenbeTra.Services;
using Avalonia.Layout;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Input;
using ZenbeTra.Controls.RadioButtons;

namespace ZenbeTra.Controls
{
    public class FishEyeControl : TemplatedControl
    {
        /// <summary>
        /// Direct registration routes reads and writes through the getter and setter lambdas to the
        /// backing field. No default is given, so the command stays null until something assigns or
        /// binds it.
        /// </summary>
        [NotNull]
        public static readonly DirectProperty<FishEyeControl, ICommand> ChangeFisheyePositionCommandProperty = 
            AvaloniaProperty.RegisterDirect<FishEyeControl, ICommand>(
                nameof(ChangeFisheyePositionCommand),
                o => o.ChangeFisheyePositionCommand,
                (o, v) => o.ChangeFisheyePositionCommand = v);

        [NotNull]
        public static readonly DirectProperty<FishEyeControl, ICommand> ChangeFisheyeVisualizationCommandProperty = 
            AvaloniaProperty.RegisterDirect<FishEyeControl, ICommand>(
                nameof(ChangeFisheyeVisualizationCommand),
                o => o.ChangeFisheyeVisualizationCommand,
                (o, v) => o.ChangeFisheyeVisualizationCommand = v);

        /// <summary>
        /// This is the one property with behavior in this class: each change toggles the
        /// ":expanded" pseudo-class in OnPropertyChanged.
        /// </summary>
        public static readonly DirectProperty<FishEyeControl, bool> IsExpandedProperty =
            AvaloniaProperty.RegisterDirect<FishEyeControl, bool>(
                nameof(IsExpanded),
                o => o.IsExpanded,
                (o, v) => o.IsExpanded = v);
        
        public static readonly DirectProperty<FishEyeControl, FisheyePosition> FisheyePositionProperty =
            AvaloniaProperty.RegisterDirect<FishEyeControl, FisheyePosition>(
                nameof(FisheyePosition),
                o => o.FisheyePosition,
                (o, v) => o.FisheyePosition = v);

        public static readonly DirectProperty<FishEyeControl, FisheyeVisualization> FisheyeVisualizationProperty =
            AvaloniaProperty.RegisterDirect<FishEyeControl, FisheyeVisualization>(
                nameof(FisheyeVisualization),
                o => o.FisheyeVisualization,
                (o, v) => o.FisheyeVisualization = v);
        
        public static readonly DirectProperty<FishEyeControl, bool> IsFisheyeProperty =
            AvaloniaProperty.RegisterDirect<FishEyeControl, bool>(
                nameof(IsFisheye),
                o => o.IsFisheye,
                (o, v) => o.IsFisheye = v);

        /// <summary>
        /// Backing stores for the direct properties. Avalonia's value store does not hold these
        /// values, so writes must use the property setters to raise notifications.
        /// </summary>
        private ICommand _changeFisheyePositionCommand;
        private ICommand _changeFisheyeVisualizationCommand;
        private bool _isExpanded;
        private FisheyePosition _fisheyePosition;
        private FisheyeVisualization _fisheyeVisualization;
        private bool _isFisheye;

        [NotNull]
        public ICommand ChangeFisheyePositionCommand
        {
            get => _changeFisheyePositionCommand;
            // SetAndRaise writes the field and notifies only on a real change. Assigning the same
            // command again does nothing.
            set => SetAndRaise(ChangeFisheyePositionCommandProperty, ref _changeFisheyePositionCommand, value);
        }

        [NotNull]
        public ICommand ChangeFisheyeVisualizationCommand
        {
            get => _changeFisheyeVisualizationCommand;
            set => SetAndRaise(ChangeFisheyeVisualizationCommandProperty, ref _changeFisheyeVisualizationCommand, value);
        }

        public bool IsExpanded
        {
            get => _isExpanded;
            set => SetAndRaise(IsExpandedProperty, ref _isExpanded, value);
        }
        
        public FisheyePosition FisheyePosition
        {
            get => _fisheyePosition;
            set => SetAndRaise(FisheyePositionProperty, ref _fisheyePosition, value);
        }

        public FisheyeVisualization FisheyeVisualization
        {
            get => _fisheyeVisualization;
            set => SetAndRaise(FisheyeVisualizationProperty, ref _fisheyeVisualization, value);
        }
        
        public bool IsFisheye
        {
            get => _isFisheye;
            set => SetAndRaise(IsFisheyeProperty, ref _isFisheye, value);
        }

        /// <summary>
        /// Base handling runs first; afterwards only IsExpanded changes are acted on.
        /// </summary>
        protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
        {
            base.OnPropertyChanged(change);
            if (change.Property == IsExpandedProperty)
            {
                // The pattern match reads the boxed new value. A non-bool value leaves the
                // pseudo-classes as they are.
                if (change.NewValue is bool value)
                {
                    if (value)
                    {
                        // SetAndRaise raises only on a real change, so true arrives only after
                        // false. For example, setting IsExpanded to true adds ":expanded", and a
                        // selector such as FishEyeControl:expanded then applies.
                        PseudoClasses.Add(":expanded");
                    }
                    else
                    {
                        PseudoClasses.Remove(":expanded");
                    }
                }
            }
        }
    }
}
