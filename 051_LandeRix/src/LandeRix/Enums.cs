/*
 * Holds the application's fixed names: the file names for its error log, initialization log and
 * four JSON files; text labels for the export formats; the input protocols; and the string mode
 * values. Only FileNames has logic, gathering its six constants into one array.
 */
using static LandeRix.Enums;

namespace LandeRix
{
    public class Enums
    {
        public Enums()
        {
        }
        public static class FileNames
        {
            // error log filename
            public const string ErrorLog = "errorlog.txt";
            public const string AppSettings = "appsettings.json";
            public const string StringSettings = "stringsettings.json";
            public const string GroupSettings = "groupsettings.json";
            public const string GridSettings = "gridsettings.json";
            public const string InitializationLog = "initlog.log";

            /// <summary>
            /// Builds a new array on each call, in the order shown, from the error log to the
            /// initialization log. A new file-name constant is left out unless it is also added to
            /// this list.
            /// </summary>
            public static string [] GetAllFilenames()
            {
                var names = new List<string> {
                    Enums.FileNames.ErrorLog,
                    Enums.FileNames.AppSettings,
                    Enums.FileNames.StringSettings,
                    Enums.FileNames.GroupSettings,
                    Enums.FileNames.GridSettings,
                    Enums.FileNames.InitializationLog
                };

                return names.ToArray();
            }
        }

        /// <summary>
        /// These are static fields, not constants, so their labels can be reassigned while the
        /// program runs.
        /// </summary>
        public static class EXPORT_TYPE
        {
            public static string MAGICQ = "Chamsys MagicQ csv";
            public static string XLIGHTS_2D = "XLights xmodel 2d";
            public static string XLIGHTS_3D = "XLights xmodel 3d";
            public static string WLED = "WLed 2d mapping";
            public static string LIGHTORAMA = "Lightorama custom lpeprop";
        }


        /// <summary>
        /// No member has an explicit value, so they number from 0 in order: Artnet_Receiver is 0
        /// and OSC_Listener is 6. Reordering them changes any numbers already stored.
        /// </summary>
        public enum Protocol
        {
            Artnet_Receiver,
            E131_Receiver,
            DMX_Over_Ethernet,
            DDP_Receiver,
            Test_Output_Data,
            FPP_Slave,
            OSC_Listener
        }


        /// <summary>
        /// Streaming's value is "rt", not its name. InvalidToken and Previous keep capitals, and
        /// InvalidToken contains a space, unlike the other lowercase values.
        /// </summary>
        public static class StringMode
        {
            public const string Off = "off";
            public const string Color = "color";
            public const string Demo = "demo";
            public const string Effect = "effect";
            public const string Movie = "movie";
            public const string Playlist = "playlist";
            public const string Streaming = "rt";
            public const string InvalidToken = "Invalid Token";
            public const string Previous = "Previous";
        }
    }
}
