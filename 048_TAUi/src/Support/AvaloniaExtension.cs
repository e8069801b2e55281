/*
 * Shows an Avalonia window and waits for it to close by polling a flag that the Closed event sets,
 * positioning the window along the way. ShowDialog shows the window, then SetCenter places it on
 * the screen holding it when there is more than one screen. After a one-millisecond yield,
 * SetWindowStartupLocationWorkaround recomputes the position from WindowStartupLocation. The
 * returned task completes only after Closed has fired.
 */
using System;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Platform;
using Avalonia.ReactiveUI;
using Avalonia.Styling;
using Avalonia.Svg.Skia;

namespace TA.Ui.Support;

public static class AvaloniaExtension
    {
        public static async Task ShowDialog(this Avalonia.Controls.Window window)
        {
            var windowClosed = false;
            // The closure flips the local flag, which the loop below checks every 10 ms.
            window.Closed += (s, e) => { windowClosed = true; };

            window.Show();
            
            window.SetCenter();
            
            await Task.Delay(1);
            window.SetWindowStartupLocationWorkaround();

            while (!windowClosed)
            {
                await Task.Delay(TimeSpan.FromMilliseconds(10));
            }
        }
        /// <summary>
        /// Works in device pixels, converting the client size with the owner's scaling when there
        /// is an owner and the window's own scaling otherwise.
        /// </summary>
        private static void SetWindowStartupLocationWorkaround(this Avalonia.Controls.Window window)
        {
            double scaling = window.DesktopScaling;
            WindowBase? owner = window.Owner;

            if (owner is not null)
            {
                scaling = owner.DesktopScaling;
            }

            PixelSize clientSize = PixelSize.FromSize(window.ClientSize, scaling);
            PixelRect clientRect = new PixelRect(PixelPoint.Origin, clientSize);
            PixelPoint? ownerPosition = ((owner as Avalonia.Controls.Window)?.Position);

            if (window.WindowStartupLocation == WindowStartupLocation.CenterScreen)
            {
                // Picks the screen at the owner's position, or at the window's position if there
                // is no owner Window, and leaves the window unmoved when no screen matches.
                Screen? screen = window.Screens.ScreenFromPoint(ownerPosition ?? window.Position);

                if (screen is null)
                {
                    return;
                }

                window.Position = screen.WorkingArea.CenterRect(clientRect).Position;
            }
            else if (owner is not null && window.WindowStartupLocation == WindowStartupLocation.CenterOwner)
            {
                // Centres within the owner's client rectangle; with an owner of 800x600 and a
                // window of 400x300 at scaling 1, the window lands 200,150 from the owner's
                // position.
                window.Position = new PixelRect(
                    ownerPosition ?? default,
                    PixelSize.FromSize(owner.ClientSize, scaling)).CenterRect(clientRect).Position;
            }
        }

        private static void SetCenter(this Avalonia.Controls.Window window)
        {
            if (window.Screens.ScreenCount != 1)
            {
                // No cross-platform mouse position in Avalonia: the screen holding the window stands for the one under the mouse.
                var screen = window.Screens.ScreenFromWindow(window);

                // A NaN Width or Height means no explicit size was set, so no centre can be
                // computed.
                if (screen is null || double.IsNaN(window.Width) || double.IsNaN(window.Height))
                {
                    return;
                }

                // Working-area centre (960,540) with a 400x300 window gives position (760,390).
                window.Position = new PixelPoint((int)(screen.WorkingArea.Center.X - window.Width / 2d),
                    (int)(screen.WorkingArea.Center.Y - window.Height / 2d));
                // Setting Manual makes the later workaround skip both centring branches, so this
                // placement stands.
                window.WindowStartupLocation = WindowStartupLocation.Manual;
            }
        }
    }
