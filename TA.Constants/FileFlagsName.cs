namespace TA.Constants
{
    /// <summary>
    /// Names of files whose presence beside the program switches a behaviour on.
    /// </summary>
    public static class FileFlagsName
    {
        public const string UseVersionFromJson = "UseVersionFromJson";
    }
}
