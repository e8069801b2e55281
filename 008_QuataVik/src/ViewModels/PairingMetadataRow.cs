using System.Collections.Generic;

namespace QuataVik.ViewModels;

/// <summary>One key-word row of a metadata walk: location = value, the value as styled segments.</summary>
public sealed record PairingMetadataRow(string Location, IReadOnlyList<PairingTextSegment> ValueSegments)
{
	public string ValueText => PairingTextSegment.Concat(ValueSegments);

	/// <summary>
	/// The value is quoted so an empty or space-only value is still visible.
	/// </summary>
	public string Summary => Location + " = \"" + ValueText + "\"";
}
