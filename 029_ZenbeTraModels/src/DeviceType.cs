namespace ZenbeTra.Models
{
    // DeviceType, AccessType and UserType stand in ZenbeTra.Models, where their users look for them (for
    // example Models.DeviceType in ColorConvert); the other enums are in ZenbeTra.Models.Enums.

    public enum DeviceType
    {
        None,
        Unknown,
        UNKOWN = Unknown,
        NotFound,
        ANY,
        DVR,
        NVR,
        NetworkVideoRecorder = NVR,
        IPC,
        iMHDX,
        IMHDX = iMHDX,
        iNVD,
        INVD = iNVD,
        HVR,
        Hybrid,
        MVD,
        MNVD,
        NVD,
        NVR_Analog,
        NVR_WiFi,
        Analog_Switch,
        Analog_VGA_HDMI,
        BidirectionalAudio
    }

    public enum AccessType
    {
        Local,
        Cloud,
        Connected,
        Limited,
        Offline,
        Expired
    }

    public enum UserType
    {
        Null,
        Local,
        Visitor,
        CallazoAccount
    }
}
