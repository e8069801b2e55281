using QuataVik;
using QuataVik.Services;

namespace QuataVik.Services.Constants;

/// <summary>
/// Constants uded by classes accessing external devices.
/// </summary>
internal static class LegacyIoConstants
{
    /// <summary>
    /// Flag - call direct (aternative method). Second flags assing value.
    /// </summary>
    internal const int DeviceFlagDirectCall = 2;

    /// <summary>
    /// Flag - update INI file. Forth flags assing value.
    /// </summary>
    internal const int DeviceFlagUpdateIni = 4;

    /// <summary>
    /// Flag - file path absolute - when OpenFile method is used these are absolute path to file.
    /// </summary>
    internal const int DeviceFlagFilePathAbsolute = 8;

    /// <summary>
    /// Default requester for web servce calls.
    /// </summary>
    internal const string WebServiceUserAgent = "torteRex";

    /// <summary>
    /// Trophy 3 - search attribute path.
    /// </summary>
    internal const string Trophy3SearchAttrPath = "-P";

    /// <summary>
    /// Trophy 3 - search attribute firstname.
    /// </summary>
    internal const string Trophy3SearchAttrFirstname = "-F";

    /// <summary>
    /// Trophy 3 - search attribute lastname.
    /// </summary>
    internal const string Trophy3SearchAttrLastname = "-N";

    /// <summary>
    /// Trophy 3 - search attribute birthdate.
    /// </summary>
    internal const string Trophy3SearchAttrBirthdate = "-D";

    /// <summary>
    /// Trophy 3 - search attribute id.
    /// </summary>
    internal const string Trophy3SearchAttrId = "-I";

    /// <summary>
    /// Trophy 3 - search mask.
    /// </summary>
    internal const string Trophy3SearchMask = "???????";

    /// <summary>
    /// Trophy 3 - search folder suffix.
    /// </summary>
    internal const string Trophy3SearchFolderSuffix = ".RVG";

    /// <summary>
    /// Trophy 3 - expected file name.
    /// </summary>
    internal const string Trophy3SearchFileName = "FILEDATA.TXT";

    /// <summary>
    /// Trophy 3 file header.
    /// </summary>
    internal const string Trophy3FileHeader = "[Patient file]";

    /// <summary>
    /// Trophy 3 file patient ID.
    /// </summary>
    internal const string Trophy3FileId = "NUMERO";

    /// <summary>
    /// Trophy 3 file patient lastname.
    /// </summary>
    internal const string Trophy3FileLastname = "NOM";

    /// <summary>
    /// Trophy 3 file patient firstname.
    /// </summary>
    internal const string Trophy3FileFirstname = "PRENOM";

    /// <summary>
    /// Trophy 3 file patient birthday.
    /// </summary>
    internal const string Trophy3FileBirthdate = "DATE";

    /// <summary>
    /// Trophy 3 file patient SECU (insurance).
    /// </summary>
    internal const string Trophy3FileInsurance = "SECU";

    /// <summary>
    /// Trophy 3 file patient photo.
    /// </summary>
    internal const string Trophy3FilePhoto = "PHOTO";

    /// <summary>
    /// Trophy 3 file patient EXTNUM.
    /// </summary>
    internal const string Trophy3FileExtnum = "EXTNUM";

    /// <summary>
    /// Folder wildcard.
    /// </summary>
    internal const string DataFolderWildcard = "*";

    /// <summary>
    /// Section character start.
    /// </summary>
    internal const string IniSectionCharStart = "[";

    /// <summary>
    /// Section character end.
    /// </summary>
    internal const string IniSectionCharEnd = "]";

    /// <summary>
    /// Key-value data splitter.
    /// </summary>
    internal const char IniDataSplitter = '=';

    /// <summary>
    /// Filename of Xml setup file for RvgService in DeviceData scope.
    /// </summary>
    internal static readonly string[] XmlRvgServerFiles = { "ExternalApps/Devices/torterex.devices.xml" };

    /// <summary>
    /// Filename of Xml setup file for SignService in DeviceData scope.
    /// </summary>
    internal static readonly string[] XmlSignServerFiles = { "ExternalApps/Devices/torterex.sign.xml" };

    /// <summary>
    /// Filename of Xml setup file for PrescriptionService in DeviceData scope.
    /// </summary>
    internal static readonly string[] XmlPrescriptionServerFiles = { "ExternalApps/Devices/torterex.prescription.xml" };

    /// <summary>
    /// Filename of Xml setup file for PrescriptionService in DeviceData scope.
    /// </summary>
    internal static readonly string[] XmlEpoukazServerFiles = { "ExternalApps/Devices/torterex.prescription.xml" };

    /// <summary>
    /// Filename of Xml setup file for PaymentService in DeviceData scope.
    /// </summary>
    internal static readonly string[] XmlPaymentServerFiles = { "ExternalApps/Devices/torterex.payment.xml" };

    /// <summary>
    /// Filename of Xml setup file for PosService in DeviceData scope.
    /// </summary>
    internal static readonly string[] XmlPosServerFiles = { "ExternalApps/Devices/torterex.pos.xml" };

    /// <summary>
    /// Filename of Xml setup file for CsszEPoukazService in DeviceData scope.
    /// </summary>
    internal static readonly string[] XmlCsszEpodaniServerFiles = { "ExternalApps/Devices/torterex.csszepodani.xml" };

    /// <summary>
    /// Filename of Xml setup file for LanguageService in DeviceData scope.
    /// </summary>
    internal static readonly string[] XmlLanguageServerFiles = { "ExternalApps/Devices/torterex.lng.xml" };

    /// <summary>
    /// Filename of Xml setup file for version updates in DeviceData scope.
    /// </summary>
    internal static readonly string[] XmlVersionServerFiles = { "ExternalApps/Devices/torterex.updater.xml" };
} // LegacyIoConstants
