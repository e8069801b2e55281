using System;
using System.IO;

namespace Helpers.FileSystem
{
    public static class ApplicationAssemblyPath
    {
        /// <summary>
        /// The folder the application's assemblies were loaded from, without a trailing separator.
        /// </summary>
        public static string AssemblyDirectory => Path.TrimEndingDirectorySeparator(AppContext.BaseDirectory);
    }
}
