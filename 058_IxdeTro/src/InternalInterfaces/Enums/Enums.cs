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

    /// <summary>
    /// PKCS#7 (CAdES) signature forms. The attached forms are one (SignHelper.MrSignEx keeps the content
    /// in the message for CadesT_Attach, the name it tests, and stamps the time only for CadesT_Detach).
    /// </summary>
    internal enum PkcsSignType
    {
        CadesBes_Detach,
        CadesBes_Attach,
        CadesT_Detach,
        CadesB_Attach = CadesBes_Attach,
        CadesT_Attach = CadesBes_Attach
    }
}
