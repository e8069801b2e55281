/*
 * Integer major, minor and build numbers, filled by parsing a dotted version string.
 */
namespace Telbenix.SystemData.Service.Windows.Models
{
    internal class VersionInfo
    {
        internal int Major { get; set; }
        internal int Minor { get; set; }
        internal int Build { get; set; }

        /// <summary>
        /// Преобразует входную строку вида 5.0.12345 в класс типа <see cref="VersionInfo"/>
        /// </summary>
        /// <param name="version">Входная строка</param>
        internal static VersionInfo? Convert(string version)
        {
            var verArr = version.Split('.');

            // Anything but exactly three parts returns null: "5.0.12345" gives 5, 0 and 12345,
            // while "5.0" gives null. A part that isn't an integer, as in "5.x.1", makes int.Parse
            // throw.
            if(verArr.Length != 3)
                return null;

            var ver = new VersionInfo
            {
                Major = int.Parse(verArr[0]),
                Minor = int.Parse(verArr[1]),
                Build = int.Parse(verArr[2]),
            };

            return ver;
        }
    }
}
