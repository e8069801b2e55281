namespace ManagerServer.Extensions
{
    public static class StringExtensions
    {
        /// <summary>The string, or the replacement when it is null, empty or white space.</summary>
        public static string IfEmptyReplaceWith(this string value, string replacement) =>
            string.IsNullOrWhiteSpace(value) ? replacement : value;
    }
}
