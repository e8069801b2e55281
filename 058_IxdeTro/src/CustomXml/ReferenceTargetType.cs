namespace IxdeTro.CustomXml
{
	/// <summary>
	///   Represents the 3 different target types a Reference may have.
	/// </summary>
	internal enum ReferenceTargetType
	{
		/// <summary>
		///   The target of the Reference is a Stream resolved by a resolver (e.g. a security-stripped stream resolver for SAML).
		/// </summary>
		Stream,
	
		/// <summary>
		///  The target of the Reference is an XmlElement.
		/// </summary>
		XmlElement,
	
		/// <summary>
		///  The target of the Reference is a URI.
		/// </summary>  
		UriReference
	}
}
