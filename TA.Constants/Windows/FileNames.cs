namespace TA.Constants.Windows
{
    public static class FileNames
    {
        /// <summary>
        /// The launcher in the home folder, beside the version folders.
        /// </summary>
        public const string ExecutableFileName = "BelsaNiaLaunch.exe";
    }
}
