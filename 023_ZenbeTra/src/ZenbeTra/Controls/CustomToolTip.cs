using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;

namespace ZenbeTra.Controls
{
    /// <summary>
    /// A tip placed inside the control it explains: it opens beside its parent while the pointer is
    /// over the parent, showing Tip, or SecondaryTip while IsSecondaryTip is set.
    /// </summary>
    public class CustomToolTip : Popup
    {
        public static readonly StyledProperty<string> TipProperty =
            AvaloniaProperty.Register<CustomToolTip, string>(nameof(Tip));

        public static readonly StyledProperty<string> SecondaryTipProperty =
            AvaloniaProperty.Register<CustomToolTip, string>(nameof(SecondaryTip));

        public static readonly StyledProperty<bool> IsSecondaryTipProperty =
            AvaloniaProperty.Register<CustomToolTip, bool>(nameof(IsSecondaryTip));

        private readonly TextBlock _text = new TextBlock();
        private Control _owner;

        public CustomToolTip()
        {
            Child = new Border { Child = _text, Padding = new Thickness(6, 3) };
            IsHitTestVisible = false;
        }

        public string Tip
        {
            get => GetValue(TipProperty);
            set => SetValue(TipProperty, value);
        }

        public string SecondaryTip
        {
            get => GetValue(SecondaryTipProperty);
            set => SetValue(SecondaryTipProperty, value);
        }

        public bool IsSecondaryTip
        {
            get => GetValue(IsSecondaryTipProperty);
            set => SetValue(IsSecondaryTipProperty, value);
        }

        protected override void OnAttachedToVisualTree(Avalonia.VisualTreeAttachmentEventArgs e)
        {
            base.OnAttachedToVisualTree(e);
            _owner = Parent as Control;
            if (_owner == null) return;
            PlacementTarget = _owner;
            _owner.PointerEntered += OnEntered;
            _owner.PointerExited += OnExited;
        }

        protected override void OnDetachedFromVisualTree(Avalonia.VisualTreeAttachmentEventArgs e)
        {
            if (_owner != null)
            {
                _owner.PointerEntered -= OnEntered;
                _owner.PointerExited -= OnExited;
            }
            base.OnDetachedFromVisualTree(e);
        }

        private void OnEntered(object sender, Avalonia.Input.PointerEventArgs e)
        {
            _text.Text = IsSecondaryTip ? SecondaryTip : Tip;
            IsOpen = !string.IsNullOrEmpty(_text.Text);
        }

        private void OnExited(object sender, Avalonia.Input.PointerEventArgs e) => IsOpen = false;
    }
}
