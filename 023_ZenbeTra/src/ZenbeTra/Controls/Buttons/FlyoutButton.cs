/*
 * Shows a flyout below the button while the pointer hovers over it, and hides the flyout once the
 * pointer has left both the button and the flyout content. Setting FlyoutContent rebuilds the
 * flyout and attaches the pointer handlers. Each pointer exit waits Delay milliseconds before
 * checking whether to hide.
 */
using System;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Threading;

namespace ZenbeTra.Controls.Buttons
{
    public class FlyoutButton : Button
    {
        private Flyout? _flyout;
        private bool _isPointerOverFlyout = false;

        public FlyoutButton() : base()
        {

        }

        static FlyoutButton()
        {
            // Every change of FlyoutContent, including a change to null, rebuilds the flyout.
            FlyoutContentProperty.Changed.AddClassHandler<FlyoutButton>(
                (x, y) => x.OnCFlyoutContentChanged(y));
        }

        private void OnCFlyoutContentChanged(AvaloniaPropertyChangedEventArgs a)
        {
            InitializeComponent();
        }

        /// <summary>
        /// The flyout's offsets are bound to this button's HorizontalOffset and VerticalOffset, so
        /// later changes to them move the flyout. With null content, the method returns before
        /// attaching any handlers.
        /// </summary>
        private void InitializeComponent()
        {
            _flyout = new Flyout()
            {
                Placement = PlacementMode.BottomEdgeAlignedLeft,
                PlacementAnchor = Avalonia.Controls.Primitives.PopupPositioning.PopupAnchor.BottomLeft,
                PlacementGravity = Avalonia.Controls.Primitives.PopupPositioning.PopupGravity.Bottom,
                [!Avalonia.Controls.Flyout.HorizontalOffsetProperty] = this[!HorizontalOffsetProperty],
                [!Avalonia.Controls.Flyout.VerticalOffsetProperty] = this[!VerticalOffsetProperty],
            };

            if (FlyoutContent == null)
            {
                return;
            }
            _flyout.Content = FlyoutContent;

            this.PointerEntered += ShowFlyout;
            this.PointerExited += CheckPointerLeave;

            if (FlyoutContent is Control content)
            {
                content.PointerEntered += (_, _) => _isPointerOverFlyout = true;
                content.PointerExited += CheckPointerLeave;
            }
        }

        private void ShowFlyout(object? sender, PointerEventArgs e)
        {
            _flyout?.ShowAt(this);
        }

        private void CheckPointerLeave(object? sender, PointerEventArgs e)
        {
            // The flag is cleared here and set again only when the pointer enters the content.
            // Moving from the button into the content within the delay (200 ms by default)
            // therefore keeps the flyout open.
            _isPointerOverFlyout = false;
            Dispatcher.UIThread.InvokeAsync(async () =>
            {
                await Task.Delay(Delay); 
                if (!IsPointerOver && !_isPointerOverFlyout) 
                {
                    _flyout?.Hide();
                }
            });
        }

        /// <summary>
        /// Uses Button's theme and styles.
        /// </summary>
        protected override Type StyleKeyOverride => typeof(Button);

        public static readonly StyledProperty<int> DelayProperty =
            AvaloniaProperty.Register<FlyoutButton, int>(nameof(Delay), 200);

        public int Delay
        {
            get => GetValue(DelayProperty);
            set => SetValue(DelayProperty, value);
        }

        public static readonly StyledProperty<double> VerticalOffsetProperty =
            AvaloniaProperty.Register<FlyoutButton, double>(nameof(VerticalOffset), 0);

        public double VerticalOffset
        {
            get => GetValue(VerticalOffsetProperty);
            set => SetValue(VerticalOffsetProperty, value);
        }

        public static readonly StyledProperty<double> HorizontalOffsetProperty =
            AvaloniaProperty.Register<FlyoutButton, double>(nameof(HorizontalOffset), 0);

        public double HorizontalOffset
        {
            get => GetValue(HorizontalOffsetProperty);
            set => SetValue(HorizontalOffsetProperty, value);
        }

        public static readonly StyledProperty<object?> FlyoutContentProperty =
            AvaloniaProperty.Register<FlyoutButton, object?>(nameof(FlyoutContent));

        public object? FlyoutContent
        {
            get => GetValue(FlyoutContentProperty);
            set => SetValue(FlyoutContentProperty, value);
        }
    }
}
