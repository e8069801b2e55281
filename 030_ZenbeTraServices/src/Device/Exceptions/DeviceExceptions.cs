using ZenbeTra.Core;
using ZenbeTra.Localization;
using ZenbeTra.Models;

namespace ZenbeTra.Services.Device.Exceptions
{
    /// <summary>
    /// Base of the errors of device work; UserFriendlyMessage is the localized text shown to the
    /// user.
    /// </summary>
    public abstract class DeviceException : ZenbeTraException
    {
        protected DeviceException(string message, System.Exception innerException = null)
            : base(message, innerException)
        {
        }
    }

    /// <summary>Login to the device failed; ErrorCode is the SDK's error code.</summary>
    public class CouldNotConnectToDeviceException : DeviceException
    {
        public CouldNotConnectToDeviceException(ZenbeTra.Models.Device device, long errorCode, System.Exception innerException = null)
            : base($"Could not connect to device {device?.Serial} - Error Code {errorCode}", innerException)
        {
            Device = device;
            ErrorCode = errorCode;
        }

        public override string UserFriendlyMessage => Localizer.Instance["ErrorConnection"];

        public ZenbeTra.Models.Device Device { get; }
        public long ErrorCode { get; }
    }

    /// <summary>The channel's stream could not be played; ErrorCode is the SDK's error code.</summary>
    public class CouldNotPlayException : DeviceException
    {
        public CouldNotPlayException(Channel channel, long errorCode, System.Exception innerException = null)
            : base($"Could not play channel {channel?.Index} on {channel?.Device?.Serial} - Error Code {errorCode}", innerException)
        {
            Channel = channel;
            ErrorCode = errorCode;
        }

        public override string UserFriendlyMessage => Localizer.Instance["ErrorPlay"];

        public Channel Channel { get; }
        public long ErrorCode { get; }
    }

    /// <summary>Setting the fisheye view failed; ErrorCode is the play SDK's error code.</summary>
    public class FisheyeException : DeviceException
    {
        public FisheyeException(long errorCode, System.Exception innerException = null)
            : base($"Could not set the fisheye view - Error Code {errorCode}", innerException)
        {
            ErrorCode = errorCode;
        }

        public override string UserFriendlyMessage => Localizer.Instance["ErrorFisheye"];

        public long ErrorCode { get; }
    }
}
