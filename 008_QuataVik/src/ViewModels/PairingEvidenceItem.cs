using System.Collections.Generic;

namespace QuataVik.ViewModels;

/// <summary>One row of file metadata: location = "value", the value laid out as segments.</summary>
public sealed record PairingEvidenceItem(string Location, IReadOnlyList<PairingTextSegment> ValueSegments)
{
	public string ValueText => PairingTextSegment.Concat(ValueSegments);

	/// <summary>
	/// The value is quoted so an empty or space-only value is still visible.
	/// </summary>
	public string Summary => Location + " = \"" + ValueText + "\"";
}
