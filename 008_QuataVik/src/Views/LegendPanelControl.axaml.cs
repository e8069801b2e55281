/*
 * Polls the legend view model four times a second while the control is in the visual tree, asking
 * it to refresh its snapshot; attaching starts the timer and detaching stops it.
 */
using System;
using Avalonia.Controls;
using Avalonia.Threading;
using QuataVik.ViewModels;

namespace QuataVik.Views
{
    public partial class LegendPanelControl : UserControl
    {
        private readonly DispatcherTimer _refreshTimer;

        public LegendPanelControl()
        {
            InitializeComponent();

            _refreshTimer = new DispatcherTimer
            {
                Interval = TimeSpan.FromMilliseconds(250)
            };
            // DispatcherTimer ticks run on the UI thread, so RefreshSnapshot runs there too.
            _refreshTimer.Tick += (_, _) => RefreshBindingsIfNeeded();

            AttachedToVisualTree += OnAttachedToVisualTree;
            DetachedFromVisualTree += OnDetachedFromVisualTree;
        }

        private void OnAttachedToVisualTree(object? sender, Avalonia.VisualTreeAttachmentEventArgs e)
        {
            _refreshTimer.Start();
        }

        private void OnDetachedFromVisualTree(object? sender, Avalonia.VisualTreeAttachmentEventArgs e)
        {
            _refreshTimer.Stop();
        }

        private void RefreshBindingsIfNeeded()
        {
            // A null or other DataContext skips this tick but keeps the timer running.
            if (DataContext is not LegendPanelViewModel vm)
                return;

            vm.RefreshSnapshot();
        }
    }
}
