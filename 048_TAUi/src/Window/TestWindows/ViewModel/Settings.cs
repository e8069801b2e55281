/*
 * Drives a two-step setup screen for previewing a window. The user types values for the
 * view-model's concrete constructor parameters and Next builds the view-model. It then lists the
 * view-model's simple writable properties for editing, and the next Next shows the window with
 * that view-model as DataContext. When no parameter needs input, the view-model is built at once
 * and the screen starts at the property step.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reflection;
using Avalonia.Controls;
using Helpers;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using ReactiveUI;
using TA.Ui.Platform.Base;
using TA.Ui.Window.Base.ViewModel;
using TA.Ui.Window.TestWindows.Model;

namespace TA.Ui.Window.TestWindows.ViewModel;

public class Settings : BaseCustomWindow
{
	private readonly Type _windowType;
	private readonly ConstructorInfo _constructor;
	private readonly IServiceProvider _serviceProvider;
	private readonly ILoggerFactory _loggerFactory;
	private readonly ILogger _logger;
	private readonly string _viewModelName;
	private object _createdViewModel;

	public Settings(
		IServiceProvider serviceProvider,
		ILogger<Settings> logger,
		ILoggerFactory loggerFactory,
		Type windowType,
		Type viewModelType = null)
	{
		viewModelType ??= FindViewModelType(windowType);

		_serviceProvider = serviceProvider;
		_logger = logger;
		_loggerFactory = loggerFactory;
		_windowType = windowType;
		// Only the first public constructor is used, both for the parameter list and in
		// CreateViewModel; a type with none makes First throw.
		_constructor = viewModelType.GetConstructors().First();
		_viewModelName = viewModelType.Name;

		Properties = new ObservableCollection<PropertyInfo>();
		// This interface/abstract filter must match the one in CreateViewModel, which fills those
		// slots from the service provider rather than from Parameters.
		Parameters = new ObservableCollection<ParameterInfo>(
			_constructor.GetParameters()
			.Where(p => !p.ParameterType.IsInterface && !p.ParameterType.IsAbstract)
			.Select(
				p => new ParameterInfo
				{
					Name = p.Name,
					TypeName = p.ParameterType.Name,
					Watermark = GetWatermark(p)
				}
			)
		);

		if (Parameters.Any())
			SetType(SettingsType.Parameters);
		else
		{
			SetType(SettingsType.Properties);

			_createdViewModel = ActivatorUtilities
				.CreateInstance(_serviceProvider, viewModelType);
			LoadViewModelProperties();
		}

		NextCommand = ReactiveCommand.Create(Next);
	}

	private static string GetWatermark(System.Reflection.ParameterInfo parameter)
	{
		// Example: a parameter declared int count = 5 gets a hint showing 5; a DateTime without a
		// default gets the ISO 8601 sample.
		if (parameter.HasDefaultValue)
			return $"Значение по умолчанию: {parameter.DefaultValue}";

		if (parameter.ParameterType == typeof(DateTime))
			return "Введите ISO 8601 DateTime (напр. 2025-09-12T08:30:00)";

		return $"Введите значение типа {parameter.ParameterType.Name}";
	}

	private static Type FindViewModelType(Type windowType)
	{
		var baseViewModelType = typeof(BaseViewModel);
		// Takes the first type, in GetTypes order, whose name contains the window's name and
		// derives from BaseViewModel; it returns null when none matches.
		var viewModelType = windowType.Assembly
			.GetTypes()
			.FirstOrDefault(t => t.Name.Contains(windowType.Name) && baseViewModelType.IsAssignableFrom(t));

		return viewModelType;
	}
	public ObservableCollection<ParameterInfo> Parameters { get; }
	public ObservableCollection<PropertyInfo> Properties { get; }
	public ReactiveCommand<Unit, Unit> NextCommand { get; }
	public string WindowTitle =>
		(Type == SettingsType.Parameters ? "Параметры конструктора" : "") +
		(Type == SettingsType.Properties ? "Свойства ViewModel" : "") +
		$" {_viewModelName}";
	public SettingsType Type { get; private set; }
	public bool ShowParameters => Type == SettingsType.Parameters;
	public bool ShowProperties => Type == SettingsType.Properties;
	/// <summary>
	/// Each call advances one step. Any exception, such as a failed conversion, is logged and the
	/// mode stays as it was.
	/// </summary>
	private void Next()
	{
		try
		{
			switch (Type)
			{
				case SettingsType.Parameters:
					CreateViewModel();
					break;
				case SettingsType.Properties:
					OpenWindow();
					break;
			}
		}
		catch (Exception ex)
		{
			_logger.LogError(ex, "Произошла ошибка во время настройки выбранного для показа окна");
		}
	}
	private void CreateViewModel()
	{
		var constructorParams = _constructor.GetParameters();

		var args = new object[constructorParams.Length];
		for (int i = 0; i < constructorParams.Length; i++)
		{
			var paramInfo = constructorParams[i];
			if (paramInfo.ParameterType.IsInterface || paramInfo.ParameterType.IsAbstract)
				args[i] = _serviceProvider.GetService(paramInfo.ParameterType);
			else
			{
				// Values are matched to constructor parameters by name; a concrete parameter
				// missing from Parameters aborts creation.
				var param = Parameters.FirstOrDefault(p => p.Name == paramInfo.Name)
					?? throw new Exception("Не был получен параметр " + paramInfo.Name + ", необходимый конструктора");

				// Convert.ChangeType parses the text into the parameter type, e.g. "42" into 42
				// for an int; text that cannot convert throws, which Next logs.
				args[i] = Convert.ChangeType(
					param.Value,
					paramInfo.ParameterType
				);
			}
		}

		_createdViewModel = _constructor.Invoke(args);

		LoadViewModelProperties();
		SetType(SettingsType.Properties);
	}
	private void LoadViewModelProperties()
	{
		Properties.Clear();

		var type = _createdViewModel.GetType();
		// Only writable public instance properties of primitive or string type are offered. So
		// int, bool and double appear, but decimal, DateTime and enums do not; null values show as
		// empty text.
		var props = type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
			.Where(p => p.CanWrite && (p.PropertyType.IsPrimitive || p.PropertyType == typeof(string)))
			.ToList();

		foreach (var prop in props)
		{
			Properties.Add(new PropertyInfo
			{
				Name = prop.Name,
				TypeName = prop.PropertyType.Name,
				Value = prop.GetValue(_createdViewModel)?.ToString() ?? "",
				Info = prop
			});
		}
	}
	private void OpenWindow()
	{
		foreach (var param in Properties)
		{
			// Empty fields are skipped and keep the view-model's current value, so a string
			// property cannot be cleared here.
			if (string.IsNullOrEmpty(param.Value))
				continue;

			var typed = Convert.ChangeType(param.Value, param.Info.PropertyType);
			param.Info?.SetValue(_createdViewModel, typed);
		}

		var window = (Avalonia.Controls.Window)Activator.CreateInstance(_windowType);
		window.DataContext = _createdViewModel;

		if (window.DataContext is BaseViewModel windowViewModel)
			windowViewModel.ClosingRequest += (sender, e) =>
			{
				LogObjProperties<BaseViewModel>(windowViewModel);
				window.Close();
			};

		window.Show();
		OnClosingRequest();
	}

	private void LogObjProperties<T>(T obj)
	{
		// The log category follows T. A failure while listing properties is logged rather than
		// thrown, so the window still closes.
		var logger = _loggerFactory.CreateLogger<T>();
		try
		{
			logger.LogInformation("По завершению тестирования окна оно имеет следующие свойства:\r\n" + ObjectAdapter.PropertyList(obj));
		}
		catch (Exception ex)
		{
			logger.LogError(ex, "Ошибка во время попытки залогировать свойства и их значения для тестируемого окна!");
		}
	}
	private void SetType(SettingsType value)
	{
		// Type has a private setter with no notification, so this raises changes for it and for
		// both Show flags the view binds to, and skips all three when the mode is unchanged.
		if (Type != value)
		{
			Type = value;
			this.RaisePropertyChanged(nameof(Type));
			this.RaisePropertyChanged(nameof(ShowParameters));
			this.RaisePropertyChanged(nameof(ShowProperties));
		}
	}
}
