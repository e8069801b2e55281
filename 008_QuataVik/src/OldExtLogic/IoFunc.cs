/*
 * Performs the file, network, registry, clipboard and window I/O that MainForm's device and XML
 * processing relies on. ProcessXmlFile drives XML loading: GetXmlFile tries each configured server
 * path through DownloadFile until one succeeds, and MainForm gets paired WriteLogItem and
 * WriteLogItemStatus calls plus a ReturnValue code on failure. Search finds or creates a Trophy
 * patient folder and stores it as the -P parameter, while WriteDataFile and UpdateIniFile put
 * device data on disk. Nearly every method catches its own exceptions, logs them through NLog and
 * returns false or a default instead of throwing. WriteLogFile keeps a pending text buffer across
 * calls.
 */
using System.Net.Http.Headers;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml.Linq;
using Flurl.Http;
using Microsoft.Win32;
using MsBox.Avalonia;
using MsBox.Avalonia.Dto;
using MsBox.Avalonia.Enums;
using MsBox.Avalonia.Models;
using NLog;
using TextCopy;

namespace QuataVik.OldExtLogic;

internal class IoFunc
{
    /// <summary>
    /// Receives log items, progress updates and the ReturnValue error code, and supplies the ExFunc
    /// helpers used below.
    /// </summary>
    private readonly MainForm _mainForm;
    /// <summary>
    /// Holds log text not yet on disk. WriteLogFile appends here first and clears it only after a
    /// successful write, so entries from a failed write go out with the next successful call.
    /// </summary>
    private string _logBuffer;

    internal IoFunc(MainForm mForm)
    {
        try
        {
            _mainForm = mForm;
            _logBuffer = string.Empty;
        }
        catch (Exception ex)
        {
            logger.Error(ex);
        }
    }

    /// <summary>
    /// Returns the directory of the executing assembly. The result is true whenever that path
    /// differs from the empty string; any exception gives an empty folder and false.
    /// </summary>
    internal bool GetApplicationFolder(out string folder)
    {
        try
        {
            folder = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
            return (folder != String.Empty);
        }
        catch (Exception ex)
        {
            logger.Fatal(ex);
            folder = string.Empty;
            return false;
        }
    }

    /// <summary>
    /// Downloads the XML for xmlFile and parses it into xmlData.XmlDoc. It returns false and sets
    /// _mainForm.ReturnValue when either step fails.
    /// </summary>
    internal async Task<bool> ProcessXmlFile(XmlData xmlData, XmlFile xmlFile)
    {
        try
        {
            LogFlag logRes;
            var filePath = string.Empty;

            // Async methods cannot take ref or out parameters, so the URL that succeeded comes
            // back through this holder.
            var fileUrlHolder = new StrRef { Value = filePath };
            if (await GetXmlFile(xmlData, xmlFile, fileUrlHolder))
            {
                WriteLogFile("XMLFILEOK", xmlFile.ToString());
                // Prescription and Epoukaz share one parse log item. Language uses LogFlag.None,
                // which later suppresses its OK status.
                switch (xmlFile)
                {
                    case XmlFile.Rvg: logRes = LogFlag.XmlrvgParse; break;
                    case XmlFile.Sign: logRes = LogFlag.XmlSignParse; break;
                    case XmlFile.Prescription:
                    case XmlFile.Epoukaz: logRes = LogFlag.XmlPrescriptionParse; break;
                    case XmlFile.Payment: logRes = LogFlag.XmlPaymentParse; break;
                    case XmlFile.Language: logRes = LogFlag.None; break;
                    case XmlFile.Version: logRes = LogFlag.XmlVersionParse; break;
                    case XmlFile.Pos: logRes = LogFlag.XmlposParse; break;
                    case XmlFile.CSSZePodani: logRes = LogFlag.XMLCSSZePodaniParse; break;
                    default:
                        _mainForm.ReturnValue = ReturnValueFlag.ErrorSystem;
                        logger.Error("ProcessXmlFile default branch - returning false.");
                        return false;
                }

                _mainForm.WriteLogItem(logRes);
                // XDocument.Load reads the winning URL held in fileUrlHolder; the text that
                // DownloadFile stored in xmlData.XmlFile is not used here.
                xmlData.XmlDoc = XDocument.Load(fileUrlHolder.Value);
                _mainForm.WriteLogItemStatus(logRes != LogFlag.None ? LogFlag.Ok : LogFlag.None);
                return true;
            }
            WriteLogFile("XMLFILEERR", xmlFile.ToString());
            // Only Rvg, Sign, Language and Version have a dedicated download error. Prescription,
            // Epoukaz, Payment, Pos and CSSZePodani fall to the default branch and report
            // ErrorSystem.
            switch (xmlFile)
            {
                case XmlFile.Rvg: _mainForm.ReturnValue = ReturnValueFlag.ErrorXmlrvgDownload; break;
                case XmlFile.Sign: _mainForm.ReturnValue = ReturnValueFlag.ErrorXmlSignDownload; break;
                case XmlFile.Language: _mainForm.ReturnValue = ReturnValueFlag.ErrorXmlLanguageDownload; break;
                case XmlFile.Version: _mainForm.ReturnValue = ReturnValueFlag.ErrorXmlVersionDownload; break;
                default:
                    _mainForm.ReturnValue = ReturnValueFlag.ErrorSystem;
                    logger.Error("ProcessXmlFile XMLFILEERR default branch - returning false.");
                    return false;
            }
            logger.Error("ProcessXmlFile returning false after XMLFILEERR.");
            return false;
        }
        catch (Exception ex)
        {
            // GetXmlFile catches its own exceptions, so failures reaching here come mainly from
            // XDocument.Load, for example malformed XML, and are reported as ErrorXmlParse.
            WriteLogFile("XMLFILE", "EXCEPTION");
            _mainForm.WriteLogItemStatus(LogFlag.Error);
            _mainForm.ReturnValue = ReturnValueFlag.ErrorXmlParse;
            logger.Fatal(ex);
            return false;
        }
    }

    /// <summary>
    /// Tries each relative path in the list chosen for xmlFile, prefixed with MainServer, in order.
    /// It stops at the first download that succeeds and writes that full URL into fileUrl.
    /// </summary>
    internal async Task<bool> GetXmlFile(XmlData xmlData, XmlFile xmlFile, StrRef fileUrl)
    {
        try
        {
            int i = 1;
            string[] xmlServerFileList;
            LogFlag logRes;
            switch (xmlFile)
            {
                case XmlFile.Rvg: xmlServerFileList = Define.XML_RVG_SERVER_FILE; logRes = LogFlag.XmlrvgDownload; break;
                case XmlFile.Sign: xmlServerFileList = Define.XML_SIGN_SERVER_FILE; logRes = LogFlag.XmlSignDownload; break;
                case XmlFile.Prescription: xmlServerFileList = Define.XML_PRESCRIPTION_SERVER_FILE; logRes = LogFlag.XmlPrescriptionDownload; break;
                case XmlFile.Epoukaz: xmlServerFileList = Define.XML_EPOUKAZ_SERVER_FILE; logRes = LogFlag.XmlPrescriptionDownload; break;
                case XmlFile.Payment: xmlServerFileList = Define.XML_PAYMENT_SERVER_FILE; logRes = LogFlag.XmlPaymentDownload; break;
                case XmlFile.Language: xmlServerFileList = Define.XML_LANGUAGE_SERVER_FILE; logRes = LogFlag.None; break;
                case XmlFile.Version: xmlServerFileList = Define.XML_VERSION_SERVER_FILE; logRes = LogFlag.XmlVersionDownload; break;
                case XmlFile.Pos: xmlServerFileList = Define.XML_POS_SERVER_FILE; logRes = LogFlag.XmlposDownload; break;
                case XmlFile.CSSZePodani: xmlServerFileList = Define.XML_CSSZ_EPODANI_SERVER_FILE; logRes = LogFlag.XMLCSSZePodaniDownload; break;
                default:
                    _mainForm.ReturnValue = ReturnValueFlag.ErrorSystem;
                    logger.Error("GetXmlFile default branch - returning false.");
                    return false;
            }

            foreach (var filePath in xmlServerFileList)
            {
                var fileUrlPath = MainForm.param.MainServer + filePath;
                // Progress is logged as attempt i of the list length. With three paths, a failed
                // first try logs [1, 3] followed by an error status, and the next try logs [2, 3].
                _mainForm.WriteLogItem(logRes, [i, xmlServerFileList.Length]);
                if (await DownloadFile(fileUrlPath, xmlData))
                {
                    fileUrl.Value = fileUrlPath;
                    WriteLogFile("XMLDLOK", fileUrlPath);
                    _mainForm.WriteLogItemStatus(logRes != LogFlag.None ? LogFlag.Ok : LogFlag.None);
                    // Success sets the progress bar to 100 whichever attempt won.
                    _mainForm.UpdateProgressBar(100);
                    return true;
                }
                WriteLogFile("XMLDLERR", fileUrlPath);
                _mainForm.WriteLogItemStatus(LogFlag.Error);
                i++;
            }
            logger.Error("GetXmlFile: none of the sources succeeded. Returning false.");
            return false;
        }
        catch (Exception ex)
        {
            logger.Fatal(ex);
            _mainForm.WriteLogItemStatus(LogFlag.Error);
            return false;
        }
    }

    /// <summary>
    /// Fetches the URL as a string with Flurl and stores it in xmlData.XmlFile. A non-success
    /// status makes Flurl throw; that exception, like any network error, is logged and becomes
    /// false.
    /// </summary>
    internal async Task<bool> DownloadFile(string fileUrlPath, XmlData xmlData)
    {
        try
        {
            xmlData.XmlFile = await fileUrlPath.GetStringAsync();
            return true;
        }
        catch (Exception ex)
        {
            logger.Fatal(ex);
            return false;
        }
    }

    /// <summary>
    /// Writes pDevInfo.FileData either into an INI file, when the FileUpdateIni flag is set, or as
    /// raw bytes to every path GetDataFileList produces.
    /// </summary>
    internal bool WriteDataFile(ref DeviceProcessInfo pDevInfo)
    {
        try
        {
            var fullFilePathList = new List<string>();
            // The INI branch also needs a non-empty path list first, even though it writes to the
            // Windows folder instead.
            if (GetDataFileList(ref pDevInfo, ref fullFilePathList))
            {
                if (pDevInfo.CheckFlag(ExeFlag.FileUpdateIni))
                {
                    if (!UpdateIniFile(ref pDevInfo, pDevInfo.FileData))
                    {
                        logger.Error("WriteDataFile: UpdateIniFile returned false.");
                        return false;
                    }
                }
                else
                {
                    foreach (var filePath in fullFilePathList)
                    {
                        // FileMode.Create overwrites an existing file, and BinaryWriter writes a
                        // byte array as-is with no length prefix, so each target ends up as an
                        // exact copy of FileData.
                        using var fileStream = new FileStream(filePath, FileMode.Create, FileAccess.Write);
                        using var writer = new BinaryWriter(fileStream, Encoding.UTF8);
                        writer.Write(pDevInfo.FileData);
                    }
                }
                return true;
            }
            logger.Error("WriteDataFile: GetDataFileList returned false.");
            return false;
        }
        catch (Exception ex)
        {
            logger.Fatal(ex);
            return false;
        }
    }

    /// <summary>
    /// Puts ClipboardData on the system clipboard through TextCopy. Null or empty data returns
    /// false without touching the clipboard.
    /// </summary>
    internal bool CopyDataToClipboard(ref DeviceProcessInfo pDevInfo)
    {
        try
        {
            if (!String.IsNullOrEmpty(pDevInfo.ClipboardData))
            {
                ClipboardService.SetText(pDevInfo.ClipboardData);
                return true;
            }
            logger.Error("CopyDataToClipboard: clipboard data is empty.");
            return false;
        }
        catch (Exception ex)
        {
            logger.Fatal(ex);
            return false;
        }
    }

    internal bool Search(ref DeviceProcessInfo pDevInfo, bool bTopDirectoryOnly)
    {
        var tFolder = string.Empty;
        try
        {
            // Only the RVG_TROPHY_3 device type is handled. Its patient folder, whether found or
            // newly created, replaces the -P parameter.
            if (pDevInfo.DeviceType == "RVG_TROPHY_3")
            {
                // When SearchTrophy3DataFolder fails, -P keeps its value and the method returns
                // false.
                if (!SearchTrophy3DataFolder(pDevInfo.DataPath, ref pDevInfo, bTopDirectoryOnly, ref tFolder))
                {
                    return false;
                }
                pDevInfo.UpdateParameter("-P", tFolder);
                return true;
            }
            logger.Error("Search: Unsupported device type. Returning false.");
            return false;
        }
        catch (Exception ex)
        {
            logger.Fatal(ex);
            return false;
        }
    }

    internal async Task<bool> CallWebService(DeviceProcessInfo pDevInfo)
    {
        try
        {
            if (!string.IsNullOrEmpty(pDevInfo.WebServiceData))
            {
                // With the BrowserOpen flag the data is handed to the shell to open. Otherwise it
                // is split into a URL and a form body and sent as a POST.
                if (pDevInfo.CheckFlag(ExeFlag.BrowserOpen))
                {
                    // UseShellExecute lets the operating system open the string with its default
                    // handler, such as a browser for a URL.
                    System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo { FileName = pDevInfo.WebServiceData, UseShellExecute = true });
                    return true;
                }
                string urlPath = string.Empty, postData = string.Empty;
                _mainForm.ExFunc.SplitWebServiceData(pDevInfo.WebServiceData, ref urlPath, ref postData);
                var byteArray = new UTF8Encoding().GetBytes(postData);
                var postContent = new ByteArrayContent(byteArray);
                postContent.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");

                // AllowAnyHttpStatus stops Flurl from throwing on error codes, so the status can
                // be checked and logged below.
                var resultFlurl = await urlPath.AllowAnyHttpStatus().WithHeader("User-Agent", "xDent")
                    .PostAsync(postContent);

                if (resultFlurl.StatusCode != 200)
                {
                    WriteLogFile("WebServiceCode", resultFlurl.StatusCode.ToString());
                    logger.Error($"CallWebService failed with status {resultFlurl.StatusCode}");
                    return false;
                }
                // The response body is read but not used; success depends only on status 200.
                var responseString = await resultFlurl.GetStringAsync();
                return true;
            }
            logger.Error("CallWebService: WebServiceData is empty. Returning false.");
            return false;
        }
        catch (Exception ex)
        {
            logger.Fatal(ex);
            WriteLogFile("WebServiceError", ex.Message);
            return false;
        }
    }

    internal string ReadRegistryValue(string regPath, string regValueName, string regValueDefault)
    {
        // On non-Windows platforms resV stays null, so null is returned. An exception during the
        // lookup returns regValueDefault instead.
        string resV = null;
        try
        {
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                // Registry.GetValue yields regValueDefault when only the value name is missing. If
                // the key itself is missing it yields null, ToString throws, and the catch returns
                // the default.
                resV = Registry.GetValue(regPath, regValueName, regValueDefault).ToString();
            }
            return resV;
        }
        catch (Exception ex)
        {
            logger.Fatal(ex.Message);
            return regValueDefault;
        }
    }

    /// <summary>
    /// Appends content as one line to LocalApplicationData\xDent\&lt;idRequest&gt;.json and creates
    /// the folder if needed. Repeated calls with the same id add lines to the same file.
    /// </summary>
    internal async Task<bool> WriteRequestJSONFile(string idRequest, string content)
    {
        try
        {
            var appDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            var filePath = $"{appDataFolder}\\xDent";
            Directory.CreateDirectory(filePath);
            var filePathName = $"{filePath}\\{idRequest}.json";

            await using var sW = new StreamWriter(filePathName, true, Encoding.UTF8);
            await sW.WriteLineAsync(content);
            return true;
        }
        catch (Exception ex)
        {
            logger.Fatal(ex);
            return false;
        }
    }

    /// <summary>
    /// Appends a timestamped entry and flushes the whole pending buffer to disk. When AppLog is off
    /// it returns true without buffering anything.
    /// </summary>
    internal bool WriteLogFile(string itemName, string itemValue)
    {
        try
        {
            if (!MainForm.param.AppLog)
            {
                return true;
            }
            // An entry looks like [current time]: XMLDLOK: 'url' followed by a newline. The value
            // is trimmed first, so a null value throws and the call returns false.
            var sLog = $"[{DateTime.Now}]: {itemName}: '{itemValue.Trim()}'{Environment.NewLine}";
            _logBuffer += sLog;
            var folderLogin = $"{Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData)}\\xDent";
            Directory.CreateDirectory(folderLogin);
            var logFilePath = folderLogin + "\\xdent.log";
            // ProcessFiskalPro mode writes to a per-day file prefixed with the yyyyMMdd date;
            // every other mode shares xdent.log.
            if(MainForm.param.ExecMode == ModeFlag.ProcessFiskalPro)
            {
                logFilePath = $"{folderLogin}\\{DateTime.Now:yyyyMMdd}-xdent.log";
            }
            else
            {
                logFilePath = $"{folderLogin}\\xdent.log";
            }
            using var sW = new StreamWriter(logFilePath, true, Encoding.UTF8);
            sW.Write(_logBuffer);
            _logBuffer = string.Empty;
            return true;
        }
        catch (Exception ex)
        {
            logger.Fatal(ex);
            return false;
        }
    }

    /// <summary>
    /// Reads -F, -N, -D and -I from the device parameters, plus SearchData and FileName, and passes
    /// them positionally to the full overload. As a result -F is matched as the first name and -N
    /// as the last name.
    /// </summary>
    private bool SearchTrophy3DataFolder(string rootDataFolder, ref DeviceProcessInfo pDevInfo, bool bTopDirectoryOnly, ref string tFolder)
    {
        try
        {
            var sFileName = pDevInfo.GetParameter("-F");
            var sSurname = pDevInfo.GetParameter("-N");
            var sBirthDate = pDevInfo.GetParameter("-D");
            var sId = pDevInfo.GetParameter("-I");
            var searchData = pDevInfo.SearchData;
            return SearchTrophy3DataFolder(rootDataFolder, pDevInfo.FileName, sFileName, sSurname, sBirthDate, sId, searchData, bTopDirectoryOnly, ref tFolder);
        }
        catch (Exception ex)
        {
            logger.Fatal(ex);
            return false;
        }
    }

    /// <summary>
    /// Builds the next folder name from the last seven characters of each existing path read as a
    /// number, taking the largest and adding one. Example: prefix N with folders ending N0000012
    /// and N0000005 gives rFolder\N0000013, and with no parsable folders the result is N0000001. An
    /// empty prefix returns false, and a path shorter than seven characters throws and also returns
    /// false.
    /// </summary>
    private bool GetTrophy3NewDataFolderName(string[] folderList, string prefixId, string rFolder, ref string nFolder)
    {
        try
        {
            const string defFormat = "D7";
            const string defMask = "???????";
            const string defDivider = "\\";
            var dirNum = 0;
            if (string.IsNullOrEmpty(prefixId))
            {
                logger.Error("GetTrophy3NewDataFolderName: prefixId is empty.");
                return false;
            }
            for (var i = 0; i < folderList.Length; i++)
            {
                if (int.TryParse(folderList[i].Substring(folderList[i].Length - defMask.Length), out var num))
                {
                    if (num > dirNum)
                    {
                        dirNum = num;
                    }
                }
            }
            dirNum++;
            nFolder = rFolder + defDivider + prefixId + dirNum.ToString(defFormat);
            return true;
        }
        catch (Exception ex)
        {
            logger.Fatal(ex);
            return false;
        }
    }

    private bool CreateTrophy3FileDataFile(string sRoot, string tFolder, string sFirstName, string sLastName, string sBirthDate, string sId)
    {
        try
        {
            var sData = string.Empty;
            // Appending a backslash makes GetDirectoryName return tFolder itself, so GetFileName
            // yields its last segment, for example N0000013. That segment is used as both NUMERO
            // and EXTNUM.
            var sNum = Path.GetFileName(Path.GetDirectoryName(tFolder + "\\"));
            sData = $"{"[Patient file]"}{Environment.NewLine}{"NUMERO"}={sNum}{Environment.NewLine}{"NOM"}={sLastName}{Environment.NewLine}{"PRENOM"}={sFirstName}{Environment.NewLine}{"DATE"}={sBirthDate}{Environment.NewLine}{"SECU"}={sId}{Environment.NewLine}{"PHOTO"}={""}{Environment.NewLine}{"EXTNUM"}={sNum}{Environment.NewLine}";
            Directory.CreateDirectory(tFolder);
            // The file is opened for append, so a FILEDATA.TXT that already exists keeps its
            // earlier content.
            using var sW = new StreamWriter(tFolder + "\\" + "FILEDATA.TXT", true, Encoding.UTF8);
            sW.Write(sData);
            return true;
        }
        catch (Exception ex)
        {
            logger.Fatal(ex);
            return false;
        }
    }

    /// <summary>
    /// Looks for an existing patient folder whose data file mentions the first name, the last name
    /// and searchData. If none matches, it creates a new numbered folder containing a FILEDATA.TXT.
    /// </summary>
    private bool SearchTrophy3DataFolder(string rootDataFolder, string dataFileName, string sFirstName, string sLastName, string sBirthDate, string sId, string searchData, bool bTopDirectoryOnly, ref string tFolder)
    {
        try
        {
            var dirRoot = string.Empty;
            string dirName, dataFilePath, sFileData;
            string[] dirList;
            SearchOption dirSearchOption;
            tFolder = string.Empty;
            // Top-directory mode limits the search to rootDataFolder + initial + .RVG. For last
            // name Novak it searches <root>N.RVG for folders named N plus seven characters, after
            // the initial passes through ConvertNationalCharacters.
            if (bTopDirectoryOnly)
            {
                if (sLastName.Length < 1)
                {
                    logger.Error("SearchTrophy3DataFolder: last name too short.");
                    return false;
                }
                dirRoot = _mainForm.ExFunc.ConvertNationalCharacters(sLastName[..1]);
                dirName = dirRoot + "???????";
                dirSearchOption = SearchOption.TopDirectoryOnly;
                dataFilePath = rootDataFolder + dirRoot + ".RVG";
            }
            else
            {
                // Recursive mode leaves dirRoot empty, so when nothing matches,
                // GetTrophy3NewDataFolderName rejects the empty prefix and no folder is created.
                dirName = "*";
                dirSearchOption = SearchOption.AllDirectories;
                dataFilePath = rootDataFolder;
            }

            if (!Directory.Exists(dataFilePath))
            {
                Directory.CreateDirectory(dataFilePath);
            }

            dirList = Directory.GetDirectories(dataFilePath, dirName, dirSearchOption);

            foreach (var dirPath in dirList)
            {
                var filePath = dirPath + "\\" + dataFileName;
                if (File.Exists(filePath))
                {
                    // Data files are read as Windows code page 1250.
                    sFileData = File.ReadAllText(filePath, Encoding.GetEncoding(1250));
                    // All three substrings must appear anywhere in the file, ignoring case. The
                    // first matching folder in the order GetDirectories returns wins.
                    if (sFileData.IndexOf(sFirstName, StringComparison.OrdinalIgnoreCase) >= 0
                       && sFileData.IndexOf(sLastName, StringComparison.OrdinalIgnoreCase) >= 0
                       && sFileData.IndexOf(searchData, StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        tFolder = dirPath;
                        return true;
                    }
                }
            }
            if (GetTrophy3NewDataFolderName(dirList, dirRoot, dataFilePath, ref tFolder))
            {
                return CreateTrophy3FileDataFile(dataFilePath, tFolder, sFirstName, sLastName, sBirthDate, sId);
            }
            logger.Error("SearchTrophy3DataFolder: could not find or create target folder.");
            return false;
        }
        catch (Exception ex)
        {
            logger.Fatal(ex);
            return false;
        }
    }

    internal bool CheckFileExists(string pProcPath)
    {
        try
        {
            // Any exception from the check is logged and reported as the file not existing.
            return File.Exists(pProcPath);
        }
        catch (Exception ex)
        {
            logger.Fatal(ex);
            return false;
        }
    }

    internal bool CheckFolderExists(string pDataFolder)
    {
        try
        {
            // Any exception from the check is logged and reported as the folder not existing.
            return Directory.Exists(pDataFolder);
        }
        catch (Exception ex)
        {
            logger.Fatal(ex);
            return false;
        }
    }

    /// <summary>
    /// Fills fullFilePathList with target paths for FileName, checking sources in this order. The
    /// FileCopyToExepath flag gives just the bare FileName. Otherwise ExePathList is used when
    /// DataPath contains *, DataFolderList when it has entries, and DataPath + FileName when
    /// neither applies.
    /// </summary>
    internal bool GetDataFileList(ref DeviceProcessInfo pDevInfo, ref List<string> fullFilePathList)
    {
        try
        {
            fullFilePathList.Clear();
            List<string> dataFolders = [];
            if (pDevInfo.CheckFlag(ExeFlag.FileCopyToExepath))
            {
                fullFilePathList.Add(pDevInfo.FileName);
                return (fullFilePathList.Count > 0);
            }
            if (pDevInfo.DataPath.IndexOf("*") >= 0)
            {
                dataFolders = pDevInfo.ExePathList;
            }
            else if (pDevInfo.DataFolderList.Count >= 1)
            {
                dataFolders = pDevInfo.DataFolderList;
            }

            if (dataFolders.Count >= 1)
            {
                foreach (var dataFolder in dataFolders)
                {
                    // Each entry is cut after its last backslash and FileName is appended, so
                    // C:\App\dev.exe with FileName x.ini gives C:\App\x.ini. Entries with no
                    // backslash are skipped.
                    var dataFilePath = dataFolder.LastIndexOf("\\");
                    if (dataFilePath >= 0)
                    {
                        fullFilePathList.Add($"{dataFolder[..(dataFilePath + 1)]}{pDevInfo.FileName}");
                    }
                }
            }
            else
            {
                // DataPath is joined directly to FileName, so it must already end with a
                // separator.
                fullFilePathList.Add(pDevInfo.DataPath + pDevInfo.FileName);
            }
            var result = fullFilePathList.Count > 0;
            if (!result)
            {
                logger.Error("GetDataFileList: no files produced.");
            }
            return result;
        }
        catch (Exception ex)
        {
            logger.Fatal(ex);
            return false;
        }
    }

    internal bool CallWinApi(ref DeviceProcessInfo pDevInfo)
    {
        try
        {
            var qvWindowHandle = IntPtr.Zero;
            var qvChildWindowHandle = IntPtr.Zero;
            // FindQuickVisionWindow fills both window handles by reference, and
            // SendQuickVisionMessage needs them. If the window is not found, nothing is sent.
            if (_mainForm.ExFunc.FindQuickVisionWindow(ref qvWindowHandle, ref qvChildWindowHandle))
            {
                return _mainForm.ExFunc.SendQuickVisionMessage(ref pDevInfo, ref qvWindowHandle, ref qvChildWindowHandle);
            }
            logger.Error("CallWinApi: FindQuickVisionWindow returned false.");
            return false;
        }
        catch (Exception ex)
        {
            logger.Fatal(ex);
            return false;
        }
    }

    /// <summary>
    /// Parses fileData as INI text and writes each key into %SYSTEMROOT%\FileName through IniFile.
    /// Bracketed lines switch the current section and key lines before any section are skipped. A
    /// line without = throws on strIniValue[1], returning false after the earlier keys were already
    /// written.
    /// </summary>
    internal bool UpdateIniFile(ref DeviceProcessInfo pDevInfo, byte[] fileData)
    {
        try
        {
            // Encoding.Default is the platform default, UTF-8 on modern .NET, and the bytes are
            // decoded with it.
            var strFileData = Encoding.Default.GetString(fileData);
            var strIniSection = string.Empty;
            var strIniValue = new string[] { };
            var strDataRows = strFileData.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
            var pFile = new IniFile($"{Environment.GetEnvironmentVariable("SYSTEMROOT")}\\{pDevInfo.FileName}");
            foreach (var dataRow in strDataRows)
            {
                if (dataRow.StartsWith("[") && dataRow.EndsWith("]"))
                {
                    strIniSection = dataRow[1..(dataRow.Length - 1)];
                }
                else
                {
                    // Only the text between the first and second = becomes the value, so a=b=c
                    // writes key a with value b.
                    strIniValue = dataRow.Split('=');
                    if (!string.IsNullOrEmpty(strIniSection))
                    {
                        pFile.Write(strIniSection, strIniValue[0], strIniValue[1]);
                    }
                }
            }
            return true;
        }
        catch (Exception ex)
        {
            logger.Fatal(ex);
            return false;
        }
    }

    /// <summary>
    /// One NLog logger shared by every IoFunc instance.
    /// </summary>
    private static readonly Logger logger = LogManager.GetCurrentClassLogger();

    /// <summary>
    /// A mutable string holder that lets async methods hand a value back to their caller.
    /// </summary>
    internal class StrRef
    {
        public required string Value { get; set; }
    }
}
