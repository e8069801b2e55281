/*
 * Handles the file, network and registry I/O for the device workflow. ProcessXmlFile calls
 * GetXmlFile, which tries each candidate server file through BuildAbsoluteUrl and DownloadFile,
 * then parses the URL that succeeded into XmlData. Device output goes out in one of several ways:
 * WriteDataFile (GetDataFileList, then either UpdateIniFile or a temporary-file write per target),
 * the clipboard, an HTTP POST or process start, or a window message through ExFunc. Search finds
 * or creates a patient folder for one device type. Most methods catch exceptions, log them through
 * NLog and return false, and report progress and error codes on the shared MainForm.
 */
using NLog;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;
using QuataVik.Infrastructure.Networking;
using QuataVik.Infrastructure.PlatformServices;
using QuataVik.Services.Abstractions;
using QuataVik.Services.Constants;
using QuataVik.Services.Logging;
using QuataVik.Services.Legacy;
using TextCopy;
using Flurl.Http;

namespace QuataVik.Legacy;

internal partial class IoFunc
{
    /// <summary>
    /// Nullable even though the constructor takes a non-null form. Methods that need the form
    /// either check it for null and return false, or go through LegacyMainForm, which throws.
    /// </summary>
    private readonly MainForm? _mainForm;
    private readonly ILegacyRegistryReader _registryReader;
    private readonly ILegacyIniFileInterop _iniFileInterop;
    private static readonly FastLog logger = FastLog.Wrap(LogManager.GetCurrentClassLogger());
    /// <summary>
    /// DeleteStaleTempFiles removes temporary files older than this, by last write time, before
    /// each new write.
    /// </summary>
    private static readonly TimeSpan StaleTempFileAge = TimeSpan.FromMinutes(10);
    /// <summary>
    /// Formatted log lines waiting to be appended. WriteLogFile adds to it before writing and
    /// empties it only after a successful write, so lines from a failed write go out with the next
    /// call.
    /// </summary>
    private string _logBuffer;
    /// <summary>
    /// Subfolder created beside each target data file to hold the temporary copies while they are
    /// being written.
    /// </summary>
    private const string TempDirectoryName = "tmpXdentFiles";

    /// <summary>
    /// Used where a form is mandatory: the Trophy3 folder search and CallWinApi. The
    /// InvalidOperationException it throws is caught by those methods and turned into false.
    /// </summary>
    private MainForm LegacyMainForm =>
        _mainForm ?? throw new InvalidOperationException("IoFunc requires MainForm.");

    internal IoFunc(
        MainForm mForm,
        ILegacyRegistryReader? registryReader = null,
        ILegacyIniFileInterop? iniFileInterop = null)
    {
        _mainForm = mForm;
        // Missing collaborators fall back to the default registry and INI implementations, so
        // callers pass their own only to replace them.
        _registryReader = registryReader ?? new LegacyRegistryReader();
        _iniFileInterop = iniFileInterop ?? new LegacyIniFileInterop();
        _logBuffer = string.Empty;
    }

    /// <summary>
    /// Mutable holder that lets GetXmlFile report the successful URL to its caller, because async
    /// methods cannot take ref or out parameters.
    /// </summary>
    internal class StrRef
    {
        public required string Value { get; set; }
    }

    /// <summary>
    /// Gives the directory of the executing assembly. Returns false, with folder set to empty, when
    /// that directory cannot be determined or an exception occurs.
    /// </summary>
    internal bool GetApplicationFolder(out string folder)
    {
        try
        {
            folder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) ?? string.Empty;
            return folder != string.Empty;
        }
        catch (Exception e)
        {
            logger.Error(e);
            folder = string.Empty;
            return false;
        }
    }


    /// <summary>
    /// Downloads one kind of XML file through GetXmlFile and, on success, loads it into
    /// xmlData.XmlDoc while writing progress items on the form. On failure, mForm.ReturnValue is
    /// set by stage: download failures get a code chosen by file kind, and exceptions get
    /// ErrorXmlParse.
    /// </summary>
    internal async Task<bool> ProcessXmlFile(XmlData xmlData, XmlFile xmlFile)
    {
        var mForm = _mainForm;
        try
        {
            if (mForm is null || xmlData is null)
            {
                logger.Error("ProcessXmlFile requires initialized MainForm and XmlData.");
                return false;
            }

            LogFlag logRes;
            var fileUrl = string.Empty;
            var fileUrlRef = new StrRef { Value = fileUrl };

            if (await GetXmlFile(xmlData, xmlFile, fileUrlRef))
            {
                WriteLogFile("XMLFILEOK", xmlFile.ToString());

                // Picks the parse-stage log item. Epoukaz reuses the prescription flag, and
                // Language uses LogFlag.None, which is then also passed as the status instead of
                // Success.
                switch (xmlFile)
                {
                    case XmlFile.Rvg:
                        logRes = LogFlag.XmlrvgParse;
                        break;
                    case XmlFile.Sign:
                        logRes = LogFlag.XmlSignParse;
                        break;
                    case XmlFile.Prescription:
                        logRes = LogFlag.XmlPrescriptionParse;
                        break;
                    case XmlFile.Epoukaz:
                        logRes = LogFlag.XmlPrescriptionParse;
                        break;
                    case XmlFile.Payment:
                        logRes = LogFlag.XmlPaymentParse;
                        break;
                    case XmlFile.Language:
                        logRes = LogFlag.None;
                        break;
                    case XmlFile.Version:
                        logRes = LogFlag.XmlVersionParse;
                        break;
                    case XmlFile.Pos:
                        logRes = LogFlag.XmlposParse;
                        break;
                    case XmlFile.CSSZePodani:
                        logRes = LogFlag.XMLCSSZePodaniParse;
                        break;
                    default:
                        mForm.ReturnValue = ReturnValueFlag.ErrorSystem;
                        logger.Error("ProcessXmlFile default branch - returning false.");
                        return false;
                }

                mForm.WriteLogItem(logRes);
                // The document is loaded from the URL that succeeded in GetXmlFile, not from the
                // string that DownloadFile stored in xmlData.XmlFile.
                xmlData.XmlDoc = XDocument.Load(fileUrlRef.Value ?? string.Empty);
                mForm.WriteLogItemStatus((logRes == LogFlag.None) ? LogFlag.None : LogFlag.Success);
                return true;
            }

            WriteLogFile("XMLFILEERR", xmlFile.ToString());

            // Only Rvg, Sign, Language and Version have their own download error codes. Every
            // other kind, including Prescription, Epoukaz, Payment, Pos and CSSZePodani, falls to
            // ErrorSystem. Both paths return false.
            switch (xmlFile)
            {
                case XmlFile.Rvg:
                    mForm.ReturnValue = ReturnValueFlag.ErrorXmlrvgDownload;
                    break;
                case XmlFile.Sign:
                    mForm.ReturnValue = ReturnValueFlag.ErrorXmlSignDownload;
                    break;
                case XmlFile.Language:
                    mForm.ReturnValue = ReturnValueFlag.ErrorXmlLanguageDownload;
                    break;
                case XmlFile.Version:
                    mForm.ReturnValue = ReturnValueFlag.ErrorXmlVersionDownload;
                    break;
                default:
                    mForm.ReturnValue = ReturnValueFlag.ErrorSystem;
                    logger.Error("ProcessXmlFile XMLFILEERR default branch - returning false.");
                    return false;
            }

            logger.Error("ProcessXmlFile returning false after XMLFILEERR.");
            return false;
        }
        catch (Exception ex)
        {
            // Covers exceptions from XDocument.Load as well as anything else; all are reported as
            // ErrorXmlParse.
            WriteLogFile("XMLFILE", "EXCEPTION");
            mForm?.WriteLogItemStatus(LogFlag.Error);
            if (mForm is not null)
            {
                mForm.ReturnValue = ReturnValueFlag.ErrorXmlParse;
            }
            logger.Error(ex);
            return false;
        }
    }

    /// <summary>
    /// Tries each server file template for the kind in list order and stops at the first one that
    /// downloads. The winning absolute URL goes to fileUrl.Value and the body to xmlData.XmlFile.
    /// If the template list is empty or every download fails, the result is false and ReturnValue
    /// is left unchanged.
    /// </summary>
    internal async Task<bool> GetXmlFile(XmlData xmlData, XmlFile xmlFile, StrRef fileUrl)
    {
        try
        {
            MainForm? mForm = _mainForm;

            if (mForm is null || xmlData is null)
            {
                logger.Error("GetXmlFile requires initialized MainForm and XmlData.");
                return false;
            }
            // One-based attempt index, shown with the list length in each progress item. With two
            // templates where the first fails, the items are (flag, 1, 2) marked Error, then
            // (flag, 2, 2) marked Success.
            var iSrv = 1; // first server
            var logRes = LogFlag.None;

            string[] xmlServerFileList;

            switch (xmlFile)
            {
                case XmlFile.Rvg:
                    xmlServerFileList = LegacyIoConstants.XmlRvgServerFiles;
                    logRes = LogFlag.XmlrvgDownload;
                    break;
                case XmlFile.Sign:
                    xmlServerFileList = LegacyIoConstants.XmlSignServerFiles;
                    logRes = LogFlag.XmlSignDownload;
                    break;
                case XmlFile.Prescription:
                    xmlServerFileList = LegacyIoConstants.XmlPrescriptionServerFiles;
                    logRes = LogFlag.XmlPrescriptionDownload;
                    break;
                case XmlFile.Epoukaz:
                    xmlServerFileList = LegacyIoConstants.XmlEpoukazServerFiles;
                    logRes = LogFlag.XmlPrescriptionDownload;
                    break;
                case XmlFile.Payment:
                    xmlServerFileList = LegacyIoConstants.XmlPaymentServerFiles;
                    logRes = LogFlag.XmlPaymentDownload;
                    break;
                case XmlFile.Language:
                    xmlServerFileList = LegacyIoConstants.XmlLanguageServerFiles;
                    logRes = LogFlag.None;
                    break;
                case XmlFile.Version:
                    xmlServerFileList = LegacyIoConstants.XmlVersionServerFiles;
                    logRes = LogFlag.XmlVersionDownload;
                    break;
                case XmlFile.Pos:
                    xmlServerFileList = LegacyIoConstants.XmlPosServerFiles;
                    logRes = LogFlag.XmlposDownload;
                    break;
                case XmlFile.CSSZePodani:
                    xmlServerFileList = LegacyIoConstants.XmlCsszEpodaniServerFiles;
                    logRes = LogFlag.XMLCSSZePodaniDownload;
                    break;
                default:
                    mForm.ReturnValue = ReturnValueFlag.ErrorSystem;
                    logger.Error("GetXmlFile default branch - returning false.");
                    return false;
            }

            foreach (var fileTpl in xmlServerFileList)
            {
                // Relative templates are resolved against the form's current main server.
                var fileUrlPath = BuildAbsoluteUrl(mForm.CurrentMainServer, fileTpl);

                mForm.WriteLogItem(logRes, iSrv, xmlServerFileList.Length);

                if (await DownloadFile(fileUrlPath, xmlData))
                {
                    fileUrl.Value = fileUrlPath;
                    WriteLogFile("XMLDLOK", fileUrlPath);
                    mForm.WriteLogItemStatus((logRes == LogFlag.None) ? LogFlag.None : LogFlag.Success);
                    mForm.UpdateProgressBar(100);
                    return true;
                }

                WriteLogFile("XMLDLERR", fileUrlPath);
                mForm.WriteLogItemStatus(LogFlag.Error);
                iSrv++;
            }

            logger.Error("GetXmlFile: none of the sources succeeded. Returning false.");
            return false;
        }
        catch (Exception ex)
        {
            logger.Error(ex);
            _mainForm?.WriteLogItemStatus(LogFlag.Error);
            return false;
        }
    }

    /// <summary>
    /// Joins base and path with exactly one slash: base 'srv/' and path '/a.xml' give 'srv/a.xml'.
    /// An absolute path ignores the base, and a blank base returns the path unchanged. A blank path
    /// returns an empty string, which DownloadFile rejects.
    /// </summary>
    private static string BuildAbsoluteUrl(string baseUrl, string path)
    {
        if (string.IsNullOrWhiteSpace(path))
            return string.Empty;

        if (Uri.TryCreate(path, UriKind.Absolute, out var absoluteUri))
            return absoluteUri.ToString();

        if (string.IsNullOrWhiteSpace(baseUrl))
            return path;

        return baseUrl.TrimEnd('/') + "/" + path.TrimStart('/');
    }


    /// <summary>
    /// Fetches the URL as text through the shared Flurl client into xmlData.XmlFile. Any request or
    /// read exception is logged and yields false.
    /// </summary>
    internal async Task<bool> DownloadFile(string fileUrlPath, XmlData xmlData)
    {
        try
        {
            if (xmlData is null || string.IsNullOrWhiteSpace(fileUrlPath))
            {
                return false;
            }
            xmlData.XmlFile = await OutboundHttp.DefaultFlurlClient.Request(fileUrlPath).GetStringAsync();
            return true;
        }
        catch (Exception ex)
        {
            logger.Error(ex);
            return false;
        }
    }

    /// <summary>
    /// Delivers pDevInfo.FileData to the device. With DeviceFlagUpdateIni the data are merged into
    /// an INI file; otherwise the bytes replace each path from GetDataFileList. The path list must
    /// still be built successfully in the INI case, even though it is not used there.
    /// </summary>
    internal bool WriteDataFile(ref DeviceProcessInfo pDevInfo)
    {
        try
        {
            var fullFilePathList = new List<string>();

            // v5.2.1 - Seznam cest k exe souborum musi byt získán výhradně jen pokud jsou vyplněny pouze
            // tokeny '*' v registry v DataPath polozce. Jinak pokud je uvedena cesta, tak se vyuzije primární cesta k data.
            if (!GetDataFileList(ref pDevInfo, ref fullFilePathList))
            {
                logger.Error("WriteDataFile: GetDataFileList returned false.");
                return false;
            }

            if (pDevInfo.CheckFlag(Define.DeviceFlagUpdateIni))
            {
                if (!UpdateIniFile(ref pDevInfo, pDevInfo.FileData))
                {
                    logger.Error("WriteDataFile: UpdateIniFile returned false.");
                    return false;
                }
            }
            else
            {
                // Blank paths and null FileData are skipped and still count as success. An
                // exception on one path stops the loop, leaves the files already written in place
                // and returns false.
                foreach (var fullFileName in fullFilePathList)
                {
                    if (!string.IsNullOrWhiteSpace(fullFileName) && pDevInfo.FileData != null)
                    {
                    WriteBytesAtomically(fullFileName, pDevInfo.FileData);
                    }
                }
            }

            return true;
        }
        catch (Exception ex)
        {
            logger.Error(ex);
            return false;
        }
    }

    /// <summary>
    /// Writes the bytes to a uniquely named file in the temp subfolder, flushes it to disk, then
    /// passes it with the target name to ReplaceFileWithRetry. On any failure the temporary file is
    /// deleted and the exception is rethrown to WriteDataFile.
    /// </summary>
    private static void WriteBytesAtomically(string fullFileName, byte[] data)
    {
        var directoryName = Path.GetDirectoryName(fullFileName);

        // A bare file name has no directory to hold the temp subfolder, so it is rejected.
        if (string.IsNullOrEmpty(directoryName))
            throw new InvalidOperationException($"Data file has no directory: '{fullFileName}'.");

        var tempDirectory = Path.Combine(directoryName, TempDirectoryName);
        Directory.CreateDirectory(tempDirectory);
        DeleteStaleTempFiles(tempDirectory);

        // The name is '~', the target name, a 32-character GUID and '.tmp', e.g.
        // '~data.txt.<guid>.tmp'. Each write gets its own file, and the '*.tmp' stale sweep can
        // find it.
        var temporaryFileName = Path.Combine(
            tempDirectory,
            $"~{Path.GetFileName(fullFileName)}.{Guid.NewGuid():N}.tmp");

    try
    {
        // CreateNew with no sharing makes the open fail, rather than overwrite, if the name
        // already exists.
        using (var stream = new FileStream(
            temporaryFileName,
            FileMode.CreateNew,
            FileAccess.Write,
            FileShare.None))
        {
            stream.Write(data, 0, data.Length);
            stream.Flush(flushToDisk: true);
        }

        ReplaceFileWithRetry(temporaryFileName, fullFileName);
    }
        catch
        {
            TryDeleteFile(temporaryFileName);
            throw;
        }
    }

    /// <summary>
    /// Deletes '*.tmp' files whose last write is more than ten minutes old. Younger ones are left
    /// alone so a write still in progress is not disturbed. A failure on one file is logged as a
    /// warning and the sweep continues.
    /// </summary>
    private static void DeleteStaleTempFiles(string tempDirectory)
    {
        foreach (var staleFileName in Directory.EnumerateFiles(tempDirectory, "*.tmp"))
        {
            try
            {
                if (DateTime.UtcNow - File.GetLastWriteTimeUtc(staleFileName) <= StaleTempFileAge)
                    continue;

                File.Delete(staleFileName);
            }
            catch (Exception ex)
            {
                logger.Warn(ex, "Failed to delete stale temporary data file '{FileName}'.", staleFileName);
            }
        }
    }

    /// <summary>
    /// Cleanup for the failure path. Its own errors are only logged, so they do not replace the
    /// exception being rethrown.
    /// </summary>
    private static void TryDeleteFile(string fullFileName)
    {
        try
        {
            if (File.Exists(fullFileName))
                File.Delete(fullFileName);
        }
        catch (Exception ex)
        {
            logger.Warn(ex, "Failed to delete temporary data file '{FileName}'.", fullFileName);
        }
    }

    /// <summary>
    /// Puts ClipboardData on the system clipboard through TextCopy. Null or empty data gives false
    /// without touching the clipboard.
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
        catch (Exception e)
        {
            logger.Error(e);
            return false;
        }
    }

    /// <summary>
    /// Only device type 'RVG_TROPHY_3' is handled; any other type gives false.
    /// </summary>
    internal bool Search(ref DeviceProcessInfo pDevInfo, bool bTopDirectoryOnly)
    {
        var tFolder = string.Empty;

        try
        {
            if (pDevInfo.DeviceType == "RVG_TROPHY_3")
            {
                // The folder found or created is passed to the device as the -P parameter; when no
                // folder could be found or created, Search returns false and -P keeps its value.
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
        catch (Exception e)
        {
            logger.Error(e);
            return false;
        }
    }

    /// <summary>
    /// Sends pDevInfo.WebServiceData either by starting it as a process (DeviceFlagDirectCall) or
    /// as an HTTP POST of form data. Only status 200 counts as success. Other statuses and
    /// exceptions are written to the application log and give false.
    /// </summary>
    internal async Task<bool> CallWebService(DeviceProcessInfo pDevInfo)
    {
        try
        {
            var mForm = _mainForm;
            if (mForm is null)
            {
                logger.Error("CallWebService requires initialized MainForm.");
                return false;
            }

            if (!String.IsNullOrEmpty(pDevInfo.WebServiceData))
            {
                if (pDevInfo.CheckFlag(Define.DeviceFlagDirectCall))
                {
                    // V této metodě bychom se měli spolehnout na to, v jakém údaji je uložen URL i se postData.
                    return await mForm.TryStartProcessWithElevationHandlingAsync(
                        new ProcessStartRequest(pDevInfo.WebServiceData),
                        "process:webservice-direct");
                }

                var sUrl = string.Empty;
                var sPostData = string.Empty;
                // ExFunc splits the combined string into the target URL and the form body.
                mForm.ExFunc.SplitWebServiceData(pDevInfo.WebServiceData, ref sUrl, ref sPostData);

                // https://stackoverflow.com/questions/8285491/making-httpwebrequest-post-use-utf-8-charset
                var utf8Encoding = new UTF8Encoding();
                var postBuffer = utf8Encoding.GetBytes(sPostData);
                // The bytes themselves are the form body (handed to PostUrlEncodedAsync they were
                // serialized as an object's properties, and the data was lost).
                var postContent = new ByteArrayContent(postBuffer);
                postContent.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/x-www-form-urlencoded");

                // AllowAnyHttpStatus stops Flurl from throwing on error statuses, so the check
                // below can log the status code itself.
                var response = await OutboundHttp.DefaultFlurlClient.Request(sUrl)
                                                 .AllowAnyHttpStatus()
                                                 .WithHeader("User-Agent", "xDent")
                                                 .PostAsync(postContent);

                // Other 2xx codes, such as 204, are treated as failures too.
                if (response.StatusCode != 200)
                {
                    WriteLogFile("WebServiceCode", response.StatusCode.ToString());
                    logger.Error($"CallWebService failed with status {response.StatusCode}");
                    return false;
                }

                // The response body is read and discarded.
                await response.GetStringAsync();
                return true;
            }

            logger.Error("CallWebService: WebServiceData is empty. Returning false.");
            return false;
        }
        catch (Exception e)
        {
            logger.Error(e);
            WriteLogFile("WebServiceError", e.Message);
            return false;
        }
    }

    /// <summary>
    /// Any exception from the reader falls back to regValueDefault, so callers cannot tell a failed
    /// read from a missing value.
    /// </summary>
    internal string ReadRegistryValue(string regPath, string regValueName, string regValueDefault)
    {
        try
        {
            return _registryReader.ReadValue(regPath, regValueName, regValueDefault);
        }
        catch (Exception e)
        {
            logger.Error(e.Message);
            return regValueDefault;
        }
    }

    /// <summary>
    /// Appends content plus a newline to '&lt;idRequest&gt;.json' in the application's folder under
    /// LocalApplicationData. Repeated calls with the same id add lines to one file, and idRequest
    /// goes into the file name unchanged.
    /// </summary>
    internal async Task<bool> WriteRequestJSONFile(string idRequest, string content)
    {
        try
        {
            var directory = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\xDent";
            Directory.CreateDirectory(directory);

            var path = directory + "\\" + idRequest + ".json";
            var sW = new StreamWriter(path, append: true, encoding: Encoding.UTF8);

            try
            {
                await sW.WriteLineAsync(content);
                return true;
            }
            finally
            {
                // The writer is disposed whether or not the write succeeds; an exception still
                // reaches the outer catch and gives false.
                await sW.DisposeAsync();
            }
        }
        catch (Exception e)
        {
            logger.Error(e);
            return false;
        }
    }

    /// <summary>
    /// Appends one line of the form [time]: ITEM: 'value' to the application log in
    /// LocalApplicationData. When there is no form or AppLogEnabled is not true, nothing is
    /// buffered and the call returns true.
    /// </summary>
    internal bool WriteLogFile(string itemName, string itemValue)
    {
        try
        {
            if (_mainForm?.AppLogEnabled != true)
            {
                return true;
            }
            var sN = "[{0}]: {1}: '{2}'{3}";
            var s = string.Format(sN, DateTime.Now, itemName, itemValue?.Trim() ?? string.Empty, Environment.NewLine);

            _logBuffer += s;

            var dir = string.Format("{0}\\{1}", Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "xDent");
            Directory.CreateDirectory(dir);

            var logFile = dir + "\\xdent.log";
            // In ProcessFiskalPro mode the log file name gets a yyyyMMdd prefix, giving one file
            // per day; other modes share one file.
            logFile = (_mainForm?.Mode == ModeFlag.ProcessFiskalPro)
                ? string.Format("{0}\\{1}", dir, $"{DateTime.Now:yyyyMMdd}-{"xdent.log"}")
                : string.Format("{0}\\{1}", dir, "xdent.log");

            using (var sw = new StreamWriter(logFile, append: true, encoding: Encoding.UTF8))
            {
                sw.Write(_logBuffer);
                _logBuffer = string.Empty;
            }

            return true;
        }
        catch (Exception e)
        {
            logger.Error(e);
            return false;
        }
    }

    /// <summary>
    /// Reads the patient's first name, last name, birth date and id from the -F, -N, -D and -I
    /// parameters, takes SearchData, and runs the folder search with pDevInfo.FileName as the data
    /// file to look for.
    /// </summary>
    private bool SearchTrophy3DataFolder(string rootDataFolder, ref DeviceProcessInfo pDevInfo, bool bTopDirectoryOnly, ref string tFolder)
    {

        try
        {
            var sFirstName = pDevInfo.GetParameter("-F");
            var sLastName = pDevInfo.GetParameter("-N");
            var sBirthDate = pDevInfo.GetParameter("-D");
            var sId = pDevInfo.GetParameter("-I");
            var searchData = pDevInfo.SearchData;

            return SearchTrophy3DataFolder(rootDataFolder, pDevInfo.FileName, sFirstName, sLastName, sBirthDate, sId, searchData, bTopDirectoryOnly, ref tFolder);

        }
        catch (Exception e)
        {
            logger.Error(e);
            return false;
        }

    }

    /// <summary>
    /// Builds the next folder name from prefixId and a seven-digit number one above the highest
    /// number found in the last seven characters of any listed folder. Prefix 'N' with folders
    /// ending 'N0000012' and 'N0000007' gives rFolder + '\N0000013'. With no numbered folders it
    /// gives 'N0000001'.
    /// </summary>
    private bool GetTrophy3NewDataFolderName(string[] folderList, string prefixId, string rFolder, ref string nFolder)
    {

        int folderNumber;

        try
        {
            var maxFolderNumber = 0;
            // An empty prefix, which is what the all-directories search passes, means no new
            // folder can be named.
            if (string.IsNullOrEmpty(prefixId))
            {
                logger.Error("GetTrophy3NewDataFolderName: prefixId is empty.");
                return false;
            }
            for (int i = 0; i < folderList.Length; i++)
            {
                var tplFolder = folderList[i];
                if (string.IsNullOrWhiteSpace(tplFolder))
                {
                    continue;
                }
                if (tplFolder.Length < "???????".Length)
                {
                    continue;
                }
                // Entries whose last seven characters do not parse as an int are ignored instead
                // of failing the whole scan.
                if (!int.TryParse(tplFolder.Substring(tplFolder.Length - "???????".Length), out folderNumber))
                {
                    continue;
                }
                if (folderNumber > maxFolderNumber)
                {
                    maxFolderNumber = folderNumber;
                }
            }

            if (string.IsNullOrWhiteSpace(rFolder))
            {
                return false;
            }

            nFolder = rFolder + "\\" + prefixId + (++maxFolderNumber).ToString("D7");
            return true;
        }
        catch (Exception e)
        {
            logger.Error(e);
            return false;
        }

    }

    /// <summary>
    /// Creates tFolder and appends a [Patient file] section to FILEDATA.TXT in it. NUMERO and
    /// EXTNUM are set to the folder's own name, NOM to the last name, PRENOM to the first name,
    /// DATE to the birth date and SECU to the id; PHOTO is left empty.
    /// </summary>
    private bool CreateTrophy3FileDataFile(string sRoot, string tFolder, string sFirstName, string sLastName, string sBirthDate, string sId)
    {
        try
        {
            var sData = string.Empty;
            // The trailing backslash makes GetDirectoryName return tFolder itself, so GetFileName
            // yields its last segment, e.g. 'N0000013'.
            var sNum = Path.GetFileName(Path.GetDirectoryName(tFolder + "\\"));
            var sN = "{0}{1}{2}={3}{1}{4}={5}{1}{6}={7}{1}{8}={9}{1}{10}={11}{1}{12}={13}{1}{14}={15}{1}";

            sData = string.Format(sN, "[Patient file]", Environment.NewLine,
                "NUMERO", sNum,
                "NOM", sLastName,
                "PRENOM", sFirstName,
                "DATE", sBirthDate,
                "SECU", sId,
                "PHOTO", "",
                "EXTNUM", sNum
            );

            if (string.IsNullOrWhiteSpace(tFolder))
            {
                return false;
            }

            Directory.CreateDirectory(tFolder);

            using (var sW = new StreamWriter(tFolder + "\\FILEDATA.TXT", append: true, encoding: Encoding.UTF8))
            {
                sW.Write(sData);
            }

            return true;
        }
        catch (Exception e)
        {
            logger.Error(e);
        }

        return false;
    }

    /// <summary>
    /// Resets tFolder to empty, then returns in it the first folder whose data file, read as code
    /// page 1250, contains the first name, last name and searchData without regard to case. If none
    /// matches, it names and creates the next numbered folder with its FILEDATA.TXT.
    /// </summary>
    private bool SearchTrophy3DataFolder(string rootDataFolder, string dataFileName, string sFirstName, string sLastName, string sBirthDate, string sId, string searchData, bool bTopDirectoryOnly, ref string tFolder)
    {
        string folderName;
        string dataFile;
        string dataFileContent;
        string folderCmp = string.Empty;
        tFolder = string.Empty;

        try
        {
            if (string.IsNullOrWhiteSpace(rootDataFolder))
            {
                return false;
            }

            string folderCmpPattern;
            SearchOption searchOption;
            // Top-level mode looks only in '<root><letter>.RVG', where the letter is the converted
            // first character of the last name. Root and letter are joined directly, so the root
            // must end with a separator: root 'D:\Img\' and last name 'Novak' give 'D:\Img\N.RVG'.
            if (bTopDirectoryOnly)
            {
                if (string.IsNullOrEmpty(sLastName))
                {
                    logger.Error("SearchTrophy3DataFolder: last name too short.");
                    return false;
                }
                folderCmp = LegacyMainForm.ExFunc.ConvertNationalCharacters(sLastName.Substring(0, 1));
                folderCmpPattern = folderCmp + "???????";
                searchOption = SearchOption.TopDirectoryOnly;
                folderName = rootDataFolder + folderCmp + ".RVG";
            }
            else
            {
                // Recursive mode scans every folder under the root. Because folderCmp stays empty
                // here, no new folder can be created when nothing matches.
                folderCmpPattern = "*";
                searchOption = SearchOption.AllDirectories;
                folderName = rootDataFolder;
            }

            if (string.IsNullOrWhiteSpace(folderName))
            {
                return false;
            }

            // Creating the folder first keeps GetDirectories from throwing on a first run. The
            // list is then empty, and numbering starts at 0000001.
            if (!Directory.Exists(folderName))
            {
                Directory.CreateDirectory(folderName);
            }

            var folderList = Directory.GetDirectories(folderName, folderCmpPattern, searchOption);
            foreach (var fFolder in folderList)
            {
                dataFile = fFolder + "\\" + dataFileName;
                if (!File.Exists(dataFile))
                {
                    continue;
                }

                dataFileContent = File.ReadAllText(dataFile, Encoding.GetEncoding(1250));
                // A null or empty name or searchData matches any file, because IndexOf of an empty
                // string returns 0.
                if (dataFileContent.IndexOf(sFirstName ?? string.Empty, StringComparison.OrdinalIgnoreCase) < 0)
                {
                    continue;
                }
                if (dataFileContent.IndexOf(sLastName ?? string.Empty, StringComparison.OrdinalIgnoreCase) < 0)
                {
                    continue;
                }
                if (dataFileContent.IndexOf(searchData ?? string.Empty, StringComparison.OrdinalIgnoreCase) < 0)
                {
                    continue;
                }

                tFolder = fFolder;
                return true;
            }

            // Folder was not found. Create new one.
            if (GetTrophy3NewDataFolderName(folderList, folderCmp, folderName, ref tFolder))
            {
                return CreateTrophy3FileDataFile(folderName, tFolder, sFirstName, sLastName, sBirthDate, sId);
            }

            logger.Error("SearchTrophy3DataFolder: could not find or create target folder.");
            return false;
        }
        catch (Exception e)
        {
            logger.Error(e);
            return false;
        }
    }

    internal bool CheckFileExists(string pProcPath)
    {
        try
        {
            return File.Exists(pProcPath);
        }
        catch (Exception e)
        {
            logger.Error(e);
            return false;
        }
    }

    internal bool CheckFolderExists(string pDataFolder)
    {
        try
        {
            return Directory.Exists(pDataFolder);
        }
        catch (Exception e)
        {
            logger.Error(e);
            return false;
        }
    }

    /// <summary>
    /// Fills fullFilePathList with target paths. If DeviceFlagFilePathAbsolute is set, it uses the
    /// bare FileName. Otherwise it places FileName in the directory of each ExePathList entry (when
    /// DataPath contains '*') or each DataFolderList entry, and falls back to DataPath + FileName.
    /// Returns false when nothing was produced or on an exception.
    /// </summary>
    internal bool GetDataFileList(ref DeviceProcessInfo pDevInfo, ref List<string> fullFilePathList)
    {
        var tplStrList = new List<string>();

        try
        {
            fullFilePathList.Clear();

            if (pDevInfo.CheckFlag(Define.DeviceFlagFilePathAbsolute))
            {
                fullFilePathList.Add(pDevInfo.FileName);
                // Always true here, since one entry was just added, even if FileName is empty.
                return fullFilePathList.Count > 0;
            }

            // If DataPath contains '*' but ExePathList is null or empty, tplStrList stays empty
            // and the final branch uses DataPath, '*' included, as the prefix.
            if ((pDevInfo.DataPath ?? string.Empty).IndexOf("*", StringComparison.Ordinal) >= 0)
            {
                // Special path token.
                if (pDevInfo.ExePathList != null)
                    tplStrList.AddRange(pDevInfo.ExePathList);
            }
            else if (pDevInfo.DataFolderList is { Count: >= 1 })
            {
                // There are reserve files. The multifunctional primary or reserve dir was found before.
                tplStrList.AddRange(pDevInfo.DataFolderList);
            }

            if (tplStrList.Count >= 1)
            {
                // use one or more path lists.
                foreach (var tplStr in tplStrList)
                {
                    // Keeps everything up to and including the last backslash: 'C:\Dev\run.exe'
                    // with FileName 'out.txt' gives 'C:\Dev\out.txt'. Entries with no backslash
                    // are skipped, which can leave the list empty.
                    var ptr = tplStr.LastIndexOf("\\");
                    if (ptr < 0) continue;
                    fullFilePathList.Add($"{tplStr.Substring(0, ptr + 1)}{pDevInfo.FileName}");
                }
            }
            else
            {
                // use primary file path.
                fullFilePathList.Add((pDevInfo.DataPath ?? string.Empty) + pDevInfo.FileName);
            }

            var ret = fullFilePathList.Count > 0;
            if (!ret)
            {
                logger.Error("GetDataFileList: no files produced.");
            }
            return ret;
        }
        catch (Exception e)
        {
            logger.Error(e);
            return false;
        }
    }

    /// <summary>
    /// Locates the target window pair through ExFunc and sends the device info only if both were
    /// found. The two handles start as zero and are filled in by the lookup.
    /// </summary>
    internal bool CallWinApi(ref DeviceProcessInfo pDevInfo)
    {
        try
        {
            var hWindow = new IntPtr(0);
            var hWindowCopyData = new IntPtr(0);
            
            var findResult = LegacyMainForm.ExFunc.FindQuickVisionWindow(ref hWindow, ref hWindowCopyData);
            if (findResult)
            {
                return LegacyMainForm.ExFunc.SendQuickVisionMessage(ref pDevInfo, ref hWindow, ref hWindowCopyData);
            }

            logger.Error("CallWinApi: FindQuickVisionWindow returned false.");
            return false;
        }
        catch (Exception e)
        {
            logger.Error(e);
            return false;
        }
    }

    /// <summary>
    /// Merges key=value lines from fileData into the INI file named FileName in the SYSTEMROOT
    /// folder, with one interop write per pair. Lines before the first [section] header and lines
    /// without '=' are skipped, blank lines are dropped by the split, and empty data gives false.
    /// </summary>
    internal bool UpdateIniFile(ref DeviceProcessInfo pDevInfo, byte[] fileData)
    {
        try
        {
            if (fileData is null || fileData.Length == 0)
            {
                return false;
            }

            var tempStr = Encoding.Default.GetString(fileData);
            var sNewSection = string.Empty;
            var strArray = new string[0];
            var lines = tempStr.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
            var sIniFile = string.Format("{0}\\{1}", Environment.GetEnvironmentVariable("SYSTEMROOT"), pDevInfo.FileName);

            foreach (var item in lines)
            {
                if (item.StartsWith("[") && item.EndsWith("]"))
                {
                    sNewSection = item.Substring(1, item.Length - 2);
                    continue;
                }

                strArray = item.Split('=');
                if (!string.IsNullOrEmpty(sNewSection) && strArray.Length >= 2)
                {
                    _iniFileInterop.Write(sIniFile, sNewSection, strArray[0], strArray[1]);
                }
            }

            return true;
        }
        catch (Exception e)
        {
            logger.Error(e);
        }
        return false;
    }
}
