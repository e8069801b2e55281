/*
 * Exception for a failed tunnel setup, keeping the device and numeric error code for callers to
 * inspect.
 */
namespace ZenbeTra.Services.Tunneling.Exceptions
{
	using System;
	using ZenbeTra.Models;

  public class FailedTunnelException : Exception
  {
    public Device Device { get; private set; }
    public int ErrorCode { get; private set; }

    /// <summary>
    /// The device must be non-null, because its Serial is read while the message is built.
    /// </summary>
    public FailedTunnelException(Device device, int errorCode, Exception? innerException = null)
      : base($"Failed to establish tunnel with device {device.Serial} - Error Code: {errorCode}", innerException)
    {
      Device = device;
      ErrorCode = errorCode;
    }
  }
}
