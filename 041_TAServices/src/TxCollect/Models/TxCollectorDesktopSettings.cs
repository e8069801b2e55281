/*
 * Supplies the data-collection library with its API base address and its proxy settings. The
 * address is read from the TxCollectorDesktopSettings configuration section. The proxy settings
 * are converted from the agent's initial proxy data. The conversion runs lazily on first access to
 * ProxySettings, and its outcome, null included, is kept for the object's lifetime.
 */
using System;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using TA.Services.Interfaces.Proxy;
using TxCollector.Desktop.Abstractions.Interfaces.Settings;

namespace TA.Services.TxCollect.Models;

public class TxCollectorDesktopSettings : ITxCollectorDesktopSettings
{
	private readonly ILogger<TxCollectorDesktopSettings> _logger;

	private readonly Lazy<IProxySettings> _lazyProxySettings;

	public string ApiBaseAddress { get; set; }

	public IProxySettings ProxySettings => _lazyProxySettings.Value;

	public TxCollectorDesktopSettings(IInitialProxy initialProxy, ILogger<TxCollectorDesktopSettings> logger, IConfiguration configuration)
	{
		_logger = logger;
		var section = configuration.GetSection("TxCollectorDesktopSettings");
		// A built-in default is used when the section or the ApiBaseAddress key is absent.
		ApiBaseAddress = section.GetValue("ApiBaseAddress", "https://collect.example");
		_lazyProxySettings = new Lazy<IProxySettings>(() => LoadProxySettings(initialProxy));
	}

	private IProxySettings LoadProxySettings(IInitialProxy initialProxy)
	{
		try
		{
			global::TA.Services.Interfaces.Proxy.Models.ProxySettings rawSettings = initialProxy.RawSettings;
			if (rawSettings == null)
			{
				return null;
			}
			ProxySettings proxySettings = new ProxySettings
			{
				Address = rawSettings.Address.ToString()
			};
			// Without AuthData the proxy is returned with Login and Password left null.
			if (rawSettings.AuthData != null)
			{
				proxySettings.Login = rawSettings.AuthData.Login;
				proxySettings.Password = rawSettings.AuthData.Password;
			}
			return proxySettings;
		}
		catch (Exception exception)
		{
			// Any failure, such as a null Address, is logged and turned into null. Lazy then
			// caches that null, so the conversion is not retried.
			_logger.LogError(exception, "\u041e\u0448\u0438\u0431\u043a\u0430 \u043f\u0440\u0438 \u043f\u043e\u043f\u044b\u0442\u043a\u0435 \u043f\u043e\u043b\u0443\u0447\u0438\u0442\u044c \u0438 \u043f\u0440\u0435\u043e\u0431\u0440\u0430\u0437\u043e\u0432\u0430\u0442\u044c \u043d\u0430\u0441\u0442\u0440\u043e\u0439\u043a\u0438 \u043f\u0440\u043e\u043a\u0441\u0438 \u0434\u043b\u044f \u043b\u0438\u0431\u044b \u0441\u0431\u043e\u0440\u0430 \u0438 \u043e\u0442\u043f\u0440\u0430\u0432\u043a\u0438 \u0441\u043b\u0443\u0436\u0435\u0431\u043d\u044b\u0445 \u0434\u0430\u043d\u043d\u044b\u0445");
			return null;
		}
	}
}
