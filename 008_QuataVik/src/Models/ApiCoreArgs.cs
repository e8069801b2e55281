using Newtonsoft.Json;

namespace QuataVik.Models;

/// <summary>
/// Deserialized with Newtonsoft.Json; IdUser has no JsonProperty, so it binds by its own name.
/// </summary>
public class ApiCoreArgs
{
	[JsonProperty("url")]
	public string Url { get; set; } = string.Empty;

	[JsonProperty("id")]
	public string Id { get; set; } = string.Empty;

	public string IdUser { get; set; } = string.Empty;

	[JsonProperty("auth")]
	public ApiCoreAuth Auth { get; set; } = new ApiCoreAuth();

}
