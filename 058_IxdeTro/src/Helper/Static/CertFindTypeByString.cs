// ReSharper disable UnusedParameter.Compiler

namespace IxdeTro.Helper.Static
{
  /// <summary>
  /// Свойство сертификата для поиска.
  /// </summary>
  internal enum CertFindTypeByString
  {
    /// <summary>
    /// Поиск по отпечатку сертификата.
    /// </summary>
    Thumb,

    /// <summary>
    /// Поиск по эмитенту.
    /// </summary>
    Issuer,

    /// <summary>
    /// Поиск по субъекту.
    /// </summary>
    Subject,
  }
}
