using Avalonia;
using ZenbeTra.Converters;
using ZenbeTra.Models.Enums;

namespace ZenbeTra.Controls
{
    /// <summary>
    /// The part of OverlayItem no file held: the converters its bindings name and its styled
    /// properties (written from their uses in the other partials).
    /// </summary>
    public partial class OverlayItem
    {
        private static readonly InverseBoolConverter InverseBoolConverter = new();
        private static readonly AspectRatioToBoolConverter AspectRatioConverter = new();
        private static readonly EnumEqualsConverter EnumEqualsConverter = new();
        private static readonly ComponentStatusIconDisableToReverseBoolConverter ComponentStatusIconDisableToReverseBoolConverter = new();
        private static readonly AndMultiValueConverter AndMultiValueConverter = new();
        private static readonly StreamTypeConverter StreamTypeConverter = new();
        private static readonly IntRangeConverter IntRangeConverter = new();
        private static readonly PtzAndDragConverter PtzAndDragConverter = new();
        private static readonly MarginConverter MarginConverter = new();

        public static readonly StyledProperty<bool> IsSelectedProperty =
            AvaloniaProperty.Register<OverlayItem, bool>(nameof(IsSelected));

        public static readonly StyledProperty<bool> IsHoveringProperty =
            AvaloniaProperty.Register<OverlayItem, bool>(nameof(IsHovering));

        public static readonly StyledProperty<bool> IsSpeedVisibleProperty =
            AvaloniaProperty.Register<OverlayItem, bool>(nameof(IsSpeedVisible));

        public static readonly StyledProperty<bool> IsThreeDotVisibleProperty =
            AvaloniaProperty.Register<OverlayItem, bool>(nameof(IsThreeDotVisible));

        public static readonly StyledProperty<bool> IsMoreOptionsVisibleProperty =
            AvaloniaProperty.Register<OverlayItem, bool>(nameof(IsMoreOptionsVisible));

        public static readonly StyledProperty<bool> IsVideoSynchronizationVisibleProperty =
            AvaloniaProperty.Register<OverlayItem, bool>(nameof(IsVideoSynchronizationVisible));

        /// <summary>Closes the tile's more-options (hamburger) menu before a button acts.</summary>
        private void CloseMenuHamburguer() => IsMoreOptionsVisible = false;

        /// <summary>
        /// The menu's digital-zoom item: turns the tile's digital zoom on or off; turning it off
        /// tells the grid (Off) so the picture is shown whole again.
        /// </summary>
        private void OnZoom()
        {
            CloseMenuHamburguer();
            var zoom = !_component.CurrentVisualization.IsDigitalZoom;
            _component.CurrentVisualization.IsDigitalZoom = zoom;
            if (!zoom)
                OnDigitalZoom(DigitalZoomEventType.Off, 0, 0);
        }
    }
}
