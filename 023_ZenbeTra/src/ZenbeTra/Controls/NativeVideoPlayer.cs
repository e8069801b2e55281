using Avalonia;
using Avalonia.Controls;
using Avalonia.Platform;

namespace ZenbeTra.Controls
{
    /// <summary>
    /// Represents a native video player control for Avalonia.
    /// </summary>
    public class NativeVideoPlayer : SimpleNativeVideoPlayer
    {
    }

    /// <summary>
    /// Represents a simple native video player control for Avalonia.
    /// </summary>
    public class SimpleNativeVideoPlayer : NativeControlHost
    {
        private nint _handle;
        private IPlatformHandle? _platformHandle;
        private IPlatformHandle? _parent;

        /// <summary>
        /// Identifies the <see cref="HandlerSP"/> avalonia property.
        /// </summary>
        public static readonly StyledProperty<nint> HandlerSPProperty =
            AvaloniaProperty.Register<SimpleNativeVideoPlayer, nint>(nameof(HandlerSP));

        /// <summary>
        /// Gets or sets the handler for the native video player.
        /// </summary>
        public nint Handler
        {
            get => _handle;
            // Setting Handler also copies the value into HandlerSP, so bindings on HandlerSP see
            // the native handle.
            set => HandlerSP = _handle = value;
        }

        /// <summary>
        /// Gets or sets the handler for the native video player (StyledProperty).
        /// </summary>
        public nint HandlerSP
        {
            get => GetValue(HandlerSPProperty);
            set => SetValue(HandlerSPProperty, value);
        }

        public SimpleNativeVideoPlayer()
        {
            // Input passes through to the content underneath the native video window.
            IsHitTestVisible = false;
        }

        /// <summary>
        /// Creates the native control core.
        /// </summary>
        /// <param name="parent">The parent handle.</param>
        /// <returns>The platform handle.</returns>
        protected override IPlatformHandle CreateNativeControlCore(IPlatformHandle parent)
        {
            // The native window is created once and handed back on every later call, so detaching
            // and reattaching keeps the same handle.
            if (_platformHandle is null)
            {
                _parent = parent;
                _platformHandle = base.CreateNativeControlCore(parent);
                Handler = _platformHandle.Handle;
            }

            return _platformHandle;
        }

        /// <summary>
        /// Destroys the native control core.
        /// </summary>
        /// <param name="control">The platform handle.</param>
        protected override void DestroyNativeControlCore(IPlatformHandle control)
        {
        }
    }
}
