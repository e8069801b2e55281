namespace IxdeTro.InternalInterfaces.Enums
{
    /// <summary>Keys of the services registered more than once (keyed services).</summary>
    internal enum KeyService
    {
        CrossCrypto
    }
}
