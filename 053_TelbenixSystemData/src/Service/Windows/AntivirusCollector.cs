/*
 * Gathers antivirus product details on Windows and returns them as IAntivirusInfo records. In
 * server mode it runs Get-MpComputerStatus through PowerShell and turns its "key : value" lines
 * into one Windows Defender record. Otherwise it tries up to four commands in a fixed order: the
 * wmic "2" variant, plain wmic, the PowerShell "2" variant, then plain PowerShell. It stops at the
 * first command with non-empty output. That output is cut into one block per product and converted
 * to a dictionary by MakeConvert, then to AntivirusRawData, then to AntivirusInfo with a resolved
 * executable path, a version and flags unpacked from ProductState. Most failures are logged and
 * turned into null rather than thrown.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Win32;

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

using Telbenix.SystemData.Abstractions.Enums;
using Telbenix.SystemData.Abstractions.Software;
using Telbenix.SystemData.Constants;
using Telbenix.SystemData.InternalAbstractions;
using Telbenix.SystemData.InternalAbstractions.Models;
using Telbenix.SystemData.Models;
using Telbenix.SystemData.Models.Soft;

namespace Telbenix.SystemData.Service.Windows
{
    /// <summary>
    /// Сборщик информации об антивирусе - windows версия.
    /// </summary>
    internal class AntivirusCollector : IAntivirusCollector
    {
        /// <summary>
        /// Код ошибки, при котором wmic не может получить данных.
        /// </summary>
        private const int WmicNoData = 2147217406;

        /// <summary>
        /// Код ошибки, при котором wmic не может найти namespace wmic.
        /// </summary>
        private const int WmicNoNamespace = 2147217394;

        /// <summary>
        /// логгер.
        /// </summary>
        private readonly ILogger<AntivirusCollector> _logger;

        /// <summary>
        /// процесс
        /// </summary>
        private readonly IProcessRunner _processRunAdapter;

        /// <summary>
        /// Инициализация
        /// </summary>
        /// <param name="logger"></param>
        /// <param name="processRunAdapter"></param>
        public AntivirusCollector(ILogger<AntivirusCollector> logger, IProcessRunner processRunAdapter)
        {
            _logger = logger;
            _processRunAdapter = processRunAdapter;
        }

        /// <inheritdoc />
        public IEnumerable<IAntivirusInfo> CollectAntivirusInfo(bool serverLikeWork)
        {
            // Both branches run inside this try, so an exception anywhere below becomes an error
            // log and a null result. An example is a failed ProductState parse or GetRunPath
            // finding no files. Callers must treat null as "no data", not expect an empty
            // sequence.
            try
            {
                // serverLikeWork selects the Defender-only PowerShell route; otherwise the
                // wmic/PowerShell fallback chain runs.
                return serverLikeWork ? CollectWindowsDefenderOnServer() : CollectGeneral();
            }
            catch (Exception exception)
            {
                _logger.LogError(exception, $"Не удалось собрать информацию об атнтивирусах!");
                return null;
            }
        }

        /// <summary>
        /// Собрать WindowsDefender тут не работает с wmic
        /// User - SYSTEM
        /// Для шелла
        /// c:\windows\sysnative\WindowsPowerShell\v1.0\powershell.exe
        /// powershell -ExecutionPolicy Restricted -Command &quot;Get-MpComputerStatus&quot;
        /// 
        /// </summary>
        /// <returns></returns>
        private List<IAntivirusInfo> CollectWindowsDefenderOnServer()
        {
            // The sysnative path lets a 32-bit process reach the 64-bit PowerShell under Windows
            // file system redirection. Output is decoded with the IBM866 code page.
            ProcessResultInfo processResult = _processRunAdapter.RunProcess(new ProcessRunArgs()
            {
                Arguments = "-ExecutionPolicy Restricted -Command Get-MpComputerStatus",
                Name = @"c:\windows\sysnative\WindowsPowerShell\v1.0\powershell.exe",
                StandardOutputEncoding = Encoding.GetEncoding("IBM866")
            });
            // The property pattern also fails when processResult is null, which is why the log
            // line uses the null-conditional. Parsing goes on only when the process finished with
            // exit code 0 and printed something.
            if (processResult is not { IsProcessEndWork: true, ExitCode: 0 } || string.IsNullOrEmpty(processResult.Output))
            {
                _logger.LogWarning($"Не смогли получить информацию об windows defender на текущей системе. Итог выполнения\n[{processResult?.Output}]");
                return null;
            }

            // Splitting on '\n' leaves a trailing '\r' on each line; MakeConvert trims every line,
            // so these never reach keys or values.
            string[] commandResult = processResult.Output.Trim().Split('\n');
            if (!commandResult.Any())
            {
                _logger.LogWarning($"В выводе нет необходимых данных. Итог выполнения запроса \n{processResult}");
                return null;
            }

            return ParsePwsCommandResult(commandResult);
        }

        /// <summary>
        /// PowerShell Get-MpComputerStatus command parser
        /// </summary>
        /// <param name="lines"></param>
        /// <returns></returns>
        private List<IAntivirusInfo> ParsePwsCommandResult(string[] lines)
        {
            // These four keys are the timestamps compared for LastOperateDate. They are lowercased
            // because MakeConvert lowercases every key it reads.
            string[] dates =
            {
                "AntispywareSignatureLastUpdated".ToLower(),
                "AntivirusSignatureLastUpdated".ToLower(),
                "QuickScanEndTime".ToLower(),
                "QuickScanStartTime".ToLower()
            };

            // The dictionary acts as a whitelist: MakeConvert only overwrites keys already
            // present, so any field absent from the output stays null. Values arrive lowercased,
            // which bool.TryParse still accepts as true or false.
            var dictionary = new Dictionary<string, string>
            {
                { "AMServiceVersion".ToLower(), null },
                { "AntispywareEnabled".ToLower(), null },
                { "AntivirusEnabled".ToLower(), null },
                { "IoavProtectionEnabled".ToLower(), null },
                { "OnAccessProtectionEnabled".ToLower(), null },
                { "NISEnabled".ToLower(), null },
                { "BehaviorMonitorEnabled".ToLower(), null },
                { "RealTimeProtectionEnabled".ToLower(), null },
                { "AntispywareSignatureLastUpdated".ToLower(), null },
                { "AntivirusSignatureLastUpdated".ToLower(), null },
                { "QuickScanEndTime".ToLower(), null },
                { "QuickScanStartTime".ToLower(), null }
            };

            // The separator ": " matches the list layout of Get-MpComputerStatus. For example,
            // "AntivirusEnabled          : True" splits into "AntivirusEnabled " and "True", which
            // becomes key "antivirusenabled" with value "true".
            MakeConvert(lines, ": ", dictionary);
            return new List<IAntivirusInfo>(1)
            {
                new AntivirusInfo
                {
                    // ProductState is fixed at 0 here, and ParseRealTimeStatus is not called on
                    // this path. LastOperateDate is the latest of the four dates; an unparsable
                    // date counts as DateTime.Now and so wins the Max. If none of the four is
                    // present, Max throws on the empty sequence and CollectAntivirusInfo returns
                    // null. NISEnabled feeds Firewall and OnAccessProtectionEnabled feeds
                    // UserAccountControl. Real-time status is Enable when
                    // RealTimeProtectionEnabled is true, Disable only when BehaviorMonitorEnabled
                    // parses as false, and None otherwise.
                    Name = "Windows Defender",
                    Version = dictionary["AMServiceVersion".ToLower()],
                    ProductState = 0x000000,
                    LastOperateDate = dictionary
                        .Where(x => dates.Contains(x.Key) && !string.IsNullOrEmpty(x.Value))
                        .Select(q => DateTime.TryParse(q.Value, out DateTime result) ? result : DateTime.Now)
                        .Max(),
                    WorkFormat = new AntivirusFormat()
                    {
                        Antispyware = bool.TryParse(dictionary["AntispywareEnabled".ToLower()], out bool antispyware) && antispyware,
                        Antivirus = bool.TryParse(dictionary["AntivirusEnabled".ToLower()], out bool antivirus) && antivirus,
                        InternetSettings = bool.TryParse(dictionary["IoavProtectionEnabled".ToLower()], out bool inetSetting) && inetSetting,
                        Firewall = bool.TryParse(dictionary["NISEnabled".ToLower()], out bool firewall) && firewall,
                        UserAccountControl = bool.TryParse(dictionary["OnAccessProtectionEnabled".ToLower()], out bool uac) && uac
                    },
                    RealTimeStatus = bool.TryParse(dictionary["RealTimeProtectionEnabled".ToLower()], out bool realtime) && realtime
                        ? RealTimeStatus.RealTimeProcessEnable
                        : bool.TryParse(dictionary["BehaviorMonitorEnabled".ToLower()], out bool behavior) && !behavior
                            ? RealTimeStatus.RealTimeProcessDisable
                            : RealTimeStatus.None,
                    RunCommand = GetRunPath()
                }
            };
        }

        /// <summary>
        /// Получить путь до исполняемого файла.
        /// </summary>
        /// <returns></returns>
        private string GetRunPath()
        {
            // The UI executable in the Defender folder is preferred as the run command.
            var exeWithUi =Path.Combine(@"C:\Program Files\Windows Defender","MSASCui.exe");
            if (!File.Exists(exeWithUi))
            {
                // Without it, the first .exe returned by Directory.GetFiles is used. Its order is
                // not guaranteed, and no match at all throws out to CollectAntivirusInfo.
                return Directory.GetFiles(@"C:\Program Files\Windows Defender", "*.exe", SearchOption.TopDirectoryOnly)[0];
            }
            return exeWithUi;
        }

        /// <summary>
        /// Собрать антивирусы - собирает все действия.
        /// </summary>
        /// <returns></returns>
        private List<IAntivirusInfo> CollectGeneral()
        {
            //Пробуем через wmic
            string commandResult = ExecuteWithCheck("wmic", GetWmicAntivirus2Command);
            // ExecuteWithCheck returns an empty string on any failure, so emptiness alone decides
            // whether to fall through to the next command. wmic output is parsed as key=value
            // pairs.
            if (!string.IsNullOrEmpty(commandResult))
            {
                return ParseCommandResult(commandResult, '=');
            }

            _logger.LogWarning($"Вторая версия команды по получения не сработала. Пробуем первую. Не удавшаяся команда [{GetWmicAntivirus2Command}]");
            // The variant without the "2" suffix is tried second, only after the "2" form produced
            // nothing.
            commandResult = ExecuteWithCheck("wmic", GetWmicAntivirusCommand);
            if (!string.IsNullOrEmpty(commandResult))
            {
                return ParseCommandResult(commandResult, '=');
            }

            _logger.LogWarning($"Сбор антивирусов через wmic не удачен. Команда работающая с первой версией не дала результатов [{GetWmicAntivirusCommand}]");
            _logger.LogWarning($"Пробуем собрать через PS.");
            // PowerShell output is parsed with ':' as separator instead of '='.
            commandResult = ExecuteWithCheck("powershell.exe", GetPsAntivirus2Command);
            if (!string.IsNullOrEmpty(commandResult))
            {
                return ParseCommandResult(commandResult, ':');
            }

            _logger.LogWarning($"Сбор антивирусов не удачен. Команда не дала результатов [{GetPsAntivirus2Command}]");
            _logger.LogWarning($"Вторая версия команды по получения не сработала. Пробуем собрать через PS с первой версией.");

            commandResult = ExecuteWithCheck("powershell.exe", GetPsAntivirusCommand);
            if (!string.IsNullOrEmpty(commandResult))
            {
                return ParseCommandResult(commandResult, ':');
            }

            _logger.LogWarning($"Сбор антивирусов не удачен. Команда не дала результатов [{GetPsAntivirusCommand}]");
            _logger.LogWarning($"Вывод команды пустой. Парсить нечего, считаем что антивируса нет!");
            // After all four commands come back empty, null means no antivirus was found.
            return null;
        }

        /// <summary>
        /// Конвертиурем строки в словарь значений
        /// </summary>
        /// <param name="lines"></param>
        /// <param name="separator"></param>
        /// <param name="dictionary"></param>
        private void MakeConvert(string[] lines, string separator, Dictionary<string, string> dictionary)
        {
            // Each line is trimmed, blank lines are skipped, and lines without the separator are
            // skipped too.
            foreach (string commandLine in lines)
            {
                string data = commandLine.Trim();
                if (string.IsNullOrEmpty(data))
                {
                    _logger.LogDebug($"Строку пропустим [{data}] ибо она пустая!");
                    continue;
                }

                string[] arrayData = data.Split(new[] { separator }, StringSplitOptions.None);
                if (arrayData.Length < 2)
                {
                    _logger.LogDebug($"Строку пропустим [{data}] ибо нет данных");
                    continue;
                }

                var key = arrayData[0].ToLower().Trim();
                // Everything after the first separator is rejoined, so a value may itself contain
                // the separator. For example, "pathToSignedProductExe=C:\a=b.exe" gives key
                // "pathtosignedproductexe" and value "c:\a=b.exe". Keys and values are both
                // lowercased, which later path checks rely on.
                var value = string.Join(separator, arrayData.Skip(1)).ToLower().Trim();
                // Keys not in the dictionary are ignored. When a key appears twice, the later line
                // wins.
                if (dictionary.ContainsKey(key))
                {
                    _logger.LogTrace($"Добавляем ключ [{key}]  со значением [{value}]");
                    dictionary[key] = value;
                }
            }
        }

        private string GetWmicAntivirusCommand
        {
            get
            {
                // The shared wmic template is filled with an empty suffix for the first variant.
                return string.Format(WmicCommands.GetAntivirusCommonCommand, "");
            }
        }

        private string GetWmicAntivirus2Command
        {
            get
            {
                // The same template is filled with "2" for the variant tried first in
                // CollectGeneral.
                return string.Format(WmicCommands.GetAntivirusCommonCommand, "2");
            }
        }

        private string GetPsAntivirusCommand
        {
            get
            {
                // The shared PowerShell template is filled with an empty suffix; this variant is
                // the last one tried.
                return string.Format(PsCommands.GetAntivirusCommonCommand, "");
            }
        }

        private string GetPsAntivirus2Command
        {
            get
            {
                // The PowerShell template is filled with "2" and is tried before the plain
                // variant.
                return string.Format(PsCommands.GetAntivirusCommonCommand, "2");
            }
        }

        /// <summary>
        /// Выполнить команду с проверкой возможных проблем
        /// </summary>
        /// <param name="procName"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        private string ExecuteWithCheck(string procName, string args)
        {
            try
            {
                // Starting or running the process may throw; the catch below turns that into an
                // empty string so the caller moves on to the next command.
                ProcessResultInfo processResultInfo = _processRunAdapter.RunProcess(new ProcessRunArgs()
                {
                    Arguments = args,
                    Name = procName,
                    StandardOutputEncoding = Encoding.GetEncoding("IBM866")
                });
                string commandResult = processResultInfo.Output;
                // ExitCode is nullable; with no code, the output is returned unchecked.
                if (processResultInfo.ExitCode.HasValue)
                {
                    switch (processResultInfo.ExitCode.Value)
                    {
                        // The no-data code discards whatever was printed and returns empty,
                        // forcing the next fallback command.
                        case WmicNoData:
                            // некоторые модули не могут выполниться - тогда считаем что есть тока бит дефендер.
                            _logger.LogWarning($"При выполнение команды [{args}] код выхода [{WmicNoData}]. Вывод команды при этом \n{commandResult}");
                            return string.Empty;
                        // The no-namespace code is only logged; break leaves the switch and the
                        // output is returned as is.
                        case WmicNoNamespace:
                            // некоторые модули не могут выполниться - тогда считаем что есть тока бит дефендер.
                            _logger.LogWarning($"При выполнение команды [{args}] код выхода [{WmicNoNamespace}]. Вывод команды при этом \n{commandResult}");
                            break;
                    }
                }

                _logger.LogTrace($"Команда wmic [{args}] отработала с кодом выхода [{processResultInfo.ExitCode}]. Вывод при этом \n{processResultInfo.Output}");
                // Any other exit code, nonzero included, still returns the output, and the caller
                // judges it only by emptiness.
                return commandResult;
            }
            catch (Exception exception)
            {
                _logger.LogWarning(exception, $"Возникла ошибка при сборе данных об антивирусах. Команда: {procName}. Аргументы: {args}");
                return string.Empty;
            }
        }

        /// <summary>
        /// Парсим результат выполнения команды.
        /// Команда запрашивает список свойтсв!!! Антивирусов может быть больше одного что делать - не понятно.
        /// Вывод команды таков что он весь идет в одну строку, парсим по ключу.
        /// </summary>
        /// <param name="commandResult"></param>
        /// <param name="separator"></param>
        /// <returns></returns>
        private List<IAntivirusInfo> ParseCommandResult(string commandResult, char separator)
        {
            // Команда запрашивает список свойтсв!!! Антивирусов может быть больше одного что делать - не понятно.
            string workString = commandResult.Trim();
            // The block key is the first property name, meaning the text before the first
            // separator. If the output has no separator, IndexOf gives -1, Substring throws, and
            // the whole collection returns null.
            string key = workString.Substring(0, workString.IndexOf(separator)).Trim();

            var blocks = new List<string>();
            // The loop cuts the output into blocks, each starting at an occurrence of the key.
            // Trace "a=1 b=2 a=3 b=4" with key "a": the first pass finds the next "a" after "=1
            // b=2 ", stores block "a=1 b=2 " and keeps "a=3 b=4". The second pass finds no further
            // "a", stores the rest and stops, leaving two blocks.
            while (true)
            {
                var startIndex = workString.IndexOf(key);
                if (startIndex < 0)
                {
                    break;
                }

                // The search for the next occurrence starts after the current key, so the block's
                // own key is not found again.
                var leftSide = workString.Substring(startIndex + key.Length);
                var endIndex = leftSide.IndexOf(key);
                if (endIndex < 0)
                {
                    blocks.Add(workString);
                    break;
                }

                var block = key + leftSide.Substring(0, endIndex);
                // An empty key, from output starting with the separator, makes every IndexOf
                // return 0 and the block empty. This break stops what would otherwise loop
                // forever.
                if (string.IsNullOrEmpty(block))
                {
                    break;
                }

                workString = leftSide.Substring(endIndex);
                blocks.Add(block);
            }

            var result = new List<IAntivirusInfo>(blocks.Count);
            _logger.LogTrace($"Всего блоков {blocks.Count}");
            // Each trimmed block goes through CollectFromBlock and ParseRawData, and products that
            // fail are dropped. An exception from CollectFromBlock is not caught here and
            // propagates to CollectAntivirusInfo.
            result.AddRange(blocks.Select(block => ParseRawData(CollectFromBlock(block.Trim(), separator))).Where(parseResult => parseResult != null));

            // Null rather than an empty list is returned when no product survives, matching the
            // other failure paths.
            if (!result.Any())
            {
                return null;
            }

            return result;
        }

        /// <summary>
        /// Собираем данные по исходным строкам
        /// </summary>
        /// <param name="block"></param>
        /// <param name="separator"></param>
        /// <returns></returns>
        private AntivirusRawData CollectFromBlock(string block, char separator)
        {
            // Lines within a block are separated by Environment.NewLine, unlike the '\n' split
            // used for Defender output.
            string[] arrays = block.Split(new[] { Environment.NewLine }, StringSplitOptions.None);
            if (!arrays.Any() || string.IsNullOrEmpty(block.Trim()))
            {
                _logger.LogDebug($"Информацию об антивирусах пропустим ибо нет данных!");
                // A null here reaches ParseRawData, whose try turns the resulting null dereference
                // into a logged error and a skipped product.
                return null;
            }

            // The reporting-path key is written literally because the AntivirusRawData property is
            // spelled differently.
            var dictionary = new Dictionary<string, string>
            {
                { nameof(AntivirusRawData.ProductState).ToLower(), null },
                { nameof(AntivirusRawData.DisplayName).ToLower(),  null },
                { nameof(AntivirusRawData.PathToSignedProductExe).ToLower(),  null },
                { "pathToSignedReportingExe".ToLower(),  null },
                { nameof(AntivirusRawData.TimeStamp).ToLower(),  null }
            };
            _logger.LogTrace("Приступаем к парсингу строк блока");
            _logger.LogTrace($"Блок:{block}");

            // The separator char is turned into a string because MakeConvert splits on a string.
            MakeConvert(arrays, $"{separator}", dictionary);

            // uint.Parse throws when ProductState is missing or non-numeric, and that ends the
            // whole collection with null. A missing or unparsable TimeStamp falls back to
            // DateTime.Now.
            return new AntivirusRawData
            {
                PathToSignedProductExe = dictionary[nameof(AntivirusRawData.PathToSignedProductExe).ToLower()],
                DisplayName = dictionary[nameof(AntivirusRawData.DisplayName).ToLower()],
                PathToSigneReportingExe = dictionary["pathToSignedReportingExe".ToLower()],
                ProductState = uint.Parse(dictionary[nameof(AntivirusRawData.ProductState).ToLower()]),
                TimeStamp = DateTime.TryParse(dictionary[nameof(AntivirusRawData.TimeStamp).ToLower()], out DateTime dateTime) ? dateTime : DateTime.Now
            };
        }

        /// <summary>
        /// Парсим подеготовленные вClearUp данные
        /// </summary>
        /// <param name="rawData"></param>
        /// <returns></returns>
        private IAntivirusInfo ParseRawData(AntivirusRawData rawData)
        {
            /*
             * Странный нюанс
             *     https://www.opennet.ru/tips/4680_windows_wmi_script.shtml
             *     https://stackoverflow.com/questions/11649748/error-10054-connecting-from-linux-to-windows-using-wmi
             *     Win32_Product - почему то присылает не корректный путь
             *     на 64х разрядной системе пришла строка
             *          pathToSignedProductExe=C:\Program Files (x86)\Avast Software\Avast\;   - нет exe файла
             *          pathToSignedReportingExe=C:\Program Files (x86)\Avast Software\Avast\wscui.exe
             *     на 32х разрядной системе пришла строка
             *          pathToSignedProductExe=C:\Program Files\Avast Software\Avast\;   - нет exe файла
             *          pathToSignedReportingExe=C:\Program Files\Avast Software\Avast\wscui.exe
             *
             *    Выход:
             *      Не учитывать строку в которой pathToSignedProductExe не exe и использовать строку с ReportingExe.
             */

            try
            {
                if (string.IsNullOrEmpty(rawData.PathToSignedProductExe) | string.IsNullOrEmpty(rawData.PathToSignedProductExe))
                {
                    _logger.LogWarning($"Антивирус будет пропущен. Не можем собрать данные если нет обоих путей \n{rawData}");
                    return null;
                }

                // The product path is preferred. When it does not end in ".exe", as with the
                // folder-only paths described above, the reporting path is used instead. Values
                // are lowercase, so the suffix check matches.
                var path = rawData.PathToSignedProductExe;
                if (!rawData.PathToSignedProductExe.EndsWith(".exe"))
                {
                    path = rawData.PathToSigneReportingExe;
                }

                // Path expansion has to happen before File.Exists, since wmic may report paths
                // with a Program Files variable.
                path = ExpandProgramFilesVariableMlgNosCopeEdition(path);
                // When the chosen path is missing on disk, the reporting executable is the single
                // retry, and only if it ends in "exe".
                if (!File.Exists(path))
                {
                    // отпепочка из η граней
                    if (!rawData.PathToSigneReportingExe.EndsWith("exe"))
                    {
                        _logger.LogWarning($"Антивирус будет пропущен. На компьютере не найден файл [{path}]\n{rawData}");
                        return null;
                    }

                    path = ExpandProgramFilesVariableMlgNosCopeEdition(rawData.PathToSigneReportingExe);

                    if (!File.Exists(path))
                    {
                        _logger.LogWarning($"Антивирус будет пропущен. На компьютере не найден файл [{path}]\n{rawData}");
                        return null;
                    }
                }

                // This path becomes both RunCommand and the basis for version lookup. A null
                // TimeStamp is replaced with the current time.
                var antivirusInfo = new AntivirusInfo
                {
                    Name = rawData.DisplayName,
                    Version = GetVersion(path, rawData.DisplayName),
                    LastOperateDate = rawData.TimeStamp ?? DateTime.Now,
                    RunCommand = path,
                    ProductState = rawData.ProductState
                };
                // Fills WorkFormat, RealTimeStatus and SignatureStatus from the ProductState bits.
                ParseRealTimeStatus(antivirusInfo);
                return antivirusInfo;
            }
            catch (Exception exception)
            {
                _logger.LogError(exception, $"Ошибка при попытке парсить данные об антивирусе \n {rawData}");
                return null;
            }
        }

        /// <summary>
        /// Вычислить реальный путь до файла вне зависимости от системы
        /// </summary>
        /// <param name="antivirusExecFileName"></param>
        /// <returns></returns>
        private string ExpandProgramFilesVariableMlgNosCopeEdition(string antivirusExecFileName)
        {
            // Searches for the lowercased placeholder because MakeConvert lowercases all values,
            // and string.Replace is case-sensitive.
            if (!Environment.Is64BitOperatingSystem)
            {
                if (!antivirusExecFileName.Contains("%ProgramFiles%".ToLower()))
                {
                    return antivirusExecFileName;
                }

                // On a 32-bit system the placeholder becomes the expanded %ProgramFiles% folder.
                return antivirusExecFileName.Replace("%ProgramFiles%".ToLower(), Environment.ExpandEnvironmentVariables("%ProgramFiles%"));
            }

            if (antivirusExecFileName.Contains("%ProgramFiles%".ToLower()))
            {
                // On a 64-bit system %ProgramW6432% is used because it names the native Program
                // Files folder, even when this process is 32-bit and %ProgramFiles% would point to
                // the x86 folder.
                return antivirusExecFileName.Replace("%ProgramFiles%".ToLower(), Environment.ExpandEnvironmentVariables("%ProgramW6432%"));
            }

            return antivirusExecFileName;
        }

        /// <summary>
        /// Колхоз
        /// </summary>
        /// <param name="pathToExe"></param>
        /// <param name="displayName"></param>
        /// <returns></returns>
        private string GetVersion(string pathToExe, string displayName)
        {
            // Version lookups look in the folder that contains the executable.
            var parentDir = Directory.GetParent(pathToExe).FullName;
            // For this first display-name match, a command-line tool in the same folder is run
            // with --version. The text between the first and second colon of its output is used;
            // for example, "Version: 1.2" yields "1.2".
            if (displayName.ToLower().Contains("kaspersky"))
            {
                var exeAdmin = Path.Combine(parentDir, @"kescli.exe");
                if (File.Exists(exeAdmin))
                {
                    ProcessResultInfo result = _processRunAdapter.RunProcess(new ProcessRunArgs()
                    {
                        Arguments = "--version",
                        Name = exeAdmin
                    });
                    if (result.IsProcessEndWork && result.ExitCode == 0)
                    {
                        _logger.LogTrace($"Команда [{exeAdmin} --version] вернула ответ {result.Output}");
                        if (!string.IsNullOrEmpty(result.Output) && result.Output.Contains(':'))
                        {
                            string res = result.Output.Split(':')[1].Trim();
                            _logger.LogInformation($"Для антивируса [{displayName}] версия  будет [{res}]");
                            return res;
                        }
                    }
                }
            }
            else
            {
                // For these two display-name matches, ProductVersion is read instead of
                // FileVersion.
                if (displayName.ToLower().Contains("eset") || displayName.ToLower().Contains("ikarus"))
                {
                    if (!File.Exists(pathToExe))
                    {
                        return null;
                    }

                    return FileVersionInfo.GetVersionInfo(pathToExe).ProductVersion;
                }

                // This match reads FileVersion from a DLL one folder above the executable;
                // Path.Combine keeps the "..", and File.Exists resolves it.
                if (displayName.Contains("360"))
                {
                    _logger.LogTrace($"Предположили что работаем с 360 total Security. Попробуем выбрать версию на основе файла ../QHVer.dll");
                    var qhVer = Path.Combine(parentDir, @"../QHVer.dll");
                    if (File.Exists(qhVer))
                    {
                        return FileVersionInfo.GetVersionInfo(qhVer).FileVersion;
                    }
                }
                else if (displayName.ToLower().Contains("avast"))
                {
                    // This match reads FileVersion from a UI executable in the same folder.
                    _logger.LogTrace($"Предположили что работаем с Avast Antivirus. Попробуем выбрать версию на основе файла AvastUI.exe");
                    var avastExe = Path.Combine(parentDir, @"AvastUI.exe");
                    if (File.Exists(avastExe))
                    {
                        return FileVersionInfo.GetVersionInfo(avastExe).FileVersion;
                    }
                }
            }

            // Any branch that found nothing falls through to the FileVersion of the executable
            // itself; a missing file gives a null version.
            if (!File.Exists(pathToExe))
            {
                return null;
            }

            return FileVersionInfo.GetVersionInfo(pathToExe).FileVersion;
        }

        /// <summary>
        /// Распаковать состояние.
        /// </summary>
        /// <param name="result"></param>
        private static void ParseRealTimeStatus(AntivirusInfo result)
        {
            // Bits 16–23 of ProductState hold the feature flags. For example, ProductState
            // 0x0C1000 gives flagData 0x0C = 12, which sets the 4 and 8 bits: Antivirus and
            // Antispyware. Bit 2 has no mapping.
            var flagData = (result.ProductState & UInt32.Parse("FF0000", NumberStyles.AllowHexSpecifier)) >> 16;

            var format = new AntivirusFormat();
            if ((flagData & 1) != 0)
            {
                format.Firewall = true;
            }

            if ((flagData & 4) != 0)
            {
                format.Antivirus = true;
            }

            if ((flagData & 8) != 0)
            {
                format.Antispyware = true;
            }

            if ((flagData & 16) != 0)
            {
                format.InternetSettings = true;
            }

            if ((flagData & 32) != 0)
            {
                format.UserAccountControl = true;
            }

            result.WorkFormat = format;

            // Bits 8–15 hold the real-time state. Only 0, 1, 16 and 17 are recognized; anything
            // else becomes Undefined. In the 0x0C1000 example this byte is 0x10 = 16, which gives
            // RealTimeProcessEnable.
            var rtpData = (result.ProductState & UInt32.Parse("FF00", NumberStyles.AllowHexSpecifier)) >> 8;
            switch (rtpData)
            {
                case 0:
                    result.RealTimeStatus = RealTimeStatus.None;
                    break;
                case 1:
                    result.RealTimeStatus = RealTimeStatus.SignatureChecker;
                    break;
                case 16:
                    result.RealTimeStatus = RealTimeStatus.RealTimeProcessEnable;
                    break;
                case 17:
                    result.RealTimeStatus = RealTimeStatus.RealTimeProcessDisable;
                    break;
                default:
                    result.RealTimeStatus = RealTimeStatus.Undefined;
                    break;
            }

            // The low byte holds the signature state. Only 0 and 16 are recognized; in the
            // 0x0C1000 example it is 0, which gives SignaturesNotUpdated.
            var databaseData = result.ProductState & UInt32.Parse("FF", NumberStyles.AllowHexSpecifier);
            switch (databaseData)
            {
                case 0:
                    result.SignatureStatus = SignatureStatus.SignaturesNotUpdated;
                    break;
                case 16:
                    result.SignatureStatus = SignatureStatus.SignaturesOutOfDate;
                    break;
                default:
                    result.SignatureStatus = SignatureStatus.Undefined;
                    break;
            }
        }
    }
}
