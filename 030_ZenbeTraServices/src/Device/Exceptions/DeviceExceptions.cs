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
        public CouldNotConnectToDeviceException(ZenbeTra.Models.Device device, int errorCode, System.Exception innerException = null)
            : base($"Could not connect to device {device?.Serial} - Error Code {errorCode}", innerException)
        {
            Device = device;
            ErrorCode = errorCode;
        }

        public override string UserFriendlyMessage => Localizer.Instance["ErrorConnection"];

        public ZenbeTra.Models.Device Device { get; }
        public int ErrorCode { get; }
    }

    /// <summary>The channel's stream could not be played; ErrorCode is the SDK's error code.</summary>
    public class CouldNotPlayException : DeviceException
    {
        public CouldNotPlayException(Channel channel, int errorCode, System.Exception innerException = null)
            : base($"Could not play channel {channel?.Index} on {channel?.Device?.Serial} - Error Code {errorCode}", innerException)
        {
            Channel = channel;
            ErrorCode = errorCode;
        }

        public override string UserFriendlyMessage => Localizer.Instance["ErrorPlay"];

        public Channel Channel { get; }
        public int ErrorCode { get; }
    }

    /// <summary>Setting the fisheye view failed; ErrorCode is the play SDK's error code.</summary>
    public class FisheyeException : DeviceException
    {
        public FisheyeException(int errorCode, System.Exception innerException = null)
            : base($"Could not set the fisheye view - Error Code {errorCode}", innerException)
        {
            ErrorCode = errorCode;
        }

        public override string UserFriendlyMessage => Localizer.Instance["ErrorFisheye"];

        public int ErrorCode { get; }
    }

    /// <summary>The device answered but is of a kind the app does not play.</summary>
    public class DeviceNotCompattibleException : CouldNotConnectToDeviceException
    {
        public DeviceNotCompattibleException(string message, int errorCode, string detail)
            : base(null, errorCode, new System.Exception(message + " " + detail))
        {
        }

        public override string UserFriendlyMessage => Localizer.Instance["DeviceNotCompatible"];
    }

    /// <summary>The device's data could not be read or saved.</summary>
    public class InvalidDeviceException : DeviceException
    {
        public InvalidDeviceException(ZenbeTra.Models.Device device, int errorCode, System.Exception innerException = null)
            : base($"Invalid device {device?.Serial} - Error Code {errorCode}", innerException)
        {
            ErrorCode = errorCode;
        }

        public override string UserFriendlyMessage => Localizer.Instance["ErrorConnection"];

        public int ErrorCode { get; }
    }

    /// <summary>No grid tile is free for the stream.</summary>
    public class NoViewsAvailableException : DeviceException
    {
        public NoViewsAvailableException(System.Exception innerException = null)
            : base("No views available", innerException)
        {
        }

        public override string UserFriendlyMessage => Localizer.Instance["NoViewsAvailable"];
    }

    /// <summary>The device user may not download (back up) the channel's recordings.</summary>
    public class UserPermissionDownloadException : DeviceException
    {
        public UserPermissionDownloadException(Channel channel, int errorCode, System.Exception innerException = null)
            : base($"No download permission on channel {channel?.Index} of {channel?.Device?.Serial}", innerException)
        {
            Channel = channel;
            ErrorCode = errorCode;
        }

        public override string UserFriendlyMessage => Localizer.Instance["ErrorDownloadPermission"];

        public Channel Channel { get; }
        public int ErrorCode { get; }
    }

    /// <summary>The exception for an SDK login error code.</summary>
    public static class ExceptionHelper
    {
        public static DeviceException Convert(int errorCode, long deviceId)
            => new CouldNotConnectToDeviceException(null, errorCode);
    }
}
