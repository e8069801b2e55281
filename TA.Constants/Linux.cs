using System.Collections.Generic;

namespace TA.Constants
{
    public static class Linux
    {
        public static class Processing
        {
            /// <summary>
            /// Distribution name part (matched in the OS name, any case) to the update package's
            /// folder of files for that distribution.
            /// </summary>
            public static readonly IReadOnlyDictionary<string, string> OsDependencyDirs = new Dictionary<string, string>
            {
                ["osnova"] = "OSnova"
            };
        }
    }
}
