using Avalonia;
using Avalonia.Controls;
using Avalonia.Dialogs;
using Avalonia.ReactiveUI;
using Avalonia.Win32;
using System;
using System.Collections.Generic;
using TA.Ui.Common.Support;
using TA.Ui.Logging;

namespace TA.Ui;

/// <summary>
/// Точка входа приложения.
/// </summary>
internal class Program
{
    /// <summary>
    /// Ручная реализация входной точки приложения.
    /// </summary>
    /// <param name="args">Аргументы входа в приложение</param>
    [STAThread]
    public static void Main(string[] args)
    {
        LoggerHelper.InitProgram(Environment.TickCount64);

        // Blocks until the application shuts down. With OnExplicitShutdown, closing windows does
        // not end the loop; the app must call Shutdown explicitly.
        BuildAvaloniaApp().StartWithClassicDesktopLifetime(args, ShutdownMode.OnExplicitShutdown);

        
        // Runs only after the UI loop returns.
        LoggerHelper.CloseProgram();
    }
    /// <summary>
    /// Инициализация конфигурации платформы AvaloniaUi
    /// </summary>
    /// <returns>Конфигурация платформы</returns>
    public static AppBuilder BuildAvaloniaApp()
    {
        // Win32 options force software rendering and redirection-surface composition, so the
        // window does not depend on GPU acceleration; these options only affect Windows.
        return AppBuilder.Configure<App>()
        .UsePlatformDetect()
        .UseReactiveUI()
        .UseManagedSystemDialogs()
        .With(new Win32PlatformOptions
        {
            RenderingMode = new List<Win32RenderingMode> { Win32RenderingMode.Software },
            CompositionMode = new List<Win32CompositionMode> { Win32CompositionMode.RedirectionSurface }
        })
        .LogToNLog();
    }
}
