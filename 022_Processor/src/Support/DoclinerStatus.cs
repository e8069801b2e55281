/*
 * Chooses the certificate store location. GetActualStore returns CurrentUser until SetSystemStatus
 * or the Exist setter switches it to LocalMachine. No method here switches it back, and the scoped
 * registration limits the state to one scope.
 */
using Microsoft.Extensions.Logging;
using Processor.Interfaces.Support;
using System.Security.Cryptography.X509Certificates;

namespace Processor.Support;

public class DoclinerStatus : IDoclinerStatus
{
    private readonly ILogger<DoclinerStatus> _logger;

    public DoclinerStatus(ILogger<DoclinerStatus> logger)
    {
        _logger = logger;
    }
        
    public bool Exist { get; set; }

    public StoreLocation GetActualStore
    {
        get
        {
            if (!Exist) return StoreLocation.CurrentUser;

            return StoreLocation.LocalMachine;
        }
    }
    public void SetSystemStatus()
    {
        _logger.LogInformation("Сменяем статус работы ТА на работу с системным хранилищем!");
        Exist = true;
    }
}
