using IxdeTro.Interface.Base;

namespace TA.IxdeTro.Integration.Model;

/// <inheritdoc />
public class ProxySettings : IProxySettings
{
    /// <inheritdoc />
    public string Login { get; set; }
        
    /// <inheritdoc />
    public string Password { get; set; }
        
    /// <inheritdoc />
    public string Url { get; set; }
}
