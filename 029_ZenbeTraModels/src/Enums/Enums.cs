namespace ZenbeTra.Models.Enums
{
    // The enums of the models, with the members the ZenbeTra parts use. Where the code names one
    // member in two spellings, both names stand for one value.

    public enum StreamType
    {
        Undefined = -1,
        Main = 0,
        MainStream = Main,
        HD = Main,
        Extra = 1,
        SubStream = Extra,
        Subtype1 = Extra,
        SD = Extra,
        Extras1 = 2,
        SubUm = Extras1,
        Extras2 = 3,
        SubDois = Extras2,
        Extras3 = 4,
        Tertiary = 5,
        Balanced = 6,
        Overall = 7,
        Fength = 8
    }

    public enum ViewType
    {
        Undefined,
        Live,
        LiveView = Live,
        RealPlay = Live,
        RealTime = Live,
        Playback,
        VideoPlayback = Playback,
        Record,
        RecordView = Record,
        Recorded = Record,
        Recording,
        File,
        Video,
        Download,
        DownloadFileOnly,
        Event,
        Search,
        Single,
        Fullscreen,
        Carrousel,
        HomeView,
        DeviceCameraView,
        NVRPlaybackView,
        PlaybackTunnel,
        FIVE
    }

    public enum MessageType
    {
        None,
        Info,
        Information = Info,
        Success,
        Warning,
        Error,
        Waiting,
        WaitingSpinner,
        Processing,
        ProcessingProgress,
        Synchronizing,
        Import,
        FeedBack,
        DeviceConnection,
        DeviceConnectionSuccess,
        DeviceInProcess,
        DeviceRemoved,
        Downloading_Recording,
        Uploading_Recording,
        Enter_PlaybackMode,
        Exit_PlaybackMode,
        Illustration_Survey,
        LostLink_Account,
        Perfil_User,
        RecordVideo_Error,
        RecordVideo_Success,
        SearchDevice_Success,
        SendEmail_Success,
        Sing_In,
        Snapshot_Error,
        Snapshot_Success,
        Sync_Erro,
        Were_Connecting,
        Were_WaitTime
    }

    public enum AspectRatio
    {
        Fullscreen,
        FullScreen = Fullscreen,
        Original,
        Native,
        Nativo43,
        Nativo169,
        Automatico,
        Proportional,
        ByTransform,
        Disabled,
        Ratio1by1,
        Ratio4by3,
        Ratio3by4,
        Ratio5by4,
        Ratio4by5,
        Ratio16by9,
        Ratio9by16,
        Ratio64by9,
        Ratio9by64
    }

    public enum Connection
    {
        Unknown,
        Automatic,
        Direct,
        P2P,
        DirectP2P,
        HolePunching,
        Relay,
        NoPeer,
        Connecting,
        Offline,
        OFFLINE = Offline,
        Disconnected,
        Stopped,
        Test,
        ERROR,
        NULL,
        VPN,
        St2,
        ip,
        serial,
        DVR,
        IPC,
        RTSP
    }

    public enum FisheyeVisualization
    {
        Original,
        Default = Original,
        NORMAL = Original,
        DoubleOriginal,
        DoublePanorama,
        DoublePanoramaWithFourSecondaries,
        DoublePanoramaWithEightSecondaries,
        MainAndPanorama,
        OriginalWithTwoSecondaries,
        OriginalWithTwoSecondariesx,
        OriginalWithTwoSecondariesCenter,
        OriginalWithThreeSecondaries,
        OriginalWithFourSecondaries,
        OriginalWithFourSecondariesCenter,
        OriginalWithEightSecondaries,
        OriginalWithTwoTimesTwoSecondaries,
        OriginalWithTwoTimesFourSecondaries,
        OriginalWithThreeTimesThreeSecondaries,
        OriginalWithFourTimesFourSecondaries,
        SixSecondariesWithPanorama,
        FisheyeWall1O,
        Wall2C
    }

    public enum FisheyePosition
    {
        Normal,
        Ceil,
        Ceiling = Ceil,
        FisheyeCeiling = Ceil,
        Wall,
        FisheyeWall = Wall,
        Ground,
        Floor = Ground,
        FisheyeGround = Ground,
        MANYTOONE
    }

    public enum ComponentStatus
    {
        None,
        Ok,
        Connecting,
        Connected,
        Reconnecting,
        Disconnected,
        Loading,
        Playing,
        Streaming,
        Paused,
        NotAvailableAfterPaused,
        SearchingVideo,
        Downloading,
        Updating,
        NoSignal,
        NoSignalReceived,
        NoStream,
        NoVideo,
        NotConfigured,
        ArchiveMode,
        ViewMode,
        Reserved,
        Warning,
        Error
    }

    public enum PTZCommand
    {
        None,
        invalid,
        Up,
        TURNUP = Up,
        Down,
        TURNDOWN = Down,
        Left,
        TURNLEFT = Left,
        LEFTMOVE = Left,
        Right,
        TURNRIGHT = Right,
        RIGHTMOVE = Right,
        LeftUp,
        LeftDown,
        TURNDOWN_LEFT = LeftDown,
        RightUp,
        RightDown,
        TURNDOWN_RIGHT = RightDown,
        ZoomPositive,
        ZOOMIN = ZoomPositive,
        ZoomNegative,
        ZOOMOUT = ZoomNegative,
        FocusPositive,
        FocusNegative,
        IrisPositive,
        IrisNegative,
        CenterMotion,
        Reset
    }

    /// <summary>A square layout's value is its row (and column) count, as the video grid reads it.</summary>
    public enum VideoLayout
    {
        Grid1X1 = 1,
        Grid2X2 = 2,
        Grid3X3 = 3,
        Grid4X4 = 4,
        Grid6X6 = 6,
        Grid8X2,
        Grid8X8 = 8
    }

    public enum ToastState
    {
        None,
        MessageInformation,
        Online,
        Offline,
        Alarm,
        NoAlarm
    }

    public enum Language
    {
        pt_BR,
        en_US,
        es_ES
    }

    public enum LogLevel
    {
        Trace,
        Debug,
        Info,
        Warning,
        Error
    }

    public enum GlobalSettingsEnum
    {
        LoggedUser,
        LastLoginValid,
        SessionDuration
    }

    public enum ManufacturerType
    {
        Unknown,
        Own,
        Other
    }

    public enum BrowserType
    {
        Default,
        Web
    }

    public enum ConnectionStatus
    {
        Disconnected,
        Connected,
        Reconnecting,
        DeviceOffline,
        StreamError,
        HttpTunneling,
        UnsupportedConnectionType
    }

    public enum FileValidationResult
    {
        NoError,
        FrameWatermark,
        FrameSequenceError,
        FrameDataError
    }

    public enum FileType
    {
        UNKNOWN,
        ContinuousFile,
        EventFile
    }

    public enum VideoProportion
    {
        Normal,
        Proportional
    }

    public enum ShowChannelInfo
    {
        Always,
        ChannelSelected,
        Center,
        Unowned
    }

    public enum SimNextConnectionMethod
    {
        Automatic,
        MainIP,
        DDNS,
        Cloud
    }

    public enum SimNextBrowserType
    {
        Default,
        Web
    }

    public enum SoftwareOpenMode
    {
        Separate,
        WithPassword
    }

    public enum DeviceImportingStatus
    {
        Successful,
        AlreadyExists,
        Invalid
    }

    public enum ImportType
    {
        None,
        LocalUser,
        File,
        ISIC,
        SimNext
    }

    /// <summary>What happened to an item, sent with change messages (e.g. "DevicesUpdated").</summary>
    public enum CRUDOperation
    {
        Create,
        Read,
        Update,
        Delete
    }
}
