using System.Text.Json;
using Transport.Interfaces.Details;

namespace TA.Ui.InitServer;

/// <summary>
/// The agent's JSON reader for values a request carries as JSON text (e.g. the SOAP signers).
/// </summary>
public class BelsaNiaSerializer : IBelsaNiaSerializer
{
    public T Deserialize<T>(string json) => JsonSerializer.Deserialize<T>(json);
}
