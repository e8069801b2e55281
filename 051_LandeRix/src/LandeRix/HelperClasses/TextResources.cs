/*
 * Holds fixed English text shown as hints for settings.
 */
namespace LandeRix.HelperClasses
{
    public static class TextResources
    {
        public const string IPAddressHint = "Last Known IP Address";
        public const string FPSTargetHint = "Enable Frame Limiter";
        /// <summary>
        /// Being a const, this value is copied into each assembly that references it at compile
        /// time.
        /// </summary>
        public const string ForceRGBHint = "If you are exporting layouts of mixed RGB/RGBW groups, you need this setting ON or the channels will arrive scrambled, as mixed groups are considered RGB.";
    }
}
