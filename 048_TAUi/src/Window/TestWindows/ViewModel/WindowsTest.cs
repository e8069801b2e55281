/*
 * Builds the list of windows that can be previewed and opens the settings screen for the chosen
 * one. The constructor scans the running assembly for window types and creates one entry per
 * window and view-model pairing, sorted by display name. Each entry's command creates a settings
 * window whose Settings view-model receives the window type and, when given, the view-model type.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reflection;
using Avalonia.Controls;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using ReactiveUI;
using TA.Ui.Interfaces.Attributes;
using TA.Ui.Window.Base.ViewModel;

namespace TA.Ui.Window.TestWindows.ViewModel;

public class WindowsTest : BaseCustomWindow
{
	public WindowsTest(
		IServiceProvider serviceProvider
		)
	{
        var windowType = typeof(Avalonia.Controls.Window);
        var list = new List<WindowTypeInfo>();

        // Only concrete Avalonia Window subclasses marked with PreviewableWindowAttribute are
        // listed.
        var types = Assembly.GetExecutingAssembly().GetTypes().Where(t =>
            t.IsClass && !t.IsAbstract && windowType.IsAssignableFrom(t) &&
            Attribute.IsDefined(t, typeof(PreviewableWindowAttribute)));

        foreach (var type in types)
        {
            var attribute = (PreviewableWindowAttribute)Attribute.GetCustomAttribute(type, typeof(PreviewableWindowAttribute));

            // A window listing several view-models yields one entry for each. Otherwise it yields
            // a single entry whose view-model is later found by name.
            if (attribute?.ViewModels?.Length > 0)
            {
                foreach (var viewModelType in attribute.ViewModels)
                {
                    var vmType = ActivatorUtilities.CreateInstance<WindowTypeInfo>(serviceProvider, type, viewModelType);
                    list.Add(vmType);
                }
            }
            else
            {
                var vmType = ActivatorUtilities.CreateInstance<WindowTypeInfo>(serviceProvider, type);
                list.Add(vmType);
            }
        }

        WindowTypes = new ObservableCollection<WindowTypeInfo>(
            list.OrderBy(t => t.DisplayName)
        );
    }

	public ObservableCollection<WindowTypeInfo> WindowTypes { get; }
}
public class WindowTypeInfo : ReactiveObject
{
	private readonly Type _type;
	private readonly Type _viewModelType;
	private readonly IServiceProvider _serviceProvider;
	private readonly ILogger _logger;
	private string _displayName;

    public WindowTypeInfo(
		IServiceProvider serviceProvider,
		ILogger<WindowTypeInfo> logger,
        Type type,
        Type viewModelType = null)
    {
		_serviceProvider = serviceProvider;
		_logger = logger;

		_type = type;
        // Example: a window listed with a view-model named LoginViewModel shows its full type name
        // followed by " (LoginViewModel)".
        DisplayName = type.FullName + (viewModelType != null ? " (" + viewModelType.Name + ")" : string.Empty);

		OpenSettingsCommand = ReactiveCommand.Create(OpenSettings);

		_viewModelType = viewModelType;
    }

    public string DisplayName
	{
		get => _displayName;
		set => this.RaiseAndSetIfChanged(ref _displayName, value);
	}
	public ReactiveCommand<Unit, Unit> OpenSettingsCommand { get; }
	private void OpenSettings()
	{
		try
		{
			var window = new View.Settings();
			// ActivatorUtilities takes the window type and optional view-model type as explicit
			// arguments and resolves the logger and services from the container. A construction
			// failure is logged and no window is shown.
			window.DataContext = _viewModelType != null ?
				ActivatorUtilities.CreateInstance<Settings>(_serviceProvider, _type, _viewModelType) :
				ActivatorUtilities.CreateInstance<Settings>(_serviceProvider, _type);

			window.AddCloseEvent();

			window.Show();
		}
		catch (Exception ex)
		{
			_logger.LogError(ex, "Произошла ошибка во время вызова выбранного для показа окна");
		}
	}
}
