namespace HttpFramework
{
    /// <summary>The enctype values a form posts with.</summary>
    public static class Enctype
    {
        public const string MultipartFormData = "multipart/form-data";
        public const string UrlEncoded = "application/x-www-form-urlencoded";
    }
}
