namespace QuataVik.Services.Constants;

/// <summary>
/// Defaults and layout values for certificate-based document signing. They cover the certificate
/// source and store, document types, request state names, PDF metadata keys and values, and the
/// geometry of the visible signature stamp.
/// </summary>
internal static class LegacySigningConstants
{
    internal const string TypeStore = "SIGN_STORE";
    internal const string TypeFile = "SIGN_FILE";
    internal const string StoreLocationCurrentUser = "CURRENT_USER";
    internal const string StoreLocationLocalMachine = "LOCAL_MACHINE";
    /// <summary>
    /// Defaults are defined by reference to the constants above: store type, current-user location
    /// and position 1. Changing TypeStore or StoreLocationCurrentUser therefore changes the
    /// defaults too.
    /// </summary>
    internal const string SettingsDefaultType = TypeStore;
    internal const string SettingsDefaultLocation = StoreLocationCurrentUser;
    internal const int SettingsDefaultPosition = 1;
    internal const int ExpirationNotifyDays = 14;
    internal const string TypeMedicalReport = "MEDICAL_REPORT";
    internal const string TypeContract = "CONTRACT";
    internal const string RequestOpen = "OPEN";
    internal const string RequestSuccess = "SUCCESS";
    internal const string RequestError = "ERROR";
    internal const string RequestUnknown = "UNKOWN";
    /// <summary>
    /// Buffer size of 8192 bytes for signature data.
    /// </summary>
    internal const int SignatureBufferSize = 8192;
    internal const string MetadataTitleKey = "Title";
    internal const string MetadataTitleValue = "";
    internal const string MetadataAuthorKey = "Author";
    /// <summary>
    /// Author, Creator and AppSignatureName all take their value from LegacyAppConstants.Name, so a
    /// rename there changes every one of them.
    /// </summary>
    internal const string MetadataAuthorValue = LegacyAppConstants.Name;
    internal const string MetadataSubjectKey = "Subject";
    internal const string MetadataSubjectValue = "";
    internal const string MetadataKeywordsKey = "Keywords";
    internal const string MetadataKeywordsValue = "";
    internal const string MetadataCreatorKey = "Creator";
    internal const string MetadataCreatorValue = LegacyAppConstants.Name;
    internal const float SignatureTextSize = 6;
    /// <summary>
    /// Derived at compile time: 6 × 1.1 = 6.6.
    /// </summary>
    internal const float SignatureLineHeight = SignatureTextSize * 1.1f;
    internal const float SignaturePadding = 5;
    /// <summary>
    /// Format pattern whose {0} is filled with a value; for example, 3 gives Signature_c_3.
    /// </summary>
    internal const string SignatureFieldNamePattern = "Signature_c_{0}";
    /// <summary>
    /// The horizontal margin is 50 for the text stamp and 150 for the graphic stamp. The vertical
    /// margin is 15, both heights are 13, and the vertical shift is 4.
    /// </summary>
    internal const float SignatureMarginXText = 50;
    internal const float SignatureMarginXGraphic = 150;
    internal const float SignatureMarginY = 15;
    internal const float SignatureHeightGraphic = 13;
    internal const float SignatureHeightText = 13;
    internal const float SignatureMoveY = 4;
    internal const string AppSignatureName = LegacyAppConstants.Name;
}
