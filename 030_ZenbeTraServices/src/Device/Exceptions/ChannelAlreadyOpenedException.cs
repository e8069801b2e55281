/*
 * Exception for a device channel that was already open when a video download was attempted; it
 * keeps the channel and error code, and its base message uses the channel's device serial and
 * index.
 */
using ZenbeTra.Localization;
using ZenbeTra.Models;

namespace ZenbeTra.Services.Device.Exceptions
{
    public class ChannelAlreadyOpenedException : DeviceException
    {
        public ChannelAlreadyOpenedException(Channel channel, long errorCode, System.Exception innerException = null)
            : base($"Could not download video on device {channel.Device.Serial} - Channel {channel.Index} - Error Code {errorCode}", innerException)
        {
            Channel = channel;
            ErrorCode = errorCode;
        }
        
        /// <summary>
        /// The localized text is formatted with the channel name as its first argument; a null
        /// Channel inserts an empty string.
        /// </summary>
        public override string UserFriendlyMessage => string.Format(Localizer.Instance["Error.ChannelWasAlreadyOpen"], Channel?.Name);

        public Channel Channel { get; private set; }
        public long ErrorCode { get; private set; }
    }
}
