/*
 * Gathers the program's fixed values into nested static classes under Constants: ARGB colors, play
 * SDK recording flags, log switches, numeric limits and timings, feature switches, string keys for
 * texts, message names, settings keys and one web address. There are no methods; the only logic is
 * integer arithmetic in a few initializers, one TimeSpan factory call and one platform check.
 * Members marked const are copied into every compiled reader at build time, while static fields
 * are read at run time. Static fields without readonly are shared mutable state that any code in
 * the process can overwrite, so their declared value is only the starting value.
 */
using Avalonia.Media;
using System;

namespace ZenbeTra.Core
{
    /// <summary>
    /// Cannot be instantiated and holds nothing itself; every member is reached through a nested
    /// class, as in Constants.Parameters.StreamSize, so two members with the same name in different
    /// nested classes, such as Colors.ConnectionDirect and Localization.ConnectionDirect, never
    /// clash.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// Each color uses Avalonia's Color(a, r, g, b) constructor, so the first number is alpha
        /// (255 fully opaque, 0 fully transparent) and the next three are red, green and blue, each
        /// 0 to 255. They are static readonly rather than const because a Color struct cannot be a
        /// compile-time constant; the field cannot be reassigned, and each read yields a copy of
        /// the struct.
        /// </summary>
        public static class Colors
        {
            /// <summary>
            /// Opaque green with red 0, green 163, blue 53. ConnectionDirect and AccountConnected
            /// repeat the same numbers as separate fields, so changing this one leaves those two as
            /// they are.
            /// </summary>
            public static readonly Color MainColor = new(255, 0, 163, 53);

            /// <summary>
            /// Same value as MainColor but declared on its own; editing either does not change the
            /// other.
            /// </summary>
            public static readonly Color ConnectionDirect = new(255, 0, 163, 53);
            /// <summary>
            /// Opaque blue: red 33, green 150, blue 243.
            /// </summary>
            public static readonly Color ConnectionP2P = new(255, 33, 150, 243);
            /// <summary>
            /// Opaque orange: red 255, green 142, blue 71. It differs from ConnectionConnecting
            /// below only in green (142 against 204), so the two colors are told apart by that
            /// channel alone.
            /// </summary>
            public static readonly Color ConnectionRelay = new(255, 255, 142, 71);
            /// <summary>
            /// Opaque yellow: red 255, green 204, blue 71.
            /// </summary>
            public static readonly Color ConnectionConnecting = new(255, 255, 204, 71);
            /// <summary>
            /// Opaque mid gray, with red, green and blue all at 169.
            /// </summary>
            public static readonly Color ConnectionOffline = new(255, 169, 169, 169);
            /// <summary>
            /// Opaque black (alpha 255, every channel 0), the same value as AccountError below.
            /// </summary>
            public static readonly Color ConnectionError = new(255, 0, 0, 0);

            /// <summary>
            /// Same opaque green as MainColor and ConnectionDirect, kept as a separate field.
            /// </summary>
            public static readonly Color AccountConnected = new(255, 0, 163, 53);
            /// <summary>
            /// Opaque orange with red 247, green 90, blue 0, darker and redder than
            /// ConnectionRelay's 255, 142, 71.
            /// </summary>
            public static readonly Color AccountLimited = new(255, 247, 90, 0);
            /// <summary>
            /// Alpha is 0, so this color is fully transparent and paints nothing whatever its red,
            /// green and blue; here all four bytes are 0, the same as Avalonia's default Color
            /// value.
            /// </summary>
            public static readonly Color AccountLocal = new(0, 0, 0, 0);
            /// <summary>
            /// Opaque black, equal to ConnectionError; the two fields are independent.
            /// </summary>
            public static readonly Color AccountError = new(255, 0, 0, 0);

            /// <summary>
            /// Opaque dark gray at 44 on each channel; against ToastFontColor at 240 on each
            /// channel it gives light text on a dark background.
            /// </summary>
            public static readonly Color ToastBackgroundColor = new(255, 44, 44, 44);
            /// <summary>
            /// Opaque near-white at 240 on each channel.
            /// </summary>
            public static readonly Color ToastFontColor = new(255, 240, 240, 240);
            /// <summary>
            /// Black at alpha 125 out of 255, about 49 percent opaque, so whatever lies under the
            /// border partly shows through.
            /// </summary>
            public static readonly Color ToastBorderColor = new(125, 0, 0, 0);
        }

        /// <summary>
        /// Flags passed when the play SDK opens a stream to record it (StartRecord): record it,
        /// and no log file of its own.
        /// </summary>
        public static class PlaySDK
        {
            /// <summary>
            /// Both flags are const, so their values are copied into every reader at build time;
            /// flipping one only takes effect once the code that reads it is rebuilt.
            /// </summary>
            public const bool record = true;

            public const bool LogFile = false;
        }

        /// <summary>
        /// Logging switches. All three are static fields without readonly, so they start at the
        /// values shown and can be changed at run time by any code; a new value replaces the old
        /// one for every later reader in the process.
        /// </summary>
        public static class Logs
        {
            /// <summary>
            /// Both SDK log switches start off (false) and are independent of each other.
            /// </summary>
            public static bool EnableDhplayLogs = false;

            public static bool EnableDhnetLogs = false;


            /// <summary>
            /// Starts at 6 and, being a mutable int, can be reassigned at run time; nothing here
            /// checks a range, so any int, negative ones included, can be stored.
            /// </summary>
            public static int IBCSLogLevel = 6;
        }

        /// <summary>
        /// Numeric limits, sizes and timings. Most are const; TimeChannelValidate,
        /// TimeSentiTimeRelayElastic and urlCronosCommandTest are mutable statics, and
        /// DownloadRefreshTime is static readonly because a TimeSpan cannot be const.
        /// </summary>
        public static class Parameters
        {
            /// <summary>
            /// 102400000 is 100000 × 1024, the largest of the three source buffer values. With
            /// SourceBufMin at 1048576 and SourceBufDefault at 2097152, the order Min ≤ Default ≤
            /// Max holds, so the default already lies inside the range from Min to Max.
            /// </summary>
            public const int SourceBufMax = 102400000;

            /// <summary>
            /// 2097152 is 2 × 1024 × 1024, twice SourceBufMin and the same number as StreamSize.
            /// </summary>
            public const int SourceBufDefault = 2097152;

            /// <summary>
            /// 1048576 is 1024 × 1024, the lowest of the three source buffer values.
            /// </summary>
            public const int SourceBufMin = 1048576;

            /// <summary>
            /// Refers to the const Localization.English, so its value is the string "English". C#
            /// lets a const use another const declared later in the file, and changing the value of
            /// English also changes this default.
            /// </summary>
            public const string DefaultLanguage = Localization.English;

            /// <summary>
            /// 60000, six times RecordSearchTime's 10000. The int type carries no unit, so the unit
            /// is fixed by whatever code reads the value.
            /// </summary>
            public const int NetworkSeachTime = 60000;

            /// <summary>
            /// 10000, one sixth of NetworkSeachTime.
            /// </summary>
            public const int RecordSearchTime = 10000;

            /// <summary>
            /// 2097152 (2 × 1024 × 1024), equal to SourceBufDefault but declared separately, so
            /// editing only one of them makes the two differ.
            /// </summary>
            public const int StreamSize = 2097152;

            /// <summary>
            /// A count of 6000, not a size or a time.
            /// </summary>
            public const int RecordSearchMaxFiles = 6000;

            public const int RegistersForPages = 30;

            public const int MaximumChannelsDisplayedSearch = 16;

            public const int MaximumReconnectionTries = 5;

            /// <summary>
            /// TimeSpan.FromMilliseconds(1000) is exactly one second. It is built once, when the
            /// Parameters class is initialized, and readonly keeps the field from being reassigned
            /// afterwards.
            /// </summary>
            public static readonly TimeSpan DownloadRefreshTime = TimeSpan.FromMilliseconds(1000);

            /// <summary>
            /// Mutable, starting at 30000, so by the time it is read it may hold a value other than
            /// the one written here; unlike the const members around it, it is not copied into
            /// readers at build time.
            /// </summary>
            public static int TimeChannelValidate = 30000;

            /// <summary>
            /// 20 * 60 * 1000 = 1,200,000, written as minutes times seconds times 1000.
            /// </summary>
            public const int TimeSurveyCheck = 20 * 60 * 1000;

            /// <summary>
            /// 6 * 60 = 360; a mutable int, so this is only the starting value.
            /// </summary>
            public static int TimeSentiTimeRelayElastic = 6 * 60;

            /// <summary>
            /// 10 * 60 * 1000 is computed in int as 600,000 and then widened to the double
            /// 600000.0. Integer arithmetic in a constant is checked at compile time, so a product
            /// above 2,147,483,647, such as thirty days at 30 * 24 * 60 * 60 * 1000 =
            /// 2,592,000,000, would not build; making one factor a double, such as 1000.0, moves
            /// the product into double arithmetic.
            /// </summary>
            public const double ProductionRetryTime = 10 * 60 * 1000;

            /// <summary>
            /// 4 * 60 * 60 * 1000 = 14,400,000, twenty-four times ProductionRetryTime.
            /// </summary>
            public const double ProductionRenewalTime = 4 * 60 * 60 * 1000;

            /// <summary>
            /// 24 * 60 * 60 * 1000 = 86,400,000, the largest timing value here and still below the
            /// int limit. In the production trio, retry &lt; renewal &lt; max offline holds:
            /// 600,000 &lt; 14,400,000 &lt; 86,400,000.
            /// </summary>
            public const double ProductionMaxOfflineTime = 24 * 60 * 60 * 1000;

            /// <summary>
            /// 1 * 60 * 1000 = 60,000. The staging trio mirrors the production one with smaller
            /// values and keeps the same order: 60,000 &lt; 240,000 &lt; 600,000.
            /// </summary>
            public const double StagingRetryTime = 1 * 60 * 1000;

            /// <summary>
            /// 4 * 60 * 1000 = 240,000, one sixtieth of ProductionRenewalTime's 14,400,000.
            /// </summary>
            public const double StagingRenewalTime = 4 * 60 * 1000;

            /// <summary>
            /// 10 * 60 * 1000 = 600,000, the same number as ProductionRetryTime.
            /// </summary>
            public const double StagingMaxOfflineTime = 10 * 60 * 1000;

            /// <summary>
            /// Starts false and, having neither const nor readonly, can be set at run time by any
            /// code.
            /// </summary>
            public static bool urlCronosCommandTest = false;

            /// <summary>
            /// A fixed key text, "ElasticUserGuid". Only the string value matters to code that
            /// compares or looks up by it; renaming the member keeps the value, while editing the
            /// string changes what is matched.
            /// </summary>
            public const string ElasticUserGuidKeyParameter = "ElasticUserGuid";
        }

        /// <summary>
        /// Feature switches of two kinds. Const bools are fixed at build time and copied into their
        /// readers, so changing one needs a rebuild of those readers. Static bools, such as
        /// AllowP2PIBCS, EnableReversePlayback or LoginWebview, start at the value shown and can be
        /// flipped at run time by any code.
        /// </summary>
        public static class Features
        {
            /// <summary>
            /// Mutable and off at start, while AllowP2P below is a const true; they are separate
            /// fields and neither follows the other.
            /// </summary>
            public static bool AllowP2PIBCS = false;

            public const bool AllowP2P = true;

            /// <summary>
            /// A const false, beside AllowP2P's const true; the two are set independently.
            /// </summary>
            public const bool AllowP2PForLocal = false;

            /// <summary>
            /// Mutable, starting false.
            /// </summary>
            public static bool EnableReversePlayback = false;

            /// <summary>
            /// IsFisheye and DWarping both start false and are mutable; they are independent
            /// fields, so setting one leaves the other unchanged.
            /// </summary>
            public static bool IsFisheye = false;

            public static bool DWarping = false;

            /// <summary>
            /// Const false, so it cannot be switched on at run time.
            /// </summary>
            public const bool DeactivateHiddenChannels = false;

            /// <summary>
            /// Mutable, starting true, unlike most of the switches around it.
            /// </summary>
            public static bool IsListMediaPlayerFiles = true;

            public const bool EnableTouchPTZ = false;

            /// <summary>
            /// Mutable, starting true.
            /// </summary>
            public static bool IsIVS = true;

            /// <summary>
            /// Mutable, starting false.
            /// </summary>
            public static bool EnableStreamOnTreeviewDevice = false;

            /// <summary>
            /// Alarm and NetworkParam both start false and are mutable, each on its own.
            /// </summary>
            public static bool Alarm = false;

            public static bool NetworkParam = false;

            /// <summary>
            /// Set from OperatingSystem.IsWindows() when the Features class is initialized, before
            /// its first use: true on Windows, false on every other platform. It is a plain static
            /// field, so later code can overwrite that result; the platform check does not run
            /// again.
            /// </summary>
            public static bool AudioBidirectional = OperatingSystem.IsWindows();

            /// <summary>
            /// IsBetaCronos and RegisterIBCSLogs below both start false and are mutable.
            /// </summary>
            public static bool IsBetaCronos = false;

            public static bool RegisterIBCSLogs = false;

            /// <summary>
            /// UseWebView is a const true, while LoginWebview below is a separate mutable field
            /// that starts false; the two do not follow each other.
            /// </summary>
            public const bool UseWebView = true;

            public static bool LoginWebview = false;

            public const bool CheckAllChannelsFromDevice = true;

            public const bool AllowImportFromCallazoAccount = true;

            /// <summary>
            /// Named in the negative: its value false is the setting under which nothing is
            /// disabled, and true would be the one that turns support off.
            /// </summary>
            public const bool DisableSupportForJufangDevices = false;

            public const bool IsPtzCapabilities = false;

            /// <summary>
            /// Const true, fixed at build time like the other const switches that follow.
            /// </summary>
            public const bool AllowGuidSerialNumbers = true;

            public const bool VideoSynchronizationPlayback = true;

            /// <summary>
            /// Const false, so it cannot be turned on without a rebuild.
            /// </summary>
            public const bool EnableAutoUpdate = false;

            public const bool ExportPartRecording = true;

            public const bool CloudStorageService = false;

            public const bool CreateBrowserLog = false;

            public const bool MediaPlayerTimeline = true;

            /// <summary>
            /// Const true, the last of the feature switches.
            /// </summary>
            public const bool CheckUserIsAdminMac = true;
        }

        /// <summary>
        /// Plain string values; none of them is a path or address on its own.
        /// </summary>
        public static class About
        {
            /// <summary>
            /// Holds "PrivacyPolicy", which differs from Localization.CommonPrivacyPolicy
            /// ("Common.PrivacyPolicy") and Localization.AboutFilePrivacyPolicy, so the three
            /// cannot stand in for one another.
            /// </summary>
            public const string PrivacyPolicy = "PrivacyPolicy";

            /// <summary>
            /// The value "TermsUse" leaves out the "Of" in the member name TermsOfUse; code that
            /// matches on it uses the value.
            /// </summary>
            public const string TermsOfUse = "TermsUse";

            /// <summary>
            /// Kept as a string rather than a number, so any arithmetic on it needs parsing first.
            /// </summary>
            public const string AppStartDate = "2023";

            /// <summary>
            /// Given without a leading dot, so joining it to a file name needs the dot added.
            /// </summary>
            public const string FileExtension = "pdf";
        }

        /// <summary>
        /// String keys. The value, not the member name, is what gets compared, and the two often
        /// differ in style: some values are dotted paths such as "Common.Close", others run words
        /// together such as "CommonChannel". When tracing where a text comes from, search by the
        /// string value.
        /// </summary>
        public static class Localization
        {
            public const string CommonChannel = "CommonChannel";

            public const string CommonUnregistered = "CommonUnregistered";

            public const string CommonSave = "CommonSave";

            public const string CommonAllFiles = "Common.AllSuportedFiles";

            public const string CommonCancel = "CommonCancel";

            public const string CommonRegister = "CommonRegister";

            public const string CommonWarning = "CommonWarning";

            /// <summary>
            /// CommonClose, CommonStop and CommonFile use dotted values, while CommonSave and
            /// CommonCancel above do not; both styles sit side by side in this class.
            /// </summary>
            public const string CommonClose = "Common.Close";

            public const string CommonStop = "Common.Stop";

            public const string CommonFile = "Common.File";

            public const string CalendarGetDatesWithRecordings = "Calendar.GetDatesWithRecordings";

            /// <summary>
            /// The value is "OptionRemove", without the Common prefix that the member name carries.
            /// </summary>
            public const string CommonRemove = "OptionRemove";

            /// <summary>
            /// Portuguese, English and Spanish hold their own names as values.
            /// Parameters.DefaultLanguage reads English, so editing that value also changes the
            /// default language setting.
            /// </summary>
            public const string Portuguese = "Portuguese";

            public const string English = "English";

            public const string Spanish = "Spanish";

            public const string WarningDeviceInfoError = "WarningDeviceInfoError";

            /// <summary>
            /// ErrorTitle holds "CommonError". WarningTitle below holds "CommonWarning", the same
            /// value as CommonWarning above; they are separate fields, so editing one makes them
            /// differ.
            /// </summary>
            public const string ErrorTitle = "CommonError";

            public const string WarningTitle = "CommonWarning";

            public const string ConnectionLost = "ConnectionLost";

            /// <summary>
            /// The value "ErrorDeviceConn" does not follow the member name ErrorDeviceNotFound.
            /// </summary>
            public const string ErrorDeviceNotFound = "ErrorDeviceConn";

            public const string ErrorFieldEmpty = "ErrorFieldEmpty";

            public const string ErrorFieldAddress = "ErrorFieldAddress";

            public const string ErrorPortValue = "ErrorPortValue";

            public const string ErrorNoViews = "ErrorNoViews";

            public const string ErrorConnection = "ErrorConnection";

            /// <summary>
            /// Many entries come in pairs where the second member adds Secondary to both the name
            /// and the value, as with ErrorConnectionDevice and ErrorConnectionDeviceSecondary
            /// here.
            /// </summary>
            public const string ErrorConnectionDevice = "ErrorConnectionDevice";

            public const string ErrorConnectionDeviceSecondary = "ErrorConnectionDeviceSecondary";

            public const string ErrorConnectionSecondary = "ErrorConnectionSecondary";

            public const string ReconnectionProcess = "ReconnectionProcess";

            public const string ReconnectionProcessSub = "ReconnectionProcessSub";

            public const string ErrorPlay = "ErrorPlay";

            public const string ErrorPlaySecondary = "ErrorPlaySecondary";

            public const string ErrorBidirectional = "ErrorBidirectional";

            public const string ErrorBidirectionalSecondary = "ErrorBidirectionalSecondary";

            public const string BidirectionalStopped = "BidirectionalStopped";

            public const string BidirectionalDeviceStopped = "BidirectionalDeviceStopped";

            public const string BidirectionalDeviceResumed = "BidirectionalDeviceResumed";

            public const string BidirectionalResumed = "BidirectionalResumed";

            public const string ChannelConnectionWarning = "ChannelConnectionWarning";

            public const string ErrorDeviceInteraction = "ErrorDeviceInteraction";

            public const string ErrorRegister = "ErrorRegister";

            public const string ErrorWrongDevice = "ErrorWrongDevice";

            public const string ErrorFisheye = "ErrorFisheye";

            /// <summary>
            /// From here on several error values use dotted "Error." paths, while earlier ones such
            /// as "ErrorPlay" do not.
            /// </summary>
            public const string ErrorDownload = "Error.Download";

            public const string ErrorFilePlay = "Error.FilePlay";

            public const string ErrorNoRecording = "Error.NoRecording";

            public const string ErrorJufeng = "Error.Jufeng";

            public const string ErrorChannelWasAlreadyOpen = "Error.ChannelWasAlreadyOpen";

            public const string FileIsCorrupted = "File.FileIsCorrupted";

            public const string InfoConnectionTitle = "ConnectionMessage";

            public const string TestConnectionMessage = "DeviceTestInfo";

            public const string TestConnectionMessageFail = "DeviceTestInfoFail";

            public const string TestConnectionMessageFailSecondary = "DeviceTestInfoFailSecondary";

            public const string MenuCloseChannel = "MenuCloseChannel";

            public const string MenuCloseAllChannels = "MenuCloseAllChannels";

            public const string MenuStartAudio = "MenuStartAudio";

            public const string MenuStopAudio = "MenuStopAudio";

            public const string MenuAudioBidirectional = "MenuAudioBidirectional";

            public const string MenuAudioBidirectionalStop = "MenuAudioBidirectionalStop";

            public const string MenuStartRecording = "MenuStartRecording";

            public const string MenuStopRecording = "MenuStopRecording";

            public const string MenuStopPlaybackFile = "MenuStopPlaybackFile";

            public const string MenuPicture = "MenuPicture";

            public const string MenuPlaying = "MenuPlaying";

            public const string MenuAspectRatio = "MenuAspectRatio";

            public const string MenuStreamType = "MenuStreamType";

            public const string MenuFullscreen = "MenuFullscreen";

            public const string MenuIsIVSEnable = "MenuIsIVSEnable";

            public const string MenuActivateContinuousPlayback = "Menu.ActivateContinuousPlayback";

            public const string MenuDisableContinuousPlayback = "Menu.DisableContinuousPlayback";

            public const string AspectRatioOriginal = "AspectRatioOriginal";

            public const string AspectRatioFullScreen = "AspectRatioFullScreen";

            public const string AspectRatio1by1 = "AspectRatio1by1";

            public const string AspectRatio4by3 = "AspectRatio4by3";

            public const string AspectRatio3by4 = "AspectRatio3by4";

            public const string AspectRatio5by4 = "AspectRatio5by4";

            public const string AspectRatio4by5 = "AspectRatio4by5";

            public const string AspectRatio16by9 = "AspectRatio16by9";

            public const string AspectRatio9by16 = "AspectRatio9by16";

            public const string AspectRatio64by9 = "AspectRatio64by9";

            public const string AspectRatio9by64 = "AspectRatio9by64";

            public const string StreamBoth = "StreamBoth";

            public const string StreamMain = "StreamMain";

            public const string StreamExtra = "StreamExtra";

            public const string DeviceRemoveDialogTitle = "Device.Remove.DialogTitle";

            public const string DeviceRemoveDialogMessageNoConflict = "Device.Remove.DialogMessageNoConflict";

            public const string DeviceRemoveDialogMessageFavoriteViewConflict = "Device.Remove.DialogMessageFavoriteViewConflict";

            public const string DeviceRemoveDialogMessageFavoriteViewConflictSecondary = "Device.Remove.DialogMessageFavoriteViewConflictSecondary";

            public const string DeviceRemoveMsgSuccess = "Device.Remove.MsgSuccess";

            public const string DeviceRemoveMsgSuccessMultiple = "Device.Remove.MsgSuccessMultiple";

            public const string DeviceRemoveMsgUnknownError = "Device.Remove.MsgUnknownError";

            public const string DeviceRemoveMsgUnknownErrorSecondary = "Device.Remove.MsgUnknownErrorSecondary";

            public const string ConnectionDirect = "ConnectionDirect";

            public const string ConnectionP2P = "ConnectionP2P";

            public const string ConnectionRelay = "ConnectionRelay";

            /// <summary>
            /// ConnectionOffline holds "ConnectionDisconnected", and ConnectionConnecting below is
            /// the only value of this group with a dot.
            /// </summary>
            public const string ConnectionOffline = "ConnectionDisconnected";

            public const string ConnectionConnecting = "Connection.Connecting";

            public const string AddDeviceTitle = "AddDeviceTitle";

            public const string AddDeviceMessage = "AddDeviceMessage";

            public const string AddDeviceMessageSecondary = "AddDeviceMessageSecondary";

            public const string EditDeviceTitle = "EditDeviceTitle";

            public const string EditDeviceMessage = "EditDeviceMessage";

            public const string DialogYes = "DialogYes";

            public const string DialogNo = "DialogNo";

            public const string DialogOk = "DialogOk";

            public const string DialogClose = "DialogClose";

            public const string DialogAddNew = "DialogAddNew";

            public const string DialogConfirm = "DialogConfirm";

            public const string DialogCancel = "DialogCancel";

            public const string DialogPromptPasswordWatermark = "Dialog.PromptPassword.Watermark";

            public const string DialogPromptPasswordErrorEmpty = "Dialog.PromptPassword.ErrorEmpty";

            public const string DialogPromptTextErrorEmpty = "Dialog.PromptText.ErrorEmpty";

            public const string DialogPromptTextErrorLessThan = "Dialog.PromptText.ErrorLessThan";

            public const string DialogFileIsOpen = "Dialog.FileIsOpen";

            public const string DialogFileIsOpenSecondary = "Dialog.FileIsOpenSecondary";

            public const string DialogOptionsImportTitle = "ImportDevices.ImportType.Title";

            /// <summary>
            /// Holds "CommonExport", the same value as CommonExport on the next member; they are
            /// separate fields, so changing one makes them differ.
            /// </summary>
            public const string DialogOptionsExportTitle = "CommonExport";

            public const string CommonExport = "CommonExport";

            public const string DialogOptionsImportMessage = "ImportDevices.ImportType.Message";

            public const string DialogOptionsImportLocalUser = "ImportDevices.ImportType.LocalUser";

            public const string DialogOptionsImportLocalUserMessage = "ImportDevices.ImportType.LocalUserMessage";

            public const string DialogOptionsImportFile = "ImportDevices.ImportType.File";

            public const string DialogOptionsImportISIC = "ImportDevices.ImportType.ISIC";

            public const string DialogOptionsImportSimNext = "ImportDevices.ImportType.SimNext";

            public const string DialogWindowsTitleSurvey = "Dialog.WindowsSurveyTitle";

            public const string DialogWindowsSurveyNotFound = "Dialog.SurveyNotFound";

            public const string DialogWindowsSurveyErrorConnection = "Dialog.SurveyErrorConnection";

            public const string ConnectingTitle = "ConnectingTitle";

            public const string ConnectingMessage = "ConnectingMessage";

            /// <summary>
            /// AuthenticatingMessage and SynchronizingMessage hold values under "Login.", a prefix
            /// their member names do not show.
            /// </summary>
            public const string AuthenticatingMessage = "Login.WaitingForAuth";

            public const string SynchronizingMessage = "Login.WaitingForSynch";

            public const string NetworkSearchSearching = "NetworkSearchSearching";

            public const string NetworkSearchFound = "NetworkSearchFound";

            public const string NetworkSearchNotFound = "NetworkSearchNotFound";

            public const string NetworkDeviceAdd = "NetworkDeviceAdd";

            public const string MessageSnapshot = "MessageSnapshot";

            public const string SnapShot = "SnapShot";

            public const string MessageConnected = "MessageConnected";

            public const string DeviceDisconnected = "DeviceDisconnected";

            public const string DeviceConnected = "DeviceConnected";

            public const string DeviceCredentials = "DeviceCredentials";

            public const string DeviceMvdRuleMessage = "DeviceMvdRule.Message";

            public const string DeviceMvdRuleMessageSecondary = "DeviceMvdRule.MessageSecondary";

            public const string ComponentDisconnected = "ComponentDisconnected";

            public const string ComponentConnected = "ComponentConnected";

            public const string ComponentConnecting = "ComponentConnecting";

            public const string ComponentReconnecting = "ComponentReconnecting";

            public const string ComponentSearchingVideo = "ComponentSearchingVideo";

            public const string ComponentDescription = "ComponentDescription";

            public const string ComponentNone = "ComponentNone";

            public const string ComponentDownloading = "ComponentDownloading";

            public const string RecordDuration = "RecordDuration";

            public const string Duration15mins = "Duration15mins";

            public const string Duration30mins = "Duration30mins";

            public const string Duration60mins = "Duration60mins";

            public const string Duration2hours = "Duration2hours";

            public const string Duration6hours = "Duration6hours";

            public const string Duration12hours = "Duration12hours";

            public const string Duration24hours = "Duration24hours";

            public const string OptionStreamMain = "OptionStreamMain";

            public const string OptionStreamExtra = "OptionStreamExtra";

            public const string ImportDevicesTitle = "ImportDevices.Title";

            public const string ImportDevicesPromptPasswordTitle = "ImportDevices.PromptPassword.Title";

            public const string ImportDevicesPromptPasswordMessage = "ImportDevices.PromptPassword.Message";

            public const string ImportDevicesStatusNew = "ImportDevices.Status.New";

            public const string ImportDevicesStatusExisting = "ImportDevices.Status.Existing";

            public const string ImportDevicesStatusConflicted = "ImportDevices.Status.Conflicted";

            public const string ImportDevicesMsgSuccess = "ImportDevices.Msg.Success";

            public const string ImportDevicesMsgNoDevicesFound = "ImportDevices.Msg.NoDevicesFound";

            public const string ImportDevicesMsgNoSelectedDevice = "ImportDevices.Msg.NoSelectedDevice";

            public const string ImportDevicesMsgConfirmOverride = "ImportDevices.Msg.ConfirmOverride";

            public const string ImportDevicesMsgUnknownError = "ImportDevices.Msg.UnknownError";

            public const string ImportDevicesTypeZenbeTra = "ImportDevices.Type.ZenbeTra";

            public const string ImportDevicesTypeSimNext = "ImportDevices.Type.SimNext";

            public const string ImportDevicesErrorConnectionError = "ImportDevices.Error.ConnectionError";

            public const string ImportDevicesErrorNoDevices = "ImportDevices.Error.NoDevices";

            public const string ImportDevicesButtonOverride = "ImportDevices.ButtonOverride";

            public const string ExportDevicesTitle = "ExportDevices.Title";

            public const string ExportDevicesHint = "ExportDevices.Hint";

            public const string ExportDevicesPromptPasswordTitle = "ExportDevices.PromptPassword.Title";

            public const string ExportDevicesPromptPasswordMessage = "ExportDevices.PromptPassword.Message";

            public const string ExportDevicesPromptPasswordMessageSecondary = "ExportDevices.PromptPassword.MessageSecondary";

            public const string ExportRecordingDoYouWantStopPlaying = "ExportRecording.DoYouWantStopPlaying";

            public const string ExportDevicesPromptPasswordConfirmLabel = "ExportDevices.PromptPassword.ConfirmLabel";

            public const string ExportDevicesMsgSuccess = "ExportDevices.Msg.Success";

            public const string ExportDevicesMsgNoRegisteredDevice = "ExportDevices.Msg.NoRegisteredDevice";

            public const string ExportDevicesMsgNoSelectedDevice = "ExportDevices.Msg.NoSelectedDevice";

            public const string ExportDevicesMsgUnknownError = "ExportDevices.Msg.UnknownError";

            public const string ExportDevicesMsgUnknownErrorSecondary = "ExportDevices.Msg.UnknownErrorSecondary";
            public const string ExportDevicesMsgNoDevicesExist = "ExportDevices.Msg.NoDevicesExist";
            public const string ExportDevicesMsgNoDevicesExistSecondary = "ExportDevices.Msg.NoDevicesExistSecondary";
            public const string ExportRecordingExportSuccessfully = "ExportRecording.ExportSuccessfully";
            public const string ExportRecordingTitle = "ExportRecording.Title";
            public const string ExportRecordingThereNoRecordingsSelectedPeriod = "ExportRecording.ThereNoRecordingsSelectedPeriod";
            public const string DataMigrationMsgErrorImportFile = "DataMigration.Msg.ErrorImportFile";

            public const string DataMigrationMsgErrorImportInvalidFormat = "DataMigration.Msg.ErrorImportInvalidFormat";

            public const string DataMigrationMsgErrorImportUnsupportedFormat = "DataMigration.Msg.ErrorImportUnsupportedFormat";

            public const string DataMigrationMsgErrorImportUnsupportedVersion = "DataMigration.Msg.ErrorImportUnsupportedVersion";

            public const string DataMigrationMsgErrorImportPassword = "DataMigration.Msg.ErrorImportPassword";

            public const string DataMigrationMsgErrorImportUnknown = "DataMigration.Msg.ErrorImportUnknown";

            public const string DataMigrationMsgErrorImportUnknownSecondary = "DataMigration.Msg.ErrorImportUnknownSecondary";

            public const string DataMigrationMsgWarningImportVersion = "DataMigration.Msg.WarningImportVersion";

            public const string DataMigrationMsgErrorExportUnknown = "DataMigration.Msg.ErrorExportUnknown";

            public const string DataMigrationMsgErrorFilePrefixExport = "DataMigration.Msg.ErrorFilePrefixExport";

            public const string DataMigrationMsgErrorFilePathInvalid = "DataMigration.Msg.ErrorFilePathInvalid";

            public const string DataMigrationMsgErrorFilePathTooLong = "DataMigration.Msg.ErrorFilePathTooLong";

            public const string DataMigrationMsgErrorFileDirectoryInvalid = "DataMigration.Msg.ErrorFileDirectoryInvalid";

            public const string DataMigrationMsgErrorFileUnauthorized = "DataMigration.Msg.ErrorFileUnauthorized";

            public const string DataMigrationMsgErrorFileUnknown = "DataMigration.Msg.ErrorFileUnknown";

            public const string FileValidationError = "FileValidation.Error";

            public const string FileValidationOK = "FileValidation.OK";

            public const string FileValidationWatermark = "FileValidation.Watermark";

            public const string FileValidationData = "FileValidation.Data";

            public const string FileValidationSequence = "FileValidation.Sequence";

            public const string FileValidationTitle = "FileValidation.Title";

            public const string FileExportSuccess = "File.ExportSuccess";

            public const string FileExportCanceled = "File.ExportCanceled";

            public const string FileExportError = "File.ExportError";

            public const string FileExportBeingCarried = "File.ExportBeingCarried";

            public const string FileExportCloseVideoFile = "File.ExportCloseVideoFile";

            public const string FileExportAreYouSure = "File.ExportAreYouSure";

            public const string FileExportClose = "File.ExportClose";

            public const string FileSelectedFileFormatsNotSupported = "File.SelectedFileFormatsNotSupported";

            public const string FavoriteViewsOpenDialogTitle = "FavoriteViews.Open.DialogTitle";

            public const string FavoriteViewsOpenErrorUnknown = "FavoriteViews.Open.ErrorUnknown";

            public const string FavoriteViewsOpenDeviceErrorNotFound = "FavoriteViews.Open.DeviceErrorNotFound";

            public const string FavoriteViewsOpenDeviceErrorNotConnected = "FavoriteViews.Open.DeviceErrorNotConnected";

            public const string FavoriteViewsOpenDeviceErrorUnknown = "FavoriteViews.Open.DeviceErrorUnknown";

            public const string FavoriteViewsOpenChannelErrorNotFound = "FavoriteViews.Open.ChannelErrorNotFound";

            public const string FavoriteViewsOpenChannelErrorNotConnected = "FavoriteViews.Open.ChannelErrorNotConnected";

            public const string FavoriteViewsOpenChannelErrorUnknown = "FavoriteViews.Open.ChannelErrorUnknown";

            public const string FavoriteViewsOpenFisheyeErrorNotFisheye = "FavoriteViews.Open.FisheyeErrorNotFisheye";

            public const string FavoriteViewsOpenFisheyeErrorUnknown = "FavoriteViews.Open.FisheyeErrorUnknown";

            public const string FavoriteViewsOverwriteDialogMessage = "FavoriteViews.Overwrite.DialogMessage";

            public const string FavoriteViewsOverwriteDialogMessageSecondary = "FavoriteViews.Overwrite.DialogMessageSecondary";

            public const string FavoriteViewsOverwriteOptionChange = "FavoriteViews.Overwrite.OptionChange";

            public const string FavoriteViewsOverwriteOptionCancel = "FavoriteViews.Overwrite.OptionCancel";

            public const string FavoriteViewsAddDialogTitle = "FavoriteViews.Add.DialogTitle";

            public const string FavoriteViewsAddDialogMessage = "FavoriteViews.Add.DialogMessage";

            public const string FavoriteViewsAddDialogMessageSecondary = "FavoriteViews.Add.DialogMessageSecondary";

            public const string FavoriteViewsAddDialogWatermark = "FavoriteViews.Add.DialogWatermark";

            public const string FavoriteViewsAddMsgSuccess = "FavoriteViews.Add.MsgSuccess";

            public const string FavoriteViewsUpdateMsgSuccess = "FavoriteViews.Overwrite.Success";

            public const string FavoriteViewsAddMsgNoConnectedCameras = "FavoriteViews.Add.MsgNoConnectedCameras";

            public const string FavoriteViewsAddErrorUnknown = "FavoriteViews.Add.ErrorUnknown";

            public const string FavoriteViewsAddErrorUnknownSecondary = "FavoriteViews.Add.ErrorUnknownSecondary";

            public const string FavoriteViewsReorder = "FavoriteViews.Reorder";

            public const string FavoriteViewsRenameDialogTitle = "FavoriteViews.Rename.DialogTitle";

            public const string FavoriteViewsRenameDialogMessage = "FavoriteViews.Rename.DialogMessage";

            public const string FavoriteViewsRenameDialogWatermark = "FavoriteViews.Rename.DialogWatermark";

            public const string FavoriteViewsRenameMsgSuccess = "FavoriteViews.Rename.MsgSuccess";

            public const string FavoriteViewsRenameErrorUnknown = "FavoriteViews.Rename.ErrorUnknown";

            public const string FavoriteViewsRenameErrorUnknownSecondary = "FavoriteViews.Rename.ErrorUnknownSecondary";

            public const string FavoriteViewsRemoveDialogTitle = "FavoriteViews.Remove.DialogTitle";

            public const string FavoriteViewsRemoveDialogMessage = "FavoriteViews.Remove.DialogMessage";

            public const string FavoriteViewsRemoveMsgSuccess = "FavoriteViews.Remove.MsgSuccess";

            public const string FavoriteViewsRemoveErrorUnknown = "FavoriteViews.Remove.ErrorUnknown";

            public const string FavoriteViewsRemoveErrorUnknownSecondary = "FavoriteViews.Remove.ErrorUnknownSecondary";

            public const string FavoriteViewsRemoveDelete = "FavoriteViews.Remove.Delete";

            public const string FavoriteViewsRemoveCancel = "FavoriteViews.Remove.Cancel";

            public const string FavoriteViewsRemoveActionSecondary = "FavoriteViews.Remove.ActionSecondary";

            public const string FavoriteOrderSave = "FavoriteOrder.Save";

            public const string FavoriteOrderCancel = "FavoriteOrder.Cancel";

            public const string SettingsSaveSuccess = "Settings.Save.Success";

            public const string SettingsSaveError = "Settings.Save.Error";

            public const string DefaultUserName = "DefaultValues.DefaultUserName";

            public const string FileSaved = "File.Saved";

            public const string FileNotSaved = "File.NotSaved";

            public const string FileNoNameSaved = "File.NoNameSaved";

            public const string FileNoNameNotSaved = "File.NoNameNotSaved";

            public const string LoginError = "Login.Error";

            public const string LoginSynchError = "Login.SynchError";

            public const string LoginTitle = "Login.Login";

            public const string LoginAccessibilityPermissionTitle = "Login.AccessibilityPermission.Title";

            public const string LoginAccessibilityPermissionMessage = "Login.AccessibilityPermission.Message";

            public const string LoginAccessibilityPermissionOpenSettings = "Login.AccessibilityPermission.OpenSettings";

            public const string LoginAccessibilityPermissionSecondary = "Login.AccessibilityPermission.Secondary";

            public const string LoginOpenFailureTitle = "Login.OpenFailure.Title";

            public const string LoginOpenFailureMessage = "Login.OpenFailure.Message";

            public const string LoginOpenFailureSecondary = "Login.OpenFailure.Secondary";

            public const string LoginOpenAccessibilitySettingsFailureTitle = "Login.AccessibilitySettingsOpenFailure.Title";

            public const string LoginOpenAccessibilitySettingsFailureMessage = "Login.AccessibilitySettingsOpenFailure.Message";

            public const string LoginLostConnection = "Login.LostConnection";

            public const string LoginLimited = "Login.Limited";

            public const string CheckFileNotSuported = "CheckFileNotSuported";

            public const string LoginLimitedSecondary = "Login.LimitedSecondary";

            public const string CallazoAccountSynchError = "CallazoAccount.SynchError";

            public const string CallazoAccountSynchErrorSecondary = "CallazoAccount.SynchErrorSecondary";

            public const string CallazoAccountConnectionError = "CallazoAccount.ConnectionError";

            /// <summary>
            /// The P2P error values share the prefix "Error.Connection.P2P." and differ only in
            /// their last segment.
            /// </summary>
            public const string ErrorConnectionP2PPort = "Error.Connection.P2P.Port";

            public const string ErrorConnectionP2PFailed = "Error.Connection.P2P.Failed";

            public const string ErrorConnectionP2PInterrupted = "Error.Connection.P2P.Interrupted";

            public const string ErrorConnectionP2POffline = "Error.Connection.P2P.Offline";

            public const string ErrorConnectionP2PAuthFailure = "Error.Connection.P2P.AuthFailure";

            public const string ErrorConnectionP2PTimeout = "Error.Connection.P2P.Timeout";

            public const string ErrorConnectionP2PLocalPort = "Error.Connection.P2P.LocalPort";

            public const string ErrorConnectionDahuaPassword = "Error.Connection.Dahua.Password";

            public const string ErrorConnectionDahuaUsername = "Error.Connection.Dahua.Username";

            public const string ErrorConnectionDahuaTimeout = "Error.Connection.Dahua.Timeout";

            public const string ErrorConnectionDahuaAlreadyLogged = "Error.Connection.Dahua.AlreadyLogged";

            public const string ErrorConnectionDahuaAccountLocked = "Error.Connection.Dahua.AccountLocked";

            public const string ErrorConnectionDahuaBlacklisted = "Error.Connection.Dahua.Blacklisted";

            public const string ErrorConnectionDahuaBusy = "Error.Connection.Dahua.Busy";

            public const string ErrorConnectionDahuaSubConnection = "Error.Connection.Dahua.SubConnection";

            public const string ErrorConnectionDahuaMainConnection = "Error.Connection.Dahua.MainConnection";

            public const string ErrorConnectionDahuaMaximumConnections = "Error.Connection.Dahua.MaximumConnections";

            /// <summary>
            /// The divergent address and domain values repeat their member name inside the
            /// "Error.Connection.Generic." path, unlike the shorter values below them.
            /// </summary>
            public const string ErrorConnectionDivergentDeviceAddress = "Error.Connection.Generic.ErrorConnectionDivergentDeviceAddress";

            public const string ErrorConnectionDivergentDeviceDomain = "Error.Connection.Generic.ErrorConnectionDivergentDeviceDomain";

            public const string ErrorConnectionGenericData = "Error.Connection.Generic.Data";

            public const string ErrorConnectionGenericUnknown = "Error.Connection.Generic.Unknown";

            public const string ErrorConnectionGenericUnknownDevice = "Error.Connection.Generic.UnknownDevice";

            public const string ErrorConnectionUninitializedDevice = "Error.Connection.Generic.UninitializedDevice";

            public const string ErrorNoVideoOnView = "Error.NoVideoOnView";

            public const string ErrorUserPermissionDownload = "Error.UserPermissionDownload";

            public const string ErrorInvalidFormat = "Error.InvalidFormat";

            public const string DeviceValidationAdd = "DeviceValidationAdd";

            public const string FileSizeMax = "FileSizeMax";

            public const string TooltipMute = "Tooltip.Mute";

            public const string TooltipCut = "Tooltip.Cut";

            public const string TooltipScreenshot = "Tooltip.Screenshot";

            public const string TooltipDownload = "Tooltip.Download";

            public const string TooltipStopDownload = "Tooltip.StopDownload";

            public const string TooltipMinimize = "Tooltip.Minimize";

            public const string TooltipMaximize = "Tooltip.Maximize";

            public const string TooltipCloseChannel = "Tooltip.CloseChannel";

            /// <summary>
            /// TooltipCloseFile holds "Common.CloseFile", a Common key rather than a Tooltip one.
            /// </summary>
            public const string TooltipCloseFile = "Common.CloseFile";

            public const string TooltipBack = "Tooltip.Back";

            public const string TooltipStop = "Tooltip.Stop";

            public const string TooltipPause = "Tooltip.Pause";

            public const string TooltipPlay = "Tooltip.Play";

            /// <summary>
            /// TooltipExport holds "ExportRecording.Export", the same value as
            /// ExportRecordingExport further down.
            /// </summary>
            public const string TooltipExport = "ExportRecording.Export";

            public const string TooltipAdvance = "Tooltip.Advance";

            public const string TooltipBackEvent = "Tooltip.BackEvent";

            public const string TooltipAdvanceEvent = "Tooltip.AdvanceEvent";

            public const string TooltipUpdate = "Tooltip.Update";

            public const string TooltipOrder = "Tooltip.Order";

            public const string TooltipAdd = "Tooltip.Add";

            public const string TooltipMore = "Tooltip.More";

            public const string TooltipFullscreen = "Tooltip.Fullscreen";

            public const string TooltipPTZ = "Tooltip.PTZ";

            public const string TooltipFisheye = "Tooltip.Fisheye";

            public const string TooltipRecord = "Tooltip.Record";

            public const string TooltipZoomIn = "Tooltip.ZoomIn";

            public const string TooltipZoomOut = "Tooltip.ZoomOut";

            public const string TooltipLoop = "Tooltip.Loop";

            public const string TooltipReverse = "Tooltip.Reverse";

            public const string TooltipReverseBack = "Tooltip.ReverseBack";

            public const string TooltipPlayBackDirection = "Tooltip.PlayBackDirection";

            public const string TooltipSpeedIncrease = "Tooltip.SpeedIncrease";

            /// <summary>
            /// TooltipSpeedDecrease holds "Tooltip.SpeedReduce", whose last word differs from the
            /// member name.
            /// </summary>
            public const string TooltipSpeedDecrease = "Tooltip.SpeedReduce";

            public const string TooltipMoreOptions = "Tooltip.MoreOptions";

            public const string TooltipSpeed = "Tooltip.Speed";

            public const string TooltipNormal = "Tooltip.Normal";
            public const string TooltipActivateDigitalZoom = "Tooltip.ActivateDigitalZoom";
            public const string TooltipDisableDigitalZoom = "Tooltip.DisableDigitalZoom";
            public const string TooltipRules = "Tooltip.Rules";
            public const string TooltipAlarmsEvents = "Tooltip.AlarmsEvents";

            public const string TooltipMotionDetection = "Tooltip.MotionDetection";

            public const string TooltipActivateReversePlayback = "Tooltip.ActivateReversePlayback";

            public const string TooltipDisableReversePlayback = "Tooltip.DisableReversePlayback";

            public const string TooltipNoiseReductionEnableAudio = "Tooltip.NoiseReductionEnableAudio";

            public const string DialogLogoutLocalMode = "Dialog.LogoutLocalMode";

            public const string DialogLogout = "Dialog.Logout";

            public const string DialogLogoutSecondaryMessage = "Dialog.LogoutSecondaryMessage";

            public const string DialogLogoutSecondaryMessageLocalMode = "Dialog.LogoutSecondaryMessageLocalMode";

            public const string DialogQuit = "Dialog.Quit";

            public const string DialogQuitLocalMode = "Dialog.QuitLocalMode";

            public const string DialogDevicesRecording = "Dialog.DevicesRecording";

            public const string DialogDevicesDownloading = "Dialog.DevicesDownloading";

            public const string DialogDevicesRecordingStreamType = "Dialog.DevicesRecording.StreamType";

            public const string DialogStopRecordings = "Dialog.StopRecordings";

            public const string DialogStopDownloadings = "Dialog.StopDownloadings";

            public const string DialogAreYouSure = "Dialog.AreYouSure";

            /// <summary>
            /// These four members hold MenuMain keys: Logout, Quit and Close, with the Account
            /// value under DialogLogoutTitle.
            /// </summary>
            public const string DialogLogoutOption = "MenuMainLogout";

            public const string DialogQuitOption = "MenuMainQuit";

            public const string DialogCloseExOption = "MenuMainClose";

            public const string DialogLogoutTitle = "MenuMainAccount";

            public const string CommonVideo = "Common.Video";

            public const string CommonCloseFullScreen = "Common.CloseFullScreen";

            public const string CommonDownloadCancelled = "Common.DownloadCancelled";

            public const string WindowAddDevice = "WindowAddDevice";

            public const string CommonAdress = "Common.Adress";
            public const string CommonAlternativeAddress = "Common.AlternativeAddress";

            public const string CommonDomain = "Common.Domain";

            public const string CommonCloud = "Common.Cloud";

            public const string ConnectionTestHeader = "Connection.Test.Header";

            public const string CommonDevices = "CommonDevices";

            public const string CommonDevice = "CommonDevice";

            public const string TestErrorMessage = "Test.Error.Message";

            public const string TestTitle = "Test.Title";

            public const string CommonPrivacyPolicy = "Common.PrivacyPolicy";

            public const string CommonTermsUse = "Common.TermsUse";

            public const string CommonSynchronization = "Common.Synchronization";

            public const string CommonNetwork = "Common.Network";

            public const string CommonManual = "Common.Manual";

            public const string CommonImport = "Common.Import";

            /// <summary>
            /// CommonImport holds "Common.Import" while CommonImportEx holds "CommonImport" with no
            /// dot; they are two distinct keys.
            /// </summary>
            public const string CommonImportEx = "CommonImport";

            public const string CommonHowAddDevice = "Common.HowAddDevice";

            public const string CommonRename = "Common.Rename";

            public const string CommonNoiseReduction = "Common.NoiseReduction";

            public const string CommonCustomized = "Common.Customized";

            public const string CommonRecordingSearch = "Common.RecordingSearch";

            public const string CommonWait = "Common.Wait";

            public const string CommonInProgress = "Common.InProgress";

            public const string CommonPleaseWaitFinalization = "Common.PleaseWaitFinalization";

            public const string DeviceLimitedCloudMain = "Device.LimitedCloudMain";

            public const string DeviceLimitedCloudSecondary = "Device.LimitedCloudSecondary";

            public const string SafeModeTitle = "SafeMode.Title";

            public const string SafeModeMainMessage = "SafeMode.MainMessage";

            public const string SafeModeSecondaryMessage = "SafeMode.SecondaryMessage";

            public const string SafeModeDeleteData = "SafeMode.DeleteData";

            public const string CorruptedDatabaseRecoverMessage = "CorruptedDatabase.RecoverMessage";

            public const string CorruptedDatabaseDeleteMessage = "CorruptedDatabase.DeleteMessage";

            public const string CorruptedDatabaseSecondaryMessage = "CorruptedDatabase.SecondaryMessage";

            public const string CorruptedDatabaseRecover = "CorruptedDatabase.Recover";

            public const string CorruptedDatabaseCloseApp = "CorruptedDatabase.CloseApp";

            public const string SettingsInitialVisualizationDeleteFavorite = "Settings.InitialVisualization.DeleteFavorite";

            public const string RenameChannelChooseNewChannelName = "RenameChannel.ChooseNewChannelName";

            public const string RenameChannelRename = "RenameChannel.Rename";

            public const string RenameChannelChannelRenamedSuccessfully = "RenameChannel.ChannelRenamedSuccessfully";

            public const string RenameChannelItNotPossibleRenameChannel = "RenameChannel.ItNotPossibleRenameChannel";

            public const string RenameChannelNewChannelName = "RenameChannel.NewChannelName";

            /// <summary>
            /// The value is "FeedBack.DialogTextSuccess": capital B and Text in place of the member
            /// name's Message.
            /// </summary>
            public const string FeedbackDialogMessageSuccess = "FeedBack.DialogTextSuccess";

            public const string FeedBackTitleMain = "FeedBack.TitleMain";

            public const string FeedBackDialogMessageSending = "FeedBack.DialogTextSending";

            public const string DialogOverwrite = "Dialog.Overwrite";

            public const string DialogOverwrite2 = "Dialog.Overwrite2";

            public const string DialogFileBeingDownloaded = "Dialog.FileBeingDownloaded";

            public const string DialogFileBeingDownloaded2 = "Dialog.FileBeingDownloaded2";

            public const string DialogOverwriteOption = "Dialog.OverwriteOption";

            public const string DialogCancelOption = "Dialog.CancelOption";

            public const string DialogCloseOption = "Dialog.CloseOption";

            public const string DialogCloseFile = "Dialog.CloseFile";

            public const string DialogCloseFile2 = "Dialog.CloseFile2";

            public const string DialogCloseFileOption = "Dialog.CloseFileOption";

            public const string DialogYourAccessCredentialsValidated = "Dialog.YourAccessCredentialsValidated";

            public const string DialogYouWillAccess = "Dialog.YouWillAccess";

            public const string GuidedTutorialContinue = "GuidedTutorial.Continue";

            public const string VideoSettingsColorAdjustments = "VideoSettings.ColorAdjustments";

            public const string HelpMenuFAQ = "HelpMenu.FAQ";

            /// <summary>
            /// RecordEventDetected and its Secondary partner hold values under "Warning.", a prefix
            /// the member names leave out.
            /// </summary>
            public const string RecordEventDetected = "Warning.RecordEventDetected";
            public const string RecordEventDetectedSecondary = "Warning.RecordEventDetectedSecondary";

            public const string ImportLocalDialogTitle = "ImportLocal.DialogTitle";

            public const string ImportLocalImportDialogMainText = "ImportLocal.ImportDialogMainText";

            public const string ImportLocalImportDialogSecondaryText = "ImportLocal.ImportDialogSecondaryText";

            public const string ImportLocalDeleteDialogText = "ImportLocal.DeleteDialogText";

            public const string ImportLocalDialogImport = "ImportLocal.DialogImport";

            public const string ImportLocalDialogDelete = "ImportLocal.DialogDelete";

            public const string ImportLocalDialogClose = "ImportLocal.DialogClose";

            public const string ExportRecordingExportedFileAllow = "ExportRecording.ExportedFileAllow";

            /// <summary>
            /// Same value as TooltipExport; editing one leaves the other unchanged.
            /// </summary>
            public const string ExportRecordingExport = "ExportRecording.Export";

            public const string RemoveDevicesRemoveTheseDevices = "RemoveDevices.RemoveTheseDevices";

            public const string ImportWithoutConnectionPrimary = "Import.WithoutConnectionPrimary";

            public const string ImportWithoutConnectionSecondary = "Import.WithoutConnectionSecondary";

            public const string RemoveDevicesRemove = "RemoveDevices.Remove";

            public const string CommonLoading = "CommonLoading";

            public const string CommonNoRecording = "CommonNoRecording";

            public const string AudioPlaying = "Audio.Playing";

            public const string AudioNoiseReductionEnabled = "Audio.NoiseReductionEnabled";

            public const string AudioStopped = "Audio.Stopped";

            public const string AudioResumed = "Audio.Resumed";

            public const string AudioStoppedFile = "Audio.StoppedFile";

            public const string AudioResumedFile = "Audio.ResumedFile";

            public const string ErrorAudioCouldNotBeEnabled = "Error.AudioCouldNotBeEnabled";

            public const string ErrorPleaseCheckDeviceSettings = "Error.PleaseCheckDeviceSettings";

            public const string FileAuthenticitySuccessfully = "File.AuthenticitySuccessfully";

            public const string FileFailedAuthenticity = "File.FailedAuthenticity";

            public const string FileThereFilePlaying = "File.ThereFilePlaying";

            public const string FileListCleared = "File.ListCleared";

            public const string FileAreClearFileList = "File.AreClearFileList";

            public const string FileVideoFilesAlready = "File.VideoFilesAlready";

            public const string FileFilePlaying = "File.FilePlaying";

            public const string FileConfirmRemovalFile = "File.ConfirmRemovalFile";

            public const string FileInUseSystem = "File.InUseSystem";

            public const string FilePleaseCheckWhetherFile = "File.PleaseCheckWhetherFile";

            public const string CommonHd = "Common.HD";

            public const string CommonSd = "Common.SD";

            public const string SoftwareUpdateUpdate = "SoftwareUpdate.Update";

            /// <summary>
            /// Several values here use the prefix "SoftwareUpdateUpdate." while others use
            /// "SoftwareUpdate.", and the member names do not show which is which.
            /// </summary>
            public const string ThereIsNewSoftwareVersionAvailable = "SoftwareUpdateUpdate.NewSoftwareVersionAvailable";

            public const string SoftwareUpdateChanges = "SoftwareUpdateUpdate.Changes";

            public const string SoftwareUpdateCancel = "SoftwareUpdateUpdate.Cancel";

            public const string SoftwareUpdateToUpdate = "SoftwareUpdate.ToUpdate";

            public const string SoftwareUpdateSoftwareUpdate = "SoftwareUpdate.SoftwareUpdate";

            public const string SoftwareUpdateOldVersion = "SoftwareUpdate.OldVersion";

            public const string SoftwareUpdateOldVersionDetail = "SoftwareUpdate.OldVersionDetail";

            public const string AboutFilePrivacyPolicy = "About.File.PrivacyPolicy";

            public const string AboutFileTermsOfUse = "About.File.TermsOfUse";
            public const string DeviceUser = "DeviceUser";

            /// <summary>
            /// The four access-type values share the path "Common.AccessType." and differ only in
            /// their last segment.
            /// </summary>
            public const string CommonAccessTypeInvalid = "Common.AccessType.Invalid";

            public const string CommonAccessTypeLocal = "Common.AccessType.Local";

            public const string CommonAccessTypeConnected = "Common.AccessType.Connected";

            public const string CommonAccessTypeLimited = "Common.AccessType.Limited";

            public const string CommonUser = "Common.User";
        }

        /// <summary>
        /// Message names. Each value equals its member name, so no two share a value and either
        /// spelling finds a use.
        /// </summary>
        public static class Messages
        {
            public const string FavoriteViewsUpdated = "FavoriteViewsUpdated";

            public const string DevicesUpdated = "DevicesUpdated";

            public const string ButtonPressed = "ButtonPressed";

            public const string ToastSent = "ToastSent";

            public const string SettingsUpdated = "SettingsUpdated";

            public const string OpenBrowser = "OpenBrowser";

            public const string CloseBrowser = "CloseBrowser";

            public const string BrowserClosed = "BrowserClosed";

            public const string DisconnectDevice = "DisconnectDevice";

            public const string IsWindowPrimary = "IsWindowPrimary";

            public const string SurveySkip = "SurveySkip";

            public const string WindowMinimizedChanged = "WindowMinimizedChanged";


            public const string SelectedIndexChanged = "SelectedIndexChanged";

            public const string SelectedChannelOnVideoGrid = "SelectedChannelOnVideoGrid";

            /// <summary>
            /// IsBusyOverlay and IsBusy differ only by the Overlay suffix; an exact string
            /// comparison tells them apart.
            /// </summary>
            public const string IsBusyOverlay = "IsBusyOverlay";

            public const string IsOpenMenuHamburguer = "IsOpenMenuHamburguer";

            public const string CloseOpenFile = "CloseOpenFile";

            public const string IsBusy = "IsBusy";

            public const string UserStatusChanged = "UserStatusChanged";

            public const string ExclusionOrRevogationAccount = "ExclusionOrRevogationAccount";

            public const string IsClosedModalNetworkAdd = "IsClosedModalNetworkAdd";
            public const string IsExportRecordingClosed = "IsExportRecordingClosed";
            public const string ResetViewTypeInfo = "ResetViewTypeInfo";
        }

        /// <summary>
        /// Keys for stored settings. Unlike Messages, two values differ from their member names:
        /// FavoriteViewsList holds "UserFavoriteViews" and DeviceList holds "UserDevices".
        /// </summary>
        public static class Settings
        {
            /// <summary>
            /// Editing the value changes the key itself, so data kept under the old text is no
            /// longer reached through this member.
            /// </summary>
            public const string FavoriteViewsList = "UserFavoriteViews";

            public const string DeviceList = "UserDevices";

            public const string LoggedUser = "LoggedUser";

            /// <summary>
            /// Holds only the text "DatabaseKey", the name of a setting, not a key value.
            /// </summary>
            public const string DatabaseKey = "DatabaseKey";

            public const string LastOpenView = "LastOpenView";
        }

        public static class URL
        {
            /// <summary>
            /// A complete absolute address that includes its scheme, so it can be used as is,
            /// without a base address to combine with.
            /// </summary>
            public const string FAQ = "https://help.example/faq/faq.html";
        }
    }
}
