/*
 * Reads and changes the live NLog configuration, using the rule whose logger pattern is "*" as the
 * general rule. A global level switch rewrites every in-memory rule, saves the new minimum level
 * into NLog.config next to the assembly so it survives a restart, and calls
 * ReconfigExistingLoggers so loggers that already exist pick up the change.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Helpers.FileSystem;
using NLog;
using NLog.Config;
using NLog.Targets;
using TA.Services.Interfaces.LoggingProvider;

namespace TA.Services.LoggingProvider
{
    public class AgentLogProviderNLog : IAgentLogProvider
    {
        private const string LogCfgFileName = "NLog.config";

        private readonly ILogger _logger = LogManager.GetCurrentClassLogger();
        
        /// <summary>
        /// True only when a general rule exists and has Trace enabled. A missing rule gives null,
        /// which is not equal to true.
        /// </summary>
        public bool ExtendedLogging => GetGeneralLoggingRule()?.IsLoggingEnabledForLevel(LogLevel.Trace) == true;

        public Microsoft.Extensions.Logging.LogLevel GetLogLevelForType(Type type)
        {
            return GetLogLevelForType(type.FullName);
        }

        public Microsoft.Extensions.Logging.LogLevel GetLogLevelForType(string type)
        {
            if (string.IsNullOrEmpty(type))
            {
                throw new ArgumentException(type);
            }

            // A specific rule wins over the general one. Its pattern, with trailing '*' and '.'
            // removed, is matched as a prefix: "TA.Services.*" becomes "TA.Services" and matches
            // "TA.Services.Http.ClientSessionCheckService". The first such rule in configuration
            // order is used.
            var rule = LogManager.Configuration.LoggingRules
                                 .FirstOrDefault(rule => rule.LoggerNamePattern != "*" && type.StartsWith(rule.LoggerNamePattern.TrimEnd('*', '.')))
                       ?? GetGeneralLoggingRule();

            if (rule == null)
            {
                throw new Exception($"Не удалось найти правило для типа {type}.");
            }

            // The lowest enabled level is taken as the rule's minimum. A rule with no enabled
            // levels makes First throw.
            var minLevel = rule.Levels.OrderBy(level => level.Ordinal).First();
            
            return GetMsLogLevel(minLevel);
        }

        public void SwitchGlobalLogLevel()
        {
            var globalRule = GetGeneralLoggingRule();

            if (globalRule == null)
            {
                throw new Exception("Не удалось найти общее правило.");
            }

            // There are only two target states: Trace goes to Info, and anything else goes to
            // Trace, so a Debug or Warn setting also becomes Trace.
            var targetLoggingLevel = globalRule.IsLoggingEnabledForLevel(LogLevel.Trace) ? LogLevel.Info : LogLevel.Trace;
          
            // The message is logged at the level in force at that moment, so it is not filtered
            // out. The second call reads the same rule object after it has been changed.
            LogToLevel(globalRule.IsLoggingEnabledForLevel(LogLevel.Trace), $"Изменяем глобальный уровень логирования на {targetLoggingLevel}.");
            
            SwitchAllRulesToLevel(targetLoggingLevel);
           
            LogManager.ReconfigExistingLoggers();
          
            LogToLevel(globalRule.IsLoggingEnabledForLevel(LogLevel.Trace), "Глобальный уровень логирования успешно изменен.");
        }

        public void AddUserNamesToTargetPaths(string agentVersion)
        {
            try
            {
                var appDataDir = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData).TrimEnd('\\').Replace('\\', '/');
                
                LogManager.Configuration.Variables["basedir"] = appDataDir + "/ECOEDOAgent/Log";
                
                LogManager.ReconfigExistingLoggers();
            }
            catch (Exception e)
            {
                _logger.Error(e,"Возникла ошибка во время добавления имени пользователя для путей до логов!");
            }
        }

        public string GetCurrentLogDir()
        {
            var loggingRule = GetGeneralLoggingRule();

            // Only the first target of the general rule is examined. No rule, or a first target
            // that is not a FileTarget, yields an empty string.
            if (loggingRule?.Targets.First() is not FileTarget fileTarget)
            {
                return string.Empty;
            }

            var now = DateTime.Now;
            // The file name layout is rendered with the current time, so any date parts in the
            // path resolve to today's folder.
            var logEventInfo = new LogEventInfo { TimeStamp = now };
            var exportFolderPath = System.IO.Path.GetDirectoryName(fileTarget.FileName.Render(logEventInfo));

            return exportFolderPath ?? string.Empty;
        }
        
        private void LogToLevel(bool isTrace, string logText)
        {
            if (isTrace)
            {
                _logger.Trace(logText);
            }
            else
            {
                _logger.Info(logText);
            }
        }

        private void SwitchAllRulesToLevel(LogLevel minLevel)
        {
            foreach (var rule in LogManager.Configuration.LoggingRules)
            {
                rule.SetLoggingLevels(minLevel, LogLevel.Fatal);
            }

            UpdateConfigurationFile(minLevel);
        }

        private void UpdateConfigurationFile(LogLevel minLevel)
        {
            try
            {
                // Every child of the first rules element in the NLog namespace gets the same
                // minlevel attribute, and PreserveWhitespace keeps the file's layout. Any failure
                // is only a warning, and the in-memory change stays in place.
                var logCfgFilePath = System.IO.Path.Combine(ApplicationAssemblyPath.AssemblyDirectory, LogCfgFileName);
                var xml = XDocument.Load(logCfgFilePath, LoadOptions.PreserveWhitespace);
                var xmlRules = xml.Descendants(XName.Get("rules", "http://www.nlog-project.org/schemas/NLog.xsd")).First();

                foreach (var xmlRule in xmlRules.Elements())
                {
                    xmlRule.SetAttributeValue("minlevel", minLevel.Name);
                }

                xml.Save(logCfgFilePath);
            }
            catch (Exception e)
            {
                _logger.Warn(e, "Не удалось обновить файл конфигурации.");
            }
        }

        private LoggingRule GetGeneralLoggingRule()
        {
            return LogManager.Configuration.LoggingRules.FirstOrDefault(rule => rule.LoggerNamePattern == "*");
        }

        private Microsoft.Extensions.Logging.LogLevel GetMsLogLevel(LogLevel minLevel)
        {
            // Uses the NLog ordinals Trace 0 through Fatal 5, and Off 6, which maps to None.
            switch (minLevel.Ordinal)
            {
                case 0:
                    return Microsoft.Extensions.Logging.LogLevel.Trace;
                case 1:
                    return Microsoft.Extensions.Logging.LogLevel.Debug;
                case 2:
                    return Microsoft.Extensions.Logging.LogLevel.Information;
                case 3:
                    return Microsoft.Extensions.Logging.LogLevel.Warning;
                case 4:
                    return Microsoft.Extensions.Logging.LogLevel.Error;
                case 5:
                    return Microsoft.Extensions.Logging.LogLevel.Critical;
                case 6:
                    return Microsoft.Extensions.Logging.LogLevel.None;
                default:
                    throw new Exception("Неизвестный уровень логирования.");
            }
        }
    }
}
