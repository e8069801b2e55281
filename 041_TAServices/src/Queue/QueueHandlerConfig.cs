using Microsoft.Extensions.Configuration;
using TA.Services.Interfaces.Queue;

namespace TA.Services.Queue;

public class QueueHandlerConfig : IQueueHandlerConfig
{
    public QueueHandlerConfig(IConfiguration configuration)
    {
        TasksCountLimit = configuration.GetSection("QueueHandlerConfig").GetValue("TasksCountLimit", 4);
    }

    public int TasksCountLimit { get; }
}
