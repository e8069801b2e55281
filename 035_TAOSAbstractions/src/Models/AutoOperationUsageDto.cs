/*
 * Count of successful operations for one Inn, as IOrgStatDbAdapter returns it.
 */
namespace TA.OS.Abstractions.Models;

public class AutoOperationUsageDto
{
	public string Inn { get; set; }
	public int SuccessCount { get; set; }
}
