namespace IxdeTro.CustomXml
{
    /// <summary>
    ///   Represents possible positions of the document with respect to the root element.
    /// </summary>
    internal enum DocPosition
    {
	    /// <summary>
	    ///   Document is positioned before the root element.
	    /// </summary>
	    BeforeRootElement,
	
	    /// <summary>
	    ///   Document is positioned within the root element.
	    /// </summary>
	    InRootElement,
	
	    /// <summary>
	    ///   Document is positioned after the root element.
	    /// </summary>
	    AfterRootElement
    }
}
