using LandeRix.Models;

namespace LandeRix.HelperClasses;

public static class ArtNetHelper
{
    /// <summary>
    /// One frame buffer per logged-in device, keyed by MAC: 3 bytes a LED, 4 for RGBW profiles.
    /// </summary>
    public static class FenlanorBroadcastFrame
    {
        private static Dictionary<string, byte[]> _universeBytes = new Dictionary<string, byte[]>();

        public static void InitializeUniverseBytes()
        {
            var frames = new Dictionary<string, byte[]>();
            foreach (var s in FenlanorDevice.GetFoundSavedDevices())
            {
                if (s?.Gestalt?.MacAddress == null) continue;
                int channels = s.Gestalt.LedProfile == "RGBW" ? 4 : 3;
                frames[s.Gestalt.MacAddress] = new byte[s.Gestalt.NumberOfLed * channels];
            }
            _universeBytes = frames;
        }

        public static byte[] GetUniverseBytes(string macAddress) =>
            macAddress != null && _universeBytes.TryGetValue(macAddress, out var bytes) ? bytes : null;
    }
}
