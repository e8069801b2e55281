/*
 * Turns pointer input on one grid cell into callbacks, and each callback receives the cell index
 * stored in Tag. A press records the start point and arms drag handling. While the pointer is
 * pressed, each move sorts the drag into a direction command and hands it to the overlay when
 * fisheye is active on the cell's visualization. Each such move then also reports the pointer
 * position, normalized around the panel centre, through OnMoved. Release and pointer-leave end the
 * gesture with OnTouchEnd.
 */
using System;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Threading;
using ZenbeTra.Services.Device;

namespace ZenbeTra.Controls;

public class TouchPanel : Border
{
    private bool _isPressed;

    /// <summary>
    /// This is the press point in panel coordinates. Release copies it to _lastPosition and then
    /// resets it to (0,0).
    /// </summary>
    public Point _startPosition;

    public Action<int, Point> OnMoved { get; set; }

    public Action<int, Point> OnTouchStart { get; set; }

    public Action<int, Point> OnTouchEnd { get; set; }

    public Action<int, double, Point> OnScroll { get; set; }

    /// <summary>
    /// This is the start point of the previous press, so LastDeltaX and LastDeltaY are measured
    /// from there. Before the first release it is (0,0).
    /// </summary>
    public Point _lastPosition { get; set; }


    public int _clickCount { get; set; }


    /// <summary>
    /// Together with _clickCount == 1, this decides whether PointerMoved builds a direction
    /// command.
    /// </summary>
    public bool _isLeftButtonPressed { get; set; }

    public EptzCommandParameter moveOperation { get; set; }


    private GridOverlay? _parent { get; set; }
    private VideoGridItem? _component { get; set; }

    /// <summary>
    /// The index kept in Tag is read back by every handler. The overlay and grid item are used only
    /// by the fisheye path in PointerMoved.
    /// </summary>
    public TouchPanel(int index, GridOverlay overlay, VideoGridItem component)
    {
        Tag = index;
        _parent = overlay;
        _component = component;
        PointerWheelChanged += TouchPanel_PointerWheelChanged;
        PointerPressed += TouchPanel_PointerPressed;
        PointerReleased += TouchPanel_PointerReleased;
        PointerExited += TouchPanel_PointerLeave;
        PointerMoved += TouchPanel_PointerMoved;
    }


    private void TouchPanel_PointerWheelChanged(object? sender, PointerWheelEventArgs e)
    {
        // If Tag is not an int, the reported index falls back to 0.
        OnScroll?.Invoke((Tag as int?).GetValueOrDefault(), e.Delta.Y,
            e.GetPosition(this));
    }

    private void TouchPanel_PointerPressed(object? sender, PointerPressedEventArgs e)
    {
        _isLeftButtonPressed = true;
        _clickCount = 1;
        _isPressed = true;
        _startPosition = e.GetPosition(this);
        OnTouchStart?.Invoke((Tag as int?).GetValueOrDefault(), _startPosition);
    }

    private void TouchPanel_PointerReleased(object sender, PointerReleasedEventArgs e)
    {
        _isPressed = false;
        // _lastPosition must take the start point before the reset. Otherwise the next drag's
        // LastDelta values would be measured from (0,0).
        _lastPosition = _startPosition;
        _startPosition = new Point();
        _clickCount = 0;
        OnTouchEnd?.Invoke((Tag as int?).GetValueOrDefault(), e.GetPosition(this));
    }

    private void TouchPanel_PointerLeave(object sender, PointerEventArgs e)
    {
        // Leaving only stops move handling. The start point and click count stay as they are until
        // the next press overwrites them.
        _isPressed = false;
        OnTouchEnd?.Invoke((Tag as int?).GetValueOrDefault(), e.GetPosition(this));
    }

    private void TouchPanel_PointerMoved(object sender, PointerEventArgs e)
    {
        if (_isPressed)
        {
            var currentPosition = e.GetPosition(this);
            var difference = _startPosition - currentPosition;

            if (_isLeftButtonPressed && _clickCount == 1)
            {
                moveOperation = new EptzCommandParameter();
                // The offsets are truncated to whole pixels before the direction test.
                var dx = (int)Math.Abs(currentPosition.X - _startPosition.X);
                var dy = (int)Math.Abs(currentPosition.Y - _startPosition.Y);
                var xPositive = currentPosition.X - _startPosition.X >= 0;
                var yPositive = currentPosition.Y - _startPosition.Y >= 0;
                var tg = 0.4142;

                // For example, dx=10 and dy=30 gives 30*0.4142=12.4, which is more than 10, so the
                // drag counts as vertical. A negative Y offset picks RotationUp.
                var isDown = dy * tg > dx;
                var isRight = dx * tg > dy;

                if (isDown)
                {
                    moveOperation.Type = yPositive ? PtzCommand.RorationDown : PtzCommand.RotationUp;
                }
                else if (isRight)
                {
                    // In the horizontal case, a rightward drag picks FocusNear and a leftward drag
                    // picks FocusOut.
                    moveOperation.Type = xPositive ? PtzCommand.FocusNear : PtzCommand.FocusOut;
                }
                else
                {
                    // This branch is reached when neither offset outweighs the other. For example,
                    // dx=dy=20 gives 8.28 on each side, which is not greater than 20, so the drag
                    // is diagonal.
                    if (xPositive)
                    {
                        moveOperation.Type = yPositive ? PtzCommand.DiagonalDownRight : PtzCommand.DiagonalUpRight;
                    }
                    else
                    {
                        moveOperation.Type = yPositive ? PtzCommand.DiagonalDownLeft : PtzCommand.DiagonalUpLeft;
                    }
                }

                // Initial and Current values are fractions of the panel size, while Delta values
                // are raw pixels. For example, dragging from (50,50) to (150,50) on a panel 200
                // wide gives InitialX 0.25, CurrentX 0.75 and DeltaX 100.
                moveOperation.InitialX = _startPosition.X / Bounds.Width;
                moveOperation.InitialY = _startPosition.Y / Bounds.Height;
                moveOperation.CurrentX = currentPosition.X / Bounds.Width;
                moveOperation.CurrentY = currentPosition.Y / Bounds.Height;
                moveOperation.DeltaX = currentPosition.X - _startPosition.X;
                moveOperation.DeltaY = currentPosition.Y - _startPosition.Y;
                moveOperation.LastDeltaX = currentPosition.X - _lastPosition.X;
                moveOperation.LastDeltaY = currentPosition.Y - _lastPosition.Y;
                moveOperation.CurrentWidth = Bounds.Width;
                moveOperation.CurrentHeight = Bounds.Height;
                // The command is built on every qualifying move, but it is passed on only when
                // fisheye is active.
                if (_component.CurrentVisualization.IsFisheyeActive)
                {
                    _parent.OnMoveFisheye(_component.CurrentConnection.SDKPort, moveOperation);
                }
            }

            var mousePosition = e.GetPosition(this);
            // For example, a 400×200 panel with the pointer at (300,100) gives centre (200,100),
            // scale 50 and a normalized position of (2,0).
            var center = new Point(Bounds.Width / 2, Bounds.Height / 2);
            var relativePosition = mousePosition - center;
            double divideBy = 4;
            var scale = Math.Min(Bounds.Width, Bounds.Height) / divideBy;
            var normalizedPosition = new Point(relativePosition.X / scale, relativePosition.Y / scale);
            Task.Delay(100);
            OnMoved?.Invoke((Tag as int?).GetValueOrDefault(), normalizedPosition);
        }
    }
}
