namespace IxdeTro.InternalInterfaces.Enums
{
    /// <summary>Kind of XML document being signed.</summary>
    internal enum XmlDocType
    {
        Xml,
        Soap,
        Soap20,
        Xades
    }

    /// <summary>PKCS#7 (CAdES) signature forms.</summary>
    internal enum PkcsSignType
    {
        CadesBes_Detach,
        CadesBes_Attach,
        CadesB_Attach,
        CadesT_Detach,
        CadesT_Attach
    }
}
