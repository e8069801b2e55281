using System;
using System.Collections.Generic;
using Microsoft.Extensions.Configuration;

namespace BackgroundAgentTask.LinuxFileOwnerChangerBackground
{
    /// <summary>
    /// Инкапсуляция доступа к настройкам таск агента в секции FileOwnerChanger
    /// </summary>
    public class FileOwnerChangerConfig
    {
        private readonly IConfigurationSection _configSection;

        public FileOwnerChangerConfig(IConfiguration config)
        {
            _configSection = config.GetSection("FileOwnerChanger");
        }

        /// <summary>
        /// В какой период менять права файлов и директорий агента для нового пользователя
        /// </summary>
        public TimeSpan ChangePeriod => TimeSpan.FromMinutes(_configSection.GetValue(
            "ChangePeriodInMinutes",
            TimeSpan.FromMinutes(30).TotalMinutes)
        );

        /// <summary>
        /// Какие файлы или директории менять
        /// </summary>
        public List<string> ChangePaths => _configSection.GetSection("ChangePaths").Get<List<string>>()
            ?? new List<string>
            {
                "Log",
                "../nohup.out"
            };
    }
}
