namespace Processor.Interfaces.DTO.Enums;

public enum EncodingType
{
    Base64,
    Base16
}

public enum CryptoAlgorithmType
{
    Gost2001,
    Gost2012_256,
    Gost2012_512
}

/// <summary>Under whom the document service runs.</summary>
public enum WorkType
{
    LocalSystem,
    CurrentUser,
    DifferentUser
}
