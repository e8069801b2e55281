/*
 * Defines the enums and the parameter struct shared by the legacy flows: per-feature API and
 * operation selectors, profile kinds, log and mode flags, payment and terminal kinds, request
 * states and process return codes. Most enums have a zero-valued first member such as None,
 * Disabled, Ok, Open or Unknown, so a default-initialized field holds that member. ReturnValueFlag
 * instead uses negative values for errors. Param groups a run's path, language, server and
 * switches with its ModeFlag and ReturnValueFlag.
 */
using System.ComponentModel;

namespace QuataVik.Legacy;

/// <summary>
/// Uses the same numbering as ApiEpoukaz and ApiPrescription: ReadData is 1, UpdateRequest is 2 and
/// SaveSettings is 3.
/// </summary>
internal enum APICSSZePodani
{
    None = 0,
    ReadData = 1,
    UpdateRequest = 2,
    SaveSettings = 3,
}

/// <summary>
/// Has one member per feature, numbered 1 to 9, with None as 0; each per-feature operation enum
/// below starts its own numbering at None = 0.
/// </summary>
internal enum Api
{
    None = 0,
    Auth = 1,
    JsAuth = 2,
    Gallery = 3,
    Signature = 4,
    Prescription = 5,
    Epoukaz = 6,
    PaymentTerminal = 7,
    Pos = 8,
    CSSZePodani = 9,
}

internal enum ApiAuthorize
{
    None = 0,
    Authorize = 1,
}

internal enum ApiEpoukaz
{
    None = 0,
    ReadData = 1,
    UpdateRequest = 2,
    SaveSettings = 3,
}

internal enum ApiGallery
{
    None = 0,
    Upload = 1,
    AddSystemTag = 2,
    UploadSignedDocument = 3,
}

internal enum ApiPaymentTerminal
{
    None = 0,
    UpdateRequest = 1,
}

internal enum ApiPrescription
{
    None = 0,
    ReadData = 1,
    UpdateRequest = 2,
    SaveSettings = 3,
}

/// <summary>
/// ReadData is 2 here but 1 in ApiEpoukaz, so operation numbers do not line up across features and
/// must not be compared between enums.
/// </summary>
internal enum ApiSignature
{
    None = 0,
    InitRequest = 1,
    ReadData = 2,
    DocumentInfo = 3,
    SetRequestState = 4,
    SaveSettings = 5,
}

internal enum Apipos
{
    None = 0,
    UpdateRequest = 1,
    GetRequestData = 2,
}

/// <summary>
/// The CSSZePodani, Epoukaz, Prescription and Sign profile types all use None 0, Sign 1 and
/// CertificateInfo 2; only SignProfileType adds Contract as 3.
/// </summary>
internal enum CSSZePodaniProfileType
{
    None = 0,
    Sign = 1,
    CertificateInfo = 2,
}

public enum CommandRuleIndexReportType
{
    Byte = 0,
    Hex = 1,
    Ascii = 2,
}

public enum CommandRuleReportType
{
    Code = 0,
    String = 1,
    Index = 2,
}

public enum CommandRuleType
{
    Byte = 0,
    String = 1,
}

/// <summary>
/// Each value is a single bit, with the rows in separate four-bit groups: top is 1 to 4, middle is
/// 16 to 64 and bottom is 256 to 1024. The values 8 and 128 are not used.
/// </summary>
public enum ContentAlignment
{
    TopLeft = 1,
    TopCenter = 2,
    TopRight = 4,
    MiddleLeft = 16,
    MiddleCenter = 32,
    MiddleRight = 64,
    BottomLeft = 256,
    BottomCenter = 512,
    BottomRight = 1024,
}

internal enum EpoukazProfileType
{
    None = 0,
    Sign = 1,
    CertificateInfo = 2,
}

internal interface ILegacyMainFormObjectFactory
{
    NetFunc CreateNetFunc(MainForm mainForm);
    LegacyMainFormObjectSet Create(MainForm mainForm);
}

/// <summary>
/// Numbered from 0 to 66 with no gaps; appending new flags at the end keeps the existing numbers
/// stable.
/// </summary>
public enum LogFlag
{
    None = 0,
    Success = 1,
    Error = 2,
    SystemError = 3,
    AppVersion = 4,
    XmlLanguageDownload = 5,
    XmlLanguageParse = 6,
    ArgRead = 7,
    ArgData = 8,
    XmlrvgDownload = 9,
    XmlrvgParse = 10,
    XmlSignDownload = 11,
    XmlSignParse = 12,
    XmlPrescriptionDownload = 13,
    XmlPrescriptionParse = 14,
    XmlPaymentDownload = 15,
    XmlPaymentParse = 16,
    XMLCSSZePodaniDownload = 17,
    XMLCSSZePodaniParse = 18,
    ArgParse = 19,
    DataParse = 20,
    DataProcessFile = 21,
    DataProcessClipboard = 22,
    DataProcessSearch = 23,
    DataProcessWebService = 24,
    DataProcessExe = 25,
    DataProcessWinApi = 26,
    SignInit = 27,
    SignCertificate = 28,
    SignCertificateNotify = 29,
    SignCertificateInfo = 30,
    SignIdList = 31,
    SignDataDownload = 32,
    SignSignature = 33,
    SignAlreadySigned = 34,
    SignDataUpload = 35,
    SignOk = 36,
    SignOkAlready = 37,
    PrescriptionDataDownload = 38,
    PrescriptionSignature = 39,
    PrescriptionDataUpload = 40,
    PrescriptionOk = 41,
    EpoukazDataDownload = 42,
    EpoukazSignature = 43,
    EpoukazDataUpload = 44,
    EpoukazOk = 45,
    PaymentTerminalInit = 46,
    PaymentTerminalConnect = 47,
    PaymentTerminalDataPacket = 48,
    PaymentTerminalSendData = 49,
    PaymentTerminalDeviceId = 50,
    PaymentTerminalRecvData = 51,
    PaymentTerminalConfirmData = 52,
    PaymentTerminalCompleted = 53,
    PaymentTerminalError = 54,
    PaymentDataDownload = 55,
    PaymentOk = 56,
    XmlVersionDownload = 57,
    XmlVersionParse = 58,
    Authorize = 59,
    XmlposParse = 60,
    XmlposDownload = 61,
    PosSendDataStart = 62,
    CSSZePodaniDataDownload = 63,
    CSSZePodaniSignature = 64,
    CSSZePodaniDataUpload = 65,
    CSSZePodaniOK = 66,
}

/// <summary>
/// Numbered from 0 to 20 with no gaps; ProcessAgentSetupAsync switches to Error when no storage
/// provider is available.
/// </summary>
internal enum ModeFlag
{
    Disabled = 0,
    Init = 1,
    Error = 2,
    Check = 3,
    Test = 4,
    Terminal = 5,
    ProcessRvg = 6,
    ProcessSign = 7,
    ProcessPrescription = 8,
    ProcessEpoukaz = 9,
    ProcessGetCurrentConfiguration = 10,
    ProcessAgentSetup = 11,
    ProcessS3Setup = 12,
    ProcessPayment = 13,
    ProcessFiskalPro = 14,
    ProcessCSSZePodani = 15,
    ProcessPrescriptionNew = 16,
    ProcessGetPairingPreview = 17,
    ProcessGetWatcherStatus = 18,
    ProcessProbeFile = 19,
    ProcessRunDryRun = 20,
}

internal enum PacketType
{
    None = 0,
    Activity = 1,
    Confirm = 2,
    Error = 3,
    Completed = 4,
    Partial = 5,
    Undefined = 6,
}

/// <summary>
/// Param is a mutable struct, so assigning it or passing it by value copies all eight fields, and a
/// change made through a copy does not reach the source variable. In default(Param) the strings are
/// null, ExecMode is Disabled and RetVal is Ok.
/// </summary>
internal struct Param
{
    internal string MainPath;
    internal string AppLng;
    internal string MainServer;
    internal bool LocalRes;
    internal ModeFlag ExecMode;
    internal ReturnValueFlag RetVal;
    internal bool AppLog;
    internal bool UpdAvailable;
}

/// <summary>
/// Each member's DescriptionAttribute carries an upper-case token that can be read through
/// System.ComponentModel; for example, HostHandshake (6) carries HOST_HANDSHAKE.
/// </summary>
internal enum PaymentType
{
    [Description("")]
    None = 0,
    [Description("SALE")]
    Sale = 1,
    [Description("REVERSAL")]
    Reversal = 2,
    [Description("REFUND")]
    Refund = 3,
    [Description("SUBTOTAL")]
    Subtotal = 4,
    [Description("TOTAL")]
    Total = 5,
    [Description("HOST_HANDSHAKE")]
    HostHandshake = 6,
    [Description("TERMINAL_REBOOT")]
    TerminalReboot = 7,
    [Description("LAST_TRANSACTION")]
    LastTransaction = 8,
    [Description("POS_HANDSHAKE")]
    PosHandshake = 9,
    [Description("INFO")]
    Info = 10,
    [Description("HANDSHAKE")]
    Handshake = 11,
}

/// <summary>
/// Follows the same Description pattern as PaymentType, and the shared names Sale and Reversal have
/// the same numbers, 1 and 2, in both enums.
/// </summary>
internal enum PosProcessType
{
    [Description("")]
    None = 0,
    [Description("SALE")]
    Sale = 1,
    [Description("REVERSAL")]
    Reversal = 2,
    [Description("STATUS")]
    Status = 3,
    [Description("TEST")]
    Test = 4,
    [Description("CORRECT")]
    Correct = 5,
}

internal enum PrescriptionProfileType
{
    None = 0,
    Sign = 1,
    CertificateInfo = 2,
}

/// <summary>
/// Ok is 0, so an unset ProcessSignature reads as Ok.
/// </summary>
internal enum ProcessSignature
{
    Ok = 0,
    Error = 1,
    AlreadySigned = 2,
}

/// <summary>
/// LegacySignProfileRequestHandler returns this type; Open is 0 and is therefore the default.
/// </summary>
internal enum RequestState
{
    Open = 0,
    Success = 1,
    Error = 2,
    Unknown = 3,
}

/// <summary>
/// Every error is negative, from -1 through -13 with no gaps, and Ok is 0, so a value below zero
/// marks a failure. ProcessAgentSetupAsync sets ErrorSystem, which is -1.
/// </summary>
public enum ReturnValueFlag
{
    ErrorXmlVersionDownload = -13,
    ErrorDataProcess = -12,
    ErrorDataParse = -11,
    ErrorDataObject = -10,
    ErrorArgParse = -9,
    ErrorXmlSignDownload = -8,
    ErrorXmlrvgDownload = -7,
    ErrorInitXmlData = -6,
    ErrorArgData = -5,
    ErrorArgRead = -4,
    ErrorXmlLanguageDownload = -3,
    ErrorXmlParse = -2,
    ErrorSystem = -1,
    Ok = 0,
}

internal enum SignProfileType
{
    None = 0,
    Sign = 1,
    CertificateInfo = 2,
    Contract = 3,
}

internal enum SignatureVisibilityType
{
    None = 0,
    Text = 1,
    Graphic = 2,
    Both = 3,
}

/// <summary>
/// Add is 0, so a default StatusOperType means Add.
/// </summary>
internal enum StatusOperType
{
    Add = 0,
    Remove = 1,
}

/// <summary>
/// Unknown is 0, so an unset terminal type reads as Unknown.
/// </summary>
internal enum TerminalType
{
    Unknown = 0,
    IngenicoAt = 1,
    Pax = 2,
}

/// <summary>
/// Starts at Rvg = 0 instead of a None member, so a default XmlFile value is Rvg.
/// </summary>
internal enum XmlFile
{
    Rvg = 0,
    Sign = 1,
    Prescription = 2,
    Epoukaz = 3,
    Payment = 4,
    Language = 5,
    Version = 6,
    Pos = 7,
    CSSZePodani = 8,
}
