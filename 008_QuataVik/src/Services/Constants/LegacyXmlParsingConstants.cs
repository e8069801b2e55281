/*
 * Element names, attribute names and fixed values for parsing XML request documents. Each flow has
 * its own root element name, and the child elements are shared. The file also holds profile and
 * param attributes, datainfo field ids and device status flags taken from
 * LegacyDeviceStatusConstants.
 */
namespace QuataVik.Services.Constants;

internal static class LegacyXmlParsingConstants
{
    /// <summary>
    /// The root element name is what separates one flow from another.
    /// </summary>
    internal const string RootElementRvg = "rvg";
    internal const string RootElementSign = "sign";
    internal const string RootElementPrescription = "prescription";
    /// <summary>
    /// The Epoukaz root is also prescription, the same as RootElementPrescription, so the root name
    /// alone can't tell those two flows apart.
    /// </summary>
    internal const string RootElementEpoukaz = "prescription";
    internal const string RootElementPayment = "payment";
    internal const string RootElementCsszEpodani = "csszepodani";

    internal const string DeviceElement = "device";
    internal const string TerminalElement = "terminal";
    internal const string TransactionElement = "transaction";
    internal const string LanguageElement = "language";
    internal const string ResourceElement = "resource";
    internal const string ProfileElement = "profile";
    internal const string ParamElement = "param";
    internal const string SignCertificateElement = "certificate";

    /// <summary>
    /// XML attribute names are case-sensitive, so invoiceID, connectionID and tokenType must keep
    /// exactly this casing.
    /// </summary>
    internal const string AttrType = "type";
    internal const string AttrId = "id";
    internal const string AttrProfile = "profile";
    internal const string AttrRequest = "request";
    internal const string AttrResponse = "response";
    internal const string AttrTerminal = "terminal";
    internal const string AttrInvoiceId = "invoiceID";
    internal const string AttrIpAddress = "ip";
    internal const string AttrPort = "port";
    internal const string AttrServer = "server";
    internal const string AttrLanguage = "lang";
    /// <summary>
    /// Several names share a value: LanguageAttrValue and ResourceAttrValue are both value, and
    /// AttrId and ResourceAttrId are both id.
    /// </summary>
    internal const string LanguageAttrValue = "value";
    internal const string ResourceAttrId = "id";
    internal const string ResourceAttrValue = "value";
    internal const string AttrToken = "token";
    internal const string AttrTokenType = "tokenType";
    internal const string AttrLog = "log";
    internal const string AttrInfoMsg = "infoMsg";
    internal const string AttrLockReport = "lockReport";
    internal const string AttrIdMasterAdmin = "idMasterAdmin";
    internal const string AttrIdMasterOwner = "idMasterOwner";
    internal const string AttrConnectionId = "connectionID";
    internal const string AttrSignaturePlacement = "signaturePlacement";

    /// <summary>
    /// These profile attribute names (file, exe, clipboard, search, webservice, winapi) line up
    /// with the DeviceStatus flags below.
    /// </summary>
    internal const string ProfileAttrFlag = "flag";
    internal const string ProfileAttrName = "name";
    internal const string ProfileAttrFile = "file";
    internal const string ProfileAttrExe = "exe";
    internal const string ProfileAttrClipboard = "clipboard";
    internal const string ProfileAttrSearch = "search";
    internal const string ProfileAttrWebservice = "webservice";
    internal const string ProfileAttrWinapi = "winapi";

    internal const string ParamAttrName = "name";
    internal const string ParamAttrValue = "value";

    internal const string PaymentProfileDataFieldsRequired = "required";
    internal const string PaymentProfileDataFieldsOptional = "optional";

    /// <summary>
    /// Literal attribute values: true for boolean attributes, and top or all for search scope,
    /// which line up with the SearchTop and SearchAll flags.
    /// </summary>
    internal const string AttrValTrue = "true";
    internal const string AttrValSearchTop = "top";
    internal const string AttrValSearchAll = "all";

    /// <summary>
    /// Aliases of LegacyDeviceStatusConstants, so the flag numbers are defined in one place; for
    /// example, File and Clipboard together give 1 | 4 = 5.
    /// </summary>
    internal const int DeviceStatusFile = LegacyDeviceStatusConstants.File;
    internal const int DeviceStatusExe = LegacyDeviceStatusConstants.Exe;
    internal const int DeviceStatusClipboard = LegacyDeviceStatusConstants.Clipboard;
    internal const int DeviceStatusSearchTop = LegacyDeviceStatusConstants.SearchTop;
    internal const int DeviceStatusSearchAll = LegacyDeviceStatusConstants.SearchAll;
    internal const int DeviceStatusWebservice = LegacyDeviceStatusConstants.WebService;
    internal const int DeviceStatusWinapi = LegacyDeviceStatusConstants.WinApi;

    /// <summary>
    /// The infoMsg and lockReport values, and LogValue below, are the string 1 rather than true.
    /// </summary>
    internal const string InfoMsgValue = "1";
    internal const string LockReportValue = "1";
    internal const string DataInfoIdPathExe = "pathExe";
    internal const string DataInfoIdPathData = "pathData";
    internal const string DataInfoIdFileName = "fileName";
    internal const string DataInfoIdFileData = "fileData";
    internal const string DataInfoIdClipboardData = "clipboardData";
    internal const string DataInfoIdSearchData = "searchData";
    internal const string DataInfoIdWebserviceData = "webserviceData";
    internal const string DataInfoId = "id";
    internal const string DataInfoPathFile = "pathFile";
    internal const string DataInfoLocation = "location";
    internal const string DataInfoThumbprint = "thumbprint";
    internal const string DataInfoImage = "image";
    internal const string DataInfoDesc = "description";
    internal const string DataInfoSignedFileName = "signedFileName";
    internal const string DataInfoTagList = "tagList";
    internal const string DataInfoAmount = "amount";
    internal const string DataInfoInvoiceNum = "invoiceNum";
    /// <summary>
    /// Opening and closing text for a datainfo element built as a string, with attributes placed
    /// between the two; for example, start + id="x" + end gives &lt;datainfo
    /// id="x"&gt;&lt;/datainfo&gt;.
    /// </summary>
    internal const string DataInfoTagStart = "<datainfo ";
    internal const string DataInfoTagEnd = "></datainfo>";

    /// <summary>
    /// Default language cs-CZ.
    /// </summary>
    internal const string LanguageDefault = "cs-CZ";
    internal const string LogValue = "1";
    /// <summary>
    /// The setup path attribute is named url, not a path-like name.
    /// </summary>
    internal const string UpdateAttrVersion = "version";
    internal const string UpdateAttrSetupPath = "url";
    /// <summary>
    /// Tag lists come as one string split on commas; for example, a,b,c gives three tags.
    /// </summary>
    internal const char TagListSplitter = ',';
    internal const string SidexisCodeList = "RVG_SIDEXIS";
}
