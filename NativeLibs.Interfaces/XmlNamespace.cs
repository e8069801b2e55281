namespace NativeLibs.Interfaces.CommonObject.CommonModel.Helpers
{
    /// <summary>A namespace declaration (prefix and URI) of an XML element.</summary>
    public class XmlNamespace
    {
        public string prefix { get; set; }
        public string uri { get; set; }
    }
}
