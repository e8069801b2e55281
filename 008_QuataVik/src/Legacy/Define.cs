/*
 * Central table of fixed strings and numbers shared across the program. It covers command and URI
 * words, the registry location, web API path segments and form fields, and XML element and
 * attribute names read from server configuration files. It also covers status strings written back
 * to requests, signature layout values, device status and flag bit masks, payment packet layout,
 * and timeouts. Every member is const or static readonly, so no value changes while the program
 * runs. Several groups repeat the same text under different names, so changing one constant does
 * not change its twins.
 */
namespace QuataVik.Legacy
{
    internal static class Define
    {
        /// <summary>
        /// A .NET culture name in language-region form, as CultureInfo accepts it.
        /// </summary>
        internal const string LanguageDefault = "cs-CZ";

        internal const string AppName = "Torterex Propojka";

        internal const string AppVersionUnknown = "?";

        #region Protocol defines

        #region Command line arguments

        internal const int ArgLen = 2; // PROJECT_EXTERNAL_APPS LEN(%xdent%/%API_KEY_WITH_%/%DATA%)

        /// <summary>
        /// ArgSplitter2 is a space in percent-encoded form, so the same split can handle plain text
        /// and text taken from an encoded URI.
        /// </summary>
        internal const string ArgSplitter1 = " ";

        internal const string ArgSplitter2 = "%20";

        internal const string ArgDataEndChar = "?";

        internal const string ArgUriPrefix = "torterex:";

        internal const int ArgUriPrefixLen = 6;

        /// <summary>
        /// This prefix is 7 characters long, so the text after it starts at index 7.
        /// </summary>
        internal const string ArgV2DataPrefix = "v2data=";

        /// <summary>
        /// These are the command words of the Arg group. Several equal the XML root element names
        /// further down (rvg, sign, prescription), but they are separate constants, so renaming one
        /// leaves the other unchanged.
        /// </summary>
        internal const string ArgUriInit = "init";

        internal const string ArgUriTest = "test";

        internal const string ArgUriCheck = "check";

        internal const string ArgUriTerminal = "terminal";

        internal const string ArgUriRvg = "rvg";

        internal const string ArgUriSign = "sign";

        internal const string ArgUriPrescription = "prescription";

        internal const string ArgUriEpoukaz = "epoukaz";

        internal const string ArgUriAgentSetup = "agentsetup";

        internal const string ArgUriS3Setup = "s3setup";

        internal const string ArgUriPayment = "payment";

        internal const string ArgUriPos = "pos";

        internal const string ArgUriCsszEpodani = "epodani";

        #endregion

        #region Registry

        /// <summary>
        /// A registry hive name in the string form that begins a full key path, as
        /// Registry.GetValue accepts it. Joined to RegPath with a backslash, it gives the key whose
        /// language value is named by RegValueNameLng.
        /// </summary>
        internal const string RegRoot = "HKEY_LOCAL_MACHINE";

        internal const string RegPath = @"Software\torteRex";

        internal const string RegValueNameLng = "Language";

        #endregion

        #region API

        /// <summary>
        /// These are segments of web API paths, grouped by area. Action names such as ReadData,
        /// UpdateRequest and SaveSettings recur across areas with identical text, so only the area
        /// segment tells those calls apart.
        /// </summary>
        internal const string ApiRoot = "API";

        internal const string ApiAuthToken = "token";

        internal const string ApiGallery = "Gallery";

        internal const string ApiSignature = "DocumentSign";

        internal const string ApiPrescription = "PrescriptionSign";

        internal const string ApiEpoukaz = "EpoukazSign";

        internal const string ApiPaymentTerminal = "PaymentTerminal";

        internal const string ApiPos = "POS";

        internal const string ApiCsszEpodani = "CSSZePodaniSign";

        internal const string ApiGalleryUpload = "Upload";

        internal const string ApiGalleryContractUpload = "UploadSignedDocument";

        internal const string ApiGalleryAddSystemTag = "FileSystemTag";


        internal const string ApiSignatureInitRequest = "GetRequests";

        internal const string ApiSignatureReadData = "PDFBytes";

        internal const string ApiSignatureDocInfo = "DocInfo";

        internal const string ApiSignatureSetRequestState = "SetRequestState";

        internal const string ApiSignatureSaveSettings = "SaveSettings";


        internal const string ApiPrescriptionReadData = "ReadData";

        internal const string ApiPrescriptionUpdateRequest = "UpdateRequest";

        internal const string ApiPrescriptionSaveSettings = "SaveSettings";


        internal const string ApiEpoukazReadData = "ReadData";

        internal const string ApiEpoukazUpdateRequest = "UpdateRequest";

        internal const string ApiEpoukazSaveSettings = "SaveSettings";


        internal const string ApiPaymentTerminalUpdateRequest = "UpdateRequest";


        internal const string ApiPosUpdateRequest = "UpdateRequest";

        internal const string ApiPosGetRequestData = "GetRequestData";


        internal const string ApiCsszEpodaniReadData = "ReadData";

        internal const string ApiCsszEpodaniUpdateRequest = "UpdateRequest";

        internal const string ApiCsszEpodaniSaveSettings = "SaveSettings";

        /// <summary>
        /// Unlike the single segments above, this value already contains a slash.
        /// </summary>
        internal const string ApiJsAuth = @"api/JsAuth";

        /// <summary>
        /// Standard MIME types for JSON and PDF content.
        /// </summary>
        internal const string ApiRequestType = "application/json";

        internal const string ApiMimeType = "application/pdf";

        #endregion

        #region Authentication

        /// <summary>
        /// Field names and grant value of the OAuth 2.0 password grant. A token request body
        /// carries username, password and grant_type=password.
        /// </summary>
        internal const string AuthUsernameStr = "username";

        internal const string AuthPswdStr = "password";

        internal const string AuthGrantTypeStr = "grant_type";

        internal const string AuthGrantTypeDefault = "password";

        /// <summary>
        /// The standard HTTP header that carries an access token.
        /// </summary>
        internal const string AuthHeader = "Authorization";

        #endregion

        #region WinApi

        /// <summary>
        /// Win32 values: 12 is WM_SETTEXT (0x000C), the message that sets a window's text. 3 and 5
        /// are the ShowWindow commands SW_SHOWMAXIMIZED and SW_SHOW.
        /// </summary>
        internal const int WmSettext = 12;

        internal const int SwShowmaximized = 3;

        internal const int SwShow = 5;

        #endregion

        #endregion

        #region LOGGING

        #region API KEY

        internal const int LogXmlDownloadParamLen = 2;

        #endregion

        #region SIGN

        internal const int LogSignParamLen = 2;

        internal const int LogCertificateParamLen = 1;

        #endregion

        #region PRESCRIPTION AND EPOUKAZ

        #endregion

        #region PAYMENT TERMINALS

        internal const int LogPaymentTerminalErrorParamLen = 1;

        #endregion

        #endregion

        #region XML TAGS & ATTRIBUTES

        #region ROOT ELEMENTS

        internal const string RootElementRvg = "rvg";

        internal const string RootElementSign = "sign";

        internal const string RootElementPrescription = "prescription";

        internal const string RootElementEpoukaz = "prescription";

        internal const string RootElementPayment = "payment";

        internal const string RootElementCsszEpodani = "csszepodani";

        #endregion

        #region COMMON ELEMENTS & ATTRIBUTES

        /// <summary>
        /// When these are used as XName lookups in LINQ to XML, names compare case-sensitively.
        /// Mixed-case attributes such as tokenType, connectionID and idMasterAdmin must therefore
        /// appear in the files with exactly this casing.
        /// </summary>
        internal const string DeviceElement = "device";

        internal const string AttrType = "type";

        internal const string AttrName = "name";

        internal const string AttrRequest = "request";

        internal const string AttrResponse = "response";

        internal const string AttrProfile = "profile";

        internal const string AttrToken = "token";

        internal const string AttrTokenType = "tokenType";

        internal const string AttrLog = "log";

        internal const string AttrInfoMsg = "infoMsg";

        internal const string AttrLockReport = "lockReport";

        internal const string AttrLanguage = "lang";

        internal const string AttrServer = "server";

        internal const string AttrValue = "value";

        internal const string AttrId = "id";

        internal const string AttrTerminal = "terminal";

        internal const string AttrConnectionId = "connectionID";

        internal const string AttrInvoiceId = "invoiceID";

        internal const string AttrIpAddress = "ip";

        internal const string AttrPort = "port";

        internal const string AttrIdMasterAdmin = "idMasterAdmin";

        internal const string AttrIdMasterOwner = "idMasterOwner";

        internal const string AttrSignaturePlacement = "signaturePlacement";

        #endregion

        #region SIGN

        internal const string SignCertificateElement = "certificate";

        internal const string SignGuidElement = "guid";

        internal const string SignDocTokenElement = "token";


        /// <summary>
        /// These are the two certificate source kinds named in the CertProcessInfo summary.
        /// </summary>
        internal const string SignTypeStore = "SIGN_STORE";

        internal const string SignTypeFile = "SIGN_FILE";


        internal const string SignStoreLocationCurrentUser = "CURRENT_USER";

        internal const string SignStoreLocationLocalMachine = "LOCAL_MACHINE";


        internal const string SignRequestOpen = "OPEN";

        internal const string SignRequestSuccess = "SUCCESS";

        internal const string SignRequestError = "ERROR";

        internal const string SignRequestUnknown = "UNKOWN";

        #endregion

        #region PRESCRIPTION

        /// <summary>
        /// Status strings for this group. The same EXT_ texts repeat in the Epoukaz and CSSZ
        /// groups, so all three report identical text for the same outcome.
        /// </summary>
        internal const string PrescriptionRequestStatusSigned = "EXT_SIGNED";

        internal const string PrescriptionRequestStatusErrorCert = "EXT_ERROR_CERT";

        internal const string PrescriptionRequestStatusErrorRead = "EXT_ERROR_READ";

        internal const string PrescriptionRequestStatusErrorSign = "EXT_ERROR_SIGN";

        internal const string PrescriptionRequestStatusErrorException = "EXT_ERROR_EXCEPTION";

        #endregion

        #region EPOUKAZ

        internal const string EpoukazRequestStatusSigned = "EXT_SIGNED";

        internal const string EpoukazRequestStatusErrorCert = "EXT_ERROR_CERT";

        internal const string EpoukazRequestStatusErrorRead = "EXT_ERROR_READ";

        internal const string EpoukazRequestStatusErrorSign = "EXT_ERROR_SIGN";

        internal const string EpoukazRequestStatusErrorException = "EXT_ERROR_EXCEPTION";

        #endregion

        #region PAYMENT TERMINALS

        /// <summary>
        /// Payment terminal status strings. EXT_INIT has the same text as
        /// CsszEpodaniRequestStatusInit.
        /// </summary>
        internal const string TerminalPaymentRequestStatusInit = "EXT_INIT";

        internal const string TerminalPaymentRequestStatusTerminalSend = "EXT_TERMINAL_SEND";

        internal const string TerminalPaymentRequestStatusTerminalRecv = "EXT_TERMINAL_RECV";

        internal const string TerminalPaymentRequestStatusDataError = "EXT_DATA_ERROR";

        internal const string TerminalPaymentRequestStatusTimeout = "EXT_TIMEOUT";

        internal const string TerminalPaymentRequestStatusOk = "EXT_COMPLETED_OK";

        internal const string TerminalPaymentRequestStatusError = "EXT_COMPLETED_ERROR";

        #endregion

        #region CSSZ EPODANI

        internal const string CsszEpodaniRequestStatusInit = "EXT_INIT";

        internal const string CsszEpodaniRequestStatusSigned = "EXT_SIGNED";

        internal const string CsszEpodaniRequestStatusErrorCert = "EXT_ERROR_CERT";

        internal const string CsszEpodaniRequestStatusErrorRead = "EXT_ERROR_READ";

        internal const string CsszEpodaniRequestStatusErrorSign = "EXT_ERROR_SIGN";

        internal const string CsszEpodaniRequestStatusErrorException = "EXT_ERROR_EXCEPTION";

        #endregion

        #region DEVICES & PROFILES

        internal const string TerminalElement = "terminal";

        internal const string TransactionElement = "transaction";

        #endregion

        #region SIGNATURE METADATA

        /// <summary>
        /// Keys of the standard PDF document information dictionary (Title, Author, Subject,
        /// Keywords, Creator). Author and Creator take AppName, which a const may reference because
        /// AppName is also const.
        /// </summary>
        internal const string SignMetadataTitleKey = "Title";

        internal const string SignMetadataTitleValue = "";

        internal const string SignMetadataAuthorKey = "Author";

        internal const string SignMetadataAuthorValue = AppName;

        internal const string SignMetadataSubjectKey = "Subject";

        internal const string SignMetadataSubjectValue = "";

        internal const string SignMetadataKeywordsKey = "Keywords";

        internal const string SignMetadataKeywordsValue = "";

        internal const string SignMetadataCreatorKey = "Creator";

        internal const string SignMetadataCreatorValue = AppName;

        internal const int SignExpirationNotifyDays = 14;

        #endregion

        #region SIGN MANAGEMENT

        /// <summary>
        /// The defaults alias SignTypeStore and SignStoreLocationCurrentUser, so editing those
        /// constants changes the defaults too.
        /// </summary>
        internal const string SignSettingsDefaultType = SignTypeStore;

        internal const string SignSettingsDefaultLocation = SignStoreLocationCurrentUser;

        internal const int SignSettingsDefaultPosition = 1;

        internal const float SignaturePadding = 5.0f;

        internal const float SignatureLineHeight = 6.6f;

        /// <summary>
        /// A composite format string: string.Format(SignatureFieldName, 2) gives Signature_c_2, so
        /// each index yields a distinct field name.
        /// </summary>
        internal const string SignatureFieldName = "Signature_c_{0}";

        internal const int SignSignatureTextSize = 6;

        internal const int SignSignatureMarginXText = 50;

        internal const int SignSignatureMarginXGraphic = 150;

        internal const int SignSignatureMarginY = 15;

        internal const int SignSignatureHeightText = 13;

        internal const int SignSignatureHeightGraphic = 13;

        internal const int SignSignatureMoveY = 4;

        #endregion

        #region DEVICES & PROFILES

        #region DEVICE STATUS

        // !!!!! ORNAGE FILE TOP ==> (1+4+8) ==> 13
        // !!!!! BLUE FILE      ==> (1+4+16) ==> 21

        internal const int DeviceStatusFile = 1;

        /// <summary>
        /// Each status value, together with DeviceStatusFile = 1 above, is a distinct power of two
        /// from 1 to 64, so they combine with OR. For example, File | Clipboard | SearchTop = 1 + 4
        /// + 8 = 13, and DeviceProcessInfo.CheckStatus(13) is true only when all three bits are
        /// set.
        /// </summary>
        internal const int DeviceStatusExe = 2;

        internal const int DeviceStatusClipboard = 4;

        internal const int DeviceStatusSearchTop = 8;

        internal const int DeviceStatusSearchAll = 16;

        internal const int DeviceStatusWebservice = 32;

        internal const int DeviceStatusWinapi = 64;

        #endregion

        #region DEVICE FLAGS

        // !!!!! RAW DATA ==> 1

        // !!!!! IPA-MCZ ==> 7

        // !!!!! TECNORAMA ==> 7

        // !!!!! SIDEXIS 3D ==> 15

        internal const int DeviceFlagRawData = 1;

        /// <summary>
        /// These are flag bits 2, 4 and 8, with DeviceFlagRawData = 1 above; all four together give
        /// 15. DeviceProcessInfo.UpdateFlag stores the parsed number as the whole mask.
        /// CheckFlag(DeviceFlagRawData) then decides whether GetParametersList quotes parameter
        /// values.
        /// </summary>
        internal const int DeviceFlagDirectCall = 2;

        internal const int DeviceFlagUpdateIni = 4;

        internal const int DeviceFlagFilePathAbsolute = 8;

        #endregion

        #region PROFILE ATTRIBUTES

        internal const string ProfileElement = "profile";

        internal const string ProfileAttrFlag = "flag";

        internal const string ProfileAttrName = "name";

        internal const string ProfileAttrFile = "file";

        internal const string ProfileAttrExe = "exe";

        internal const string ProfileAttrClipboard = "clipboard";

        internal const string ProfileAttrSearch = "search";

        internal const string ProfileAttrWebservice = "webservice";

        internal const string ProfileAttrWinapi = "winapi";

        #endregion

        #region DOCUMENT SIGN PROFILES


        // RVG

        // LOGIN_ID
        // CRYPTO_PRO
        // AUTOGRAM
        internal const string SignProfileSign = "sign";

        //SIGNITY
        internal const string SignProfileInfo = "info";


        // CONTRACT

        // BANKID
        // SIGNUS
        internal const string SignProfileContract = "contract";


        // SIGN & CONTRACT

        // ZDRAPI
        internal const string SignTypeMedicalReport = "MEDICAL_REPORT";

        internal const string SignTypeContract = "CONTRACT";

        #endregion

        #region EDOCPOSTMAN PROFILES



        // PRESCRIPTION

        internal const string PrescriptionProfileErecept = "erecept";

        /// <summary>
        /// ds is the customary prefix for the XML Signature namespace.
        /// </summary>
        internal const string PrescriptionSignXmlPrefix = "ds";

        /// <summary>
        /// 24 is the Windows CSP provider type PROV_RSA_AES, the provider type that supports RSA
        /// signatures with SHA-256.
        /// </summary>
        internal const int PrescriptionSignCspParameterProvRsaAes = 24;

        /// <summary>
        /// These are standard XML Signature algorithm identifiers: RSA with SHA-256 for the
        /// signature, exclusive canonicalization with comments, and SHA-256 for the digest. The
        /// WithComments variant keeps XML comments in the canonical form, so editing a comment
        /// inside signed content changes the digest.
        /// </summary>
        internal const string PrescriptionSignProcessDescription = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256";

        internal const string PrescriptionSignProcessSignatureMethod = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256";

        internal const string PrescriptionSignProcessCanonicalizationMethod = "http://www.w3.org/2001/10/xml-exc-c14n#WithComments";

        internal const string PrescriptionSignProcessDigestMethod = "http://www.w3.org/2001/04/xmlenc#sha256";


        // EPOUKAZ

        internal const string EpoukazSignXmlPrefix = "ds";

        /// <summary>
        /// A separate copy of the prescription values; changing one set does not change the other.
        /// </summary>
        internal const int EpoukazSignCspParameterProvRsaAes = 24;

        internal const string EpoukazSignProcessDescription = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256";

        internal const string EpoukazSignProcessSignatureMethod = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256";

        internal const string EpoukazSignProcessCanonicalizationMethod = "http://www.w3.org/2001/10/xml-exc-c14n#WithComments";

        internal const string EpoukazSignProcessDigestMethod = "http://www.w3.org/2001/04/xmlenc#sha256";

        #endregion

        #region PAYMENT PROFILES



        // PAYMENT DATA FIELDS

        internal const string PaymentProfileDataFieldsRequred = "required";

        internal const string PaymentProfileDataFieldsOptional = "optional";


        // PAYMENT TYPES

        internal const string PaymentTypeNone = "";

        /// <summary>
        /// Payment operation names as text. Their names match the two-digit transaction type codes
        /// further down, for example SALE with 00 and REFUND with 04.
        /// </summary>
        internal const string PaymentTypeSale = "SALE";

        internal const string PaymentTypeReversal = "REVERSAL";

        internal const string PaymentTypeRefund = "REFUND";

        internal const string PaymentTypeSubtotal = "SUBTOTAL";

        internal const string PaymentTypeTotal = "TOTAL";

        internal const string PaymentTypeHostHandshake = "HOST_HANDSHAKE";

        internal const string PaymentTypeTerminalReboot = "TERMINAL_REBOOT";

        internal const string PaymentTypeLastTransaction = "LAST_TRANSACTION";

        internal const string PaymentTypePosHandshake = "POS_HANDSHAKE";

        internal const string PaymentTypeInfo = "INFO";

        internal const string PaymentTypeHandshake = "HANDSHAKE";

        #endregion



        #region POS

        internal const string PosProcessTypeNone = "";

        internal const string PosProcessTypeSale = "SALE";

        internal const string PosProcessTypeReversal = "REVERSAL";

        internal const string PosProcessTypeStatus = "STATUS";

        internal const string PosProcessTypeTest = "TEST";
        internal const string PosProcessTypeCorrect = "CORRECT";

        #endregion

        #endregion

        #region API PAYMENT TERMINALS & POS

        internal const string TerminalTestCommandType = "TEST";

        #endregion

        #region DATA INFO

        /// <summary>
        /// A parameter is a param element carrying name, value and required attributes.
        /// </summary>
        internal const string ParamElement = "param";

        internal const string ParamAttrName = "name";

        internal const string ParamAttrValue = "value";

        internal const string ParamAttrRequired = "required";


        /// <summary>
        /// These values are all lowercase, which DeviceProcessInfo.UpdateStatus relies on: it
        /// lowercases the attribute before comparing, so an uppercase constant here could never
        /// match.
        /// </summary>
        internal const string AttrValTrue = "true";

        internal const string AttrValSearchTop = "top";

        internal const string AttrValSearchAll = "all";


        /// <summary>
        /// Start and end of a datainfo element built as text: start + attributes + end gives, for
        /// example, &lt;datainfo id="7"&gt;&lt;/datainfo&gt;. The trailing space in the start
        /// separates the element name from the first attribute, and the end text begins by closing
        /// the start tag.
        /// </summary>
        internal const string DataInfoTagStart = @"<datainfo ";

        internal const string DataInfoTagEnd = @"></datainfo>";

        internal const string DataInfoIdPathExe = "pathExe";

        internal const string DataInfoIdPathData = "pathData";

        internal const string DataInfoIdFileName = "fileName";

        internal const string DataInfoIdFileData = "fileData";

        internal const string DataInfoIdClipboardData = "clipboardData";

        internal const string DataInfoIdSearchData = "searchData";

        internal const string DataInfoIdWebserviceData = "webserviceData";


        /// <summary>
        /// pathFile, thumbprint and location correspond to the PathFile, ThumbPrint and Location
        /// properties of CertProcessInfo.
        /// </summary>
        internal const string DataInfoId = "id";

        internal const string DataInfoPathFile = "pathFile";

        internal const string DataInfoThumbprint = "thumbprint";

        internal const string DataInfoLocation = "location";

        internal const string DataInfoImage = "image";

        internal const string DataInfoDesc = "description";

        internal const string DataInfoSignedFileName = "signedFileName";

        internal const string DataInfoTagList = "tagList";

        internal const string DataInfoAmount = "amount";

        internal const string DataInfoInvoiceNum = "invoiceNum";

        #endregion

        #region RESOURCES

        internal const string LanguageElement = "language";

        internal const string LanguageAttrValue = "value";


        internal const string ResourceElement = "resource";

        internal const string ResourceAttrId = "id";

        internal const string ResourceAttrValue = "value";

        #endregion

        #endregion

        #region GENERIC  

        internal const int PostProcessStartDelay = 1500;

        #region STRING SPLITTERS

        /// <summary>
        /// Split characters: "a,b".Split(',') gives two tags, and '|' separates several process
        /// paths held in one string.
        /// </summary>
        internal const char TagListSplitter = ',';

        internal const char ProcessPathSplitter = '|';

        #endregion

        #endregion

        #region LOG FILE

        internal const string LogFileName = @"torterex.log";

        internal const string LogFolderName = @"torteRex";

        internal const string LogValue = @"1";

        #endregion

        #region UPDATE 

        internal const string InfoMsgValue = @"1";

        internal const string LockReportValue = @"1";


        /// <summary>
        /// Updater attribute names; the setup location is read from an attribute named url.
        /// </summary>
        internal const string UpdateAttrVersion = @"version";

        internal const string UpdateAttrSetupPath = @"url";

        #endregion

        #region TROPHY FIRDAY VERSION 3.0

        /// <summary>
        /// Switches for a search command line. In DeviceProcessInfo.GetParametersList a stored name
        /// is joined straight to its value. So switch -P with value C:\data becomes -P"C:\data", or
        /// -PC:\data when the raw-data flag is set.
        /// </summary>
        internal const string Trophy3SearchAttrPath = @"-P";

        internal const string Trophy3SearchAttrFirstname = @"-F";

        internal const string Trophy3SearchAttrLastname = @"-N";

        internal const string Trophy3SearchAttrBirthdate = @"-D";

        internal const string Trophy3SearchAttrId = @"-I";

        /// <summary>
        /// Seven ? wildcards; in a Windows file search pattern each ? matches exactly one
        /// character.
        /// </summary>
        internal const string Trophy3SearchMask = @"???????";

        internal const string Trophy3SearchFileName = @"FILEDATA.TXT";

        internal const string Trophy3SearchFolderSuffix = ".RVG";


        /// <summary>
        /// Header and key names of a patient text file. The header uses the same bracket form as
        /// IniSectionCharStart and IniSectionCharEnd.
        /// </summary>
        internal const string Trophy3FileHeader = @"[Patient file]";

        internal const string Trophy3FileId = @"NUMERO";

        internal const string Trophy3FileLastname = @"NOM";

        internal const string Trophy3FileFirstname = @"PRENOM";

        internal const string Trophy3FileBirthdate = @"DATE";

        internal const string Trophy3FileInsurance = @"SECU";

        internal const string Trophy3FilePhoto = @"PHOTO";

        internal const string Trophy3FileExtnum = @"EXTNUM";

        internal const string SidexisCodeList = @"RVG_SIDEXIS";

        #endregion

        #region WINAPI QUICKVISION

        /// <summary>
        /// Window class names of the kind passed to Win32 window-finding calls.
        /// </summary>
        internal const string QuickvisionMainWindowClass = "JULIE";

        internal const string QuickvisionLinkWindowClass = "MjLinkWndClass";

        internal const int QuickvisionWinapiTimeout = 20000;

        internal const string QuickvisionLinkInit = "ALINK";

        internal const string QuickvisionLinkPatient = "PA";

        internal const string QuickvisionDataId = "ID";

        internal const string QuickvisionDataFirstname = "FIRSTNAME";

        internal const string QuickvisionDataLastname = "LASTNAME";

        internal const string QuickvisionDataBirthdate = "BIRTHDATE";

        internal const int QuickvisionWinapiWait = 2000;

        #endregion

        #region DEVICE HTTP API

        /// <summary>
        /// Matches every entry when used as a file-system search pattern.
        /// </summary>
        internal const string DataFolderWildcard = "*";

        /// <summary>
        /// The application/x-www-form-urlencoded content type requires a body of percent-encoded
        /// key=value pairs joined with &amp;.
        /// </summary>
        internal const string WebServiceMethodPost = "POST";

        internal const string WebServiceUserAgent = "torteRex";

        internal const string WebServiceContentType = "application/x-www-form-urlencoded";

        #endregion

        #region SIGN

        /// <summary>
        /// 0x2000 is 8192 bytes.
        /// </summary>
        internal const int SignatureBufferSize = 0x2000;

        #endregion

        #region HTML UPDATE INFO

        /// <summary>
        /// The same folder prefixes every XML_*_SERVER_FILE path at the end of this class.
        /// </summary>
        internal const string UpdateInfoHtmlPath = @"ExternalApps/Devices";

        /// <summary>
        /// Placeholder replaced with the language code to build the file name. For example, "cs-CZ"
        /// gives torterex.updater.cs-CZ.html.
        /// </summary>
        internal const string UpdateInfoLngCodeWildcard = @"#LNG_CODE#";

        internal const string UpdateInfoHtmlFile = @"torterex.updater.#LNG_CODE#.html";

        /// <summary>
        /// #VERSION# is not a substring of #VERSION_CURRENT# or #VERSION_NEW#, because an
        /// underscore follows VERSION in those. Replacing #VERSION# therefore leaves them intact,
        /// whatever order the replacements run in.
        /// </summary>
        internal const string UpdateInfoVersionCurrentWildcard = "#VERSION_CURRENT#";

        internal const string UpdateInfoVersionNewWildcard = "#VERSION_NEW#";

        internal const string UpdateInfoVersionWildcard = "#VERSION#";

        /// <summary>
        /// With #VERSION# replaced by 3.1.0, the file name ends in .3.1.0.exe.
        /// </summary>
        internal const string UpdateInfoSetupFile = @"setup.torterex.#VERSION#.exe";

        #endregion

        #region PROFILE INI

        /// <summary>
        /// A line starting with [ and ending with ] marks a section; other lines divide at '=' into
        /// key and value, for example NOM=ABC.
        /// </summary>
        internal const string IniSectionCharStart = "[";

        internal const string IniSectionCharEnd = "]";

        internal const char IniDataSplitter = '=';

        #endregion

        #region PAYMENT TERMINALS & POS

        #region DEVICE CONNECTION


        internal const int PosConnectionTimeout = 10000; // 10 seconds

        internal const int PosRecvTimeout = 5000; // 5 seconds

        internal const int PosRecvFtcloseTimeout = 30000; // 30 seconds

        internal const int PosRecvFtcloseCardTimeout = 120000; // 120 seconds



        internal const int PaymentTerminalConnectionTimeout = 10000;

        internal const int PaymentTerminalSubnetPingTimeout = 250;

        internal const int PaymentTerminalSubnetScanTimeout = 500;

        internal const int PaymentTerminalRecvTimeout = 60000;

        #endregion

        #region PAYMENT PACKET

        /// <summary>
        /// Terminal id slice of a packet: Substring(5, 8) takes characters 5 to 12.
        /// </summary>
        internal const int PaymentPacketTerminalIdStart = 5;

        internal const int PaymentPacketTerminalIdLen = 8;



        internal const int DataPartLen = 4;



        /// <summary>
        /// Checksum length in characters; the fixed checksum strings below, A5A5 and 0000, are each
        /// exactly this long.
        /// </summary>
        internal const int CrcChecksumLen = 4;


        internal const string IngenicoConfirmMsgCrc = "A5A5";


        internal const string PaxDefaultMsgCrc = "0000";


        internal const string ActivityMsgCrc = "0000";



        /// <summary>
        /// This is PaymentMsgHeaderLen (36) plus two single characters, so a packet shorter than 38
        /// cannot hold a full header and both of them.
        /// </summary>
        internal const int PacketMinLen = 38; // 36 + 1 + 1


        internal const string PaymentHeaderProtocolTypeIngenicoAt = "B0";


        internal const string PaymentHeaderProtocolTypePax0 = "B0";

        internal const string PaymentHeaderProtocolTypePax1 = "B1";

        internal const string PaymentHeaderProtocolTypePax2 = "B2";

        internal const string PaymentHeaderProtocolTypePaxSend = "B1";


        /// <summary>
        /// The header layout follows from these indexes: characters 1 to 2 hold the protocol type
        /// (B0, B1, B2), 3 to 4 hold the version 01, and 5 to 12 hold the terminal id. All of them
        /// lie inside the 36-character header.
        /// </summary>
        internal const int PaymentHeaderProtocolTypeStartIndex = 1;


        internal const string PaymentHeaderProtocolVersion = "01";

        internal const int PaymentHeaderProtocolVersionStartIndex = 3;


        internal const int PaymentMsgHeaderLen = 36;


        /// <summary>
        /// Index positions within one message field: for the field R00, character 0 is the
        /// identifier R and the value starts at index 1, giving 00.
        /// </summary>
        internal const int PaymentMsgFieldIdentifierIndex = 0;

        internal const int PaymentMsgFieldValueIndex = 1;


        // MAX RESPONSE FIELD LENGTHS (4 bytes)

        // A: DESIRED CASHBACK:    9999998xy  ==> 9999999       / 1570      ===> CZK 99 999 999.00
        // B: PAID AMOUNT:         02147483647xy	==> 2147483647  / 4294967294 ===> CZK 21 474 836.47
        // C: PROCESSOR MSG:       text 
        // D: CARD NUMBER:         798000009xy
        // E: ACQUISITION PROCESSOR: 1
        // F: TRANSACTION ID:      (for storno)
        // G: RESPONSE MSG:        text
        // I: CARD AREA:           1 - EUROPE 2 - US 3 - ASIA 4 - JAPAN 5 - CANADA 
        // L: LANGUAGE:            text
        // M: COMPANY ID:          1
        // Q: RECEIPT (GPE "save_receipt_info" ==> 1): text
        // R: RESPONSE CODE        00xy
        // S: INVOICE NUMBER:      4000000001
        // T: TRANSACTION TYPE    002
        // U: ACCOUNT TYPE         04xy
        // X: ADDITIONAL RECEIPT DATA (GPE "return_customer_copy_flag")  ==> 0/1
        // Z: REFERENCE NUMBER     150000004xy

        internal const int TransactionResponseCodeAcceptMin = 0; // "Ano"

        /// <summary>
        /// Response codes from Min to Max count as accepted; for example, code 05 parsed as 5 lies
        /// within 0 to 10.
        /// </summary>
        internal const int TransactionResponseCodeAcceptMax = 10; // "Ano"

        #endregion

        #region PAYMENT TRANSCATION

        //DATA MSG ID	NAME                TYPE-FORMAT INPUT ONLY OUTPUT ONLY ADDITIONAL INFO
        //NS            TRANSACTION TYPE    string              X             Standard: 00    Reversal: 10    Refund and Debit:   04 Force Sale:   66

        //NA            AMOUNT              n-12                X             Minor units of currency excluding all punctuation; include leading zeroes

        //NH            INVOICE NUMBER      n-10                X
        //NI            CASHIER ID          an..64              X
        //NZ            REF NUMBER          n-12                X             For PCs Offline value is 190000........
        //NB            AUTH NUMBER         an-6               71             For PCs Offline value is ======
        //NL            CARD NAME           an..64             43
        //NO            MASKED CARD         an-19              48

        //ZA            RELATED AMOUNT      n-12               30
        //ZB            RELATED INVOICE     n-10               37
        //ZC            RELATED TERMINAL    n-8                73


        //MESSAGE FIELD

        //'A'
        //'B'
        //'C'
        //'D'
        //'E'
        //'F'
        //'G'
        //'H'
        //'I'
        //'K'
        //'L'
        //'M'
        //'N'
        //'O'
        //'P'
        //'Q'
        //'R'
        //'S'
        //'T'
        //'U'
        //'X'
        //'Y'
        //'Z'



        // TRANSACTION FIELDS

        internal const string TransactionFieldIdPaidAmount = @"B";

        /// <summary>
        /// Single-letter field identifiers within a response message.
        /// </summary>
        internal const string TransactionFieldTransactionType = @"T";

        internal const string TransactionFieldInvoiceNumber = @"S";

        internal const string TransactionFieldIdResponseCode = @"R";

        internal const string TransactionFieldIdResponseMsg = @"g";

        internal const string TransactionFieldIdTransactionId = @"F";


        // TYPES

        internal const string TransactionTypeSale = @"00";

        /// <summary>
        /// Two-digit transaction type codes sent as text. Sale 00, Reversal 10 and Refund 04 match
        /// the NS codes in the table above.
        /// </summary>
        internal const string TransactionTypeReversal = @"10";

        internal const string TransactionTypeRefund = @"04";

        internal const string TransactionTypeSubtotal = @"65";

        internal const string TransactionTypeTotal = @"60";

        internal const string TransactionTypeHostHandshake = @"13";

        internal const string TransactionTypeTerminalReboot = @"90";

        internal const string TransactionTypeLastTransactionGpe = @"17";

        internal const string TransactionTypeLastTransactionCsob = @"82";

        internal const string TransactionTypePosHandshake = @"91";

        internal const string TransactionTypeHandshake = @"80";

        internal const string TransactionTypeInfo = @"95";

        #endregion

        #region PAYMENT MESSAGES

        /// <summary>
        /// ASCII STX (0x02) and ETX (0x03) control bytes, which mark the start and end of a
        /// packet's text.
        /// </summary>
        internal const byte SendPacketStx = 0x02;

        internal const byte SendPacketEtx = 0x03;

        #endregion

        #endregion


        // FOLDERS & FILES

        internal static readonly string[] XML_RVG_SERVER_FILE = ["ExternalApps/Devices/torterex.devices.xml"];

        /// <summary>
        /// Each path is wrapped in a one-element array. readonly fixes only the array reference;
        /// the elements can still be overwritten.
        /// </summary>
        internal static readonly string[] XML_SIGN_SERVER_FILE = ["ExternalApps/Devices/torterex.sign.xml"];

        internal static readonly string[] XML_PRESCRIPTION_SERVER_FILE = ["ExternalApps/Devices/torterex.prescription.xml"];

        internal static readonly string[] XML_EPOUKAZ_SERVER_FILE = ["ExternalApps/Devices/torterex.prescription.xml"];

        internal static readonly string[] XML_PAYMENT_SERVER_FILE = ["ExternalApps/Devices/torterex.payment.xml"];

        internal static readonly string[] XML_POS_SERVER_FILE = ["ExternalApps/Devices/torterex.pos.xml"];

        internal static readonly string[] XML_CSSZ_EPODANI_SERVER_FILE = ["ExternalApps/Devices/torterex.csszepodani.xml"];


        internal static readonly string[] XML_LANGUAGE_SERVER_FILE = ["ExternalApps/Devices/torterex.lng.xml"];

        internal static readonly string[] XML_VERSION_SERVER_FILE = ["ExternalApps/Devices/torterex.updater.xml"];

        // sidexis

        internal static readonly byte[] SIDEXIS_COMPUTER_NAME_WILDCARD = [0x0, 0x2A, 0x0]; // !!!!! TOHLE UZ NENI ZA PODMINEK !!!

        /// <summary>
        /// 13 and 10 are carriage return and line feed.
        /// </summary>
        internal static readonly byte[] SIDEXIS_MAILSLOT_END_CHARS = [13, 10];


        /// <summary>
        /// Field letter lists for each kind of response; total and cancel share the same two
        /// letters, R and T.
        /// </summary>
        internal static readonly string[] PACKET_RESPONSE_FIELDS_LIST_SALE = ["F", "P", "R", "T"];

        internal static readonly string[] PACKET_RESPONSE_FIELDS_LIST_TOTAL = ["R", "T"];

        internal static readonly string[] PACKET_RESPONSE_FIELDS_LIST_CANCEL = ["R", "T"];




        // DATA MESSAGES

        internal static readonly byte[] FIELD_START_CHAR = [0x1C];
    }
}
