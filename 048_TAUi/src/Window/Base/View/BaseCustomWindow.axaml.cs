/*
 * Abstract window base that shows arbitrary content and lets the user drag the window by its title
 * bar: a press records the pointer point, each move shifts the window by the offset from it, and
 * release ends the drag.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using TA.Ui.Support;
using TA.Ui.Platform.Base;

namespace TA.Ui.Window.Base.View;

public abstract partial class BaseCustomWindow : Avalonia.Controls.Window
{
    private bool _mouseDownForWindowMoving;
    private PointerPoint _originalPoint;
    protected bool EnableDragAndDrop = true;

    protected BaseCustomWindow()
    {
        InitializeComponent();
        CssGenerator.SetCssStroke(this,"Text",CrossIcon);
    }
    
    public object BaseCustomWindowContent
    {
        get => BaseCustomWindowContentControl.Content;
        set => BaseCustomWindowContentControl.Content = value;
    }
    
    public  void AddCloseEvent()
    {
        if (DataContext is BaseViewModel v)
        {
            // Needs DataContext set before the call, and each call subscribes again.
            v.ClosingRequest += (sender, args) => { Close(); };
        }
    }

    protected void TitleBar_OnPointerMoved(object sender, PointerEventArgs e)
    {
        if (!_mouseDownForWindowMoving || !EnableDragAndDrop) return;
        var currentPoint = e.GetCurrentPoint(this); 
        // For example, pressed at (10,5) and now at (14,2), the window moves by (+4,-3); the int
        // cast truncates fractions.
        Position = new PixelPoint(Position.X + (int)(currentPoint.Position.X - _originalPoint.Position.X),
            Position.Y + (int)(currentPoint.Position.Y - _originalPoint.Position.Y));
    }
    
    protected void TitleBar_OnPointerPressed(object sender, PointerPressedEventArgs e)
    {
        // Maximized or full-screen windows never start a drag, so later moves are ignored.
        if (WindowState == WindowState.Maximized || WindowState == WindowState.FullScreen)
            return;

        _mouseDownForWindowMoving = true;
        _originalPoint = e.GetCurrentPoint(this);
    }
    
    protected void TitleBar_OnPointerReleased(object sender, PointerReleasedEventArgs e)
    {
        _mouseDownForWindowMoving = false;
    }
}
