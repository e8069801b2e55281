/*
 * Extends the device outcome record with the Device it returns.
 */
namespace ZenbeTra.Models.Results;

public class DeviceInfoResult : DeviceResult
{
    public Device Device { get; set; }
}
