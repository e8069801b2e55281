using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using TA.Services.Interfaces.TokenOperations;
using TA.SW.Abstractions.Configurations;
using TA.SW.Abstractions.Services.Support;
using TA.Ui.Interfaces;
using TA.Ui.Interfaces.Enums;
using TA.Ui.Interfaces.Models;

namespace TA.SW.Services.BackgroundService.NotifyAboutUpdateTokenBackground;

/// <summary>
/// Every TokenUpdateNotifier:BetweenCheckTime checks that the crypto provider finds the token
/// libraries (drivers) it is set up for; when it does not, the user is told once to update them,
/// with a button to the workplace setup page.
/// </summary>
public class NotifyAboutUpdateTokenBackground : Microsoft.Extensions.Hosting.BackgroundService
{
    private readonly ILogger<NotifyAboutUpdateTokenBackground> _logger;
    private readonly IServiceScopeFactory _scopeFactory;
    private readonly ISwConfiguration _swConfiguration;
    private readonly IUiOperation _uiOperation;
    private readonly ISwExplorer _swExplorer;

    public NotifyAboutUpdateTokenBackground(ILogger<NotifyAboutUpdateTokenBackground> logger, IServiceScopeFactory scopeFactory,
        ISwConfiguration swConfiguration, IUiOperation uiOperation, ISwExplorer swExplorer)
    {
        _logger = logger;
        _scopeFactory = scopeFactory;
        _swConfiguration = swConfiguration;
        _uiOperation = uiOperation;
        _swExplorer = swExplorer;
    }

    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        var notified = false;
        while (!stoppingToken.IsCancellationRequested && !notified)
        {
            try
            {
                using var scope = _scopeFactory.CreateScope();
                if (!scope.ServiceProvider.GetRequiredService<ITokenDriverService>().ValidateTokenDriver())
                {
                    _logger.LogInformation("Драйверы токенов не найдены или устарели, уведомляем пользователя");
                    _uiOperation.QueueNotification(new NotificationInfo
                    {
                        Text = new NotificationText { StartText = "Драйверы ключевых носителей ", BoldText = "требуют обновления", AfterBoldText = "." },
                        StatusIcon = StatusIcon.Warning,
                        ButtonSettings = new NotificationButtonSettings
                        {
                            SuccessButtonText = "Обновить",
                            NotificationButtonIcon = NotificationButtonIcon.External,
                            OnSuccessButtonClickCommand = _swExplorer.OpenSetupWorkplaceUrl
                        }
                    });
                    notified = true;
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Ошибка при проверке драйверов токенов");
            }

            if (!notified)
                await Task.Delay(_swConfiguration.TokenUpdateNotifierSettings.BetweenCheckTime, stoppingToken)
                    .ContinueWith(_ => { }, CancellationToken.None);
        }
    }
}
