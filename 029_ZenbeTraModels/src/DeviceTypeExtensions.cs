/*
 * Converts between DeviceType values and text in three ways: a display name, a label for the web
 * side, and parsing a string back into a DeviceType. GetDeviceTypeName and GetDeviceType undo each
 * other for every named member. GetDeviceTypeWeb folds the types into DVR, CAM, NVR or None.
 */
namespace ZenbeTra.Models {
    public static class DeviceTypeExtensions {

        public static string GetDeviceTypeName(this DeviceType type) {
            return type switch {
                DeviceType.DVR => $"DVR",
                DeviceType.IPC => $"IPC",
                DeviceType.NVR => $"NVR",
                DeviceType.iMHDX => $"iMHDX",
                DeviceType.iNVD => $"iNVD",
                DeviceType.None => $"None",
                DeviceType.Unknown => $"Unknown",
                _ => $"Unknown",
            };
        }

        /// <summary>
        /// For Unknown or any unlisted value, the label comes from the channel count: more than one
        /// channel gives DVR, otherwise NVR. A null Channels also gives NVR, because the comparison
        /// with null is false.
        /// </summary>
        public static string GetDeviceTypeWeb(this Device device) {
            return device.DeviceType switch {
                DeviceType.DVR => $"DVR",
                DeviceType.IPC => $"CAM",
                DeviceType.NVR => $"NVR",
                DeviceType.iMHDX => $"DVR",
                DeviceType.iNVD => $"NVR",
                DeviceType.None => $"None",
                _ => device?.Channels?.Count > 1 ? $"DVR" : $"NVR"
            };
        }

        /// <summary>
        /// Matching is case-sensitive, and "CAM" maps back to IPC, so a CAM web label parses back.
        /// Any other text, including null, yields Unknown.
        /// </summary>
        public static DeviceType GetDeviceType(this string type) {
            return type switch {
                "DVR" => DeviceType.DVR,
                "IPC" or "CAM" => DeviceType.IPC,
                "NVR" => DeviceType.NVR,
                "iMHDX" => DeviceType.iMHDX,
                "iNVD" => DeviceType.iNVD,
                "None" => DeviceType.None,
                "Unknown" => DeviceType.Unknown,
                _ => DeviceType.Unknown,
            };
        }
    }
}
