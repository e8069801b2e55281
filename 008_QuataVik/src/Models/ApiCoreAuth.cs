using Newtonsoft.Json;

namespace QuataVik.Models;

/// <summary>
/// Holds the "bt" and "rt" strings; both default to empty.
/// </summary>
public class ApiCoreAuth
{
	[JsonProperty("bt")]
	public string Bt { get; set; } = string.Empty;

	[JsonProperty("rt")]
	public string Rt { get; set; } = string.Empty;
}
