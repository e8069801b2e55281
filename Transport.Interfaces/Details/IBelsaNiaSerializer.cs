namespace Transport.Interfaces.Details
{
    /// <summary>
    /// Reads objects that a request carries as JSON text inside one of its fields.
    /// </summary>
    public interface IBelsaNiaSerializer
    {
        T Deserialize<T>(string json);
    }
}
