/*
 * Avalonia value converters that turn a MessageType, or in the last case a DeviceType, into
 * something a dialog view can show: a bitmap, a visibility flag, a named icon control or a glyph
 * string. Each MessageType converter first checks that the incoming value really is a MessageType
 * and returns null or false otherwise. The DeviceType converter casts directly. None of them
 * produce a MessageType back: most throw NotSupportedException and one wraps the value in a
 * BindingNotification.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Media.Imaging;
using Avalonia.Platform;
using ZenbeTra.Models;
using ZenbeTra.Models.Enums;
using System;
using System.Globalization;

namespace ZenbeTra.Dialogs;
/// <summary>
/// Maps the five alert-style message types onto bitmaps loaded from application assets when the
/// converter is constructed.
/// </summary>
public class MessageTypeToImageSourceConverter : IValueConverter
{
    /// <summary>
    /// Each instance opens and decodes all five assets up front. Error and Warning load the same
    /// file, as do Info and Success, so each of those pairs yields identical images.
    /// </summary>
    public readonly Bitmap ErrorImage = new Bitmap(AssetLoader.Open(new Uri("avares://ZenbeTra/Assets/Images/Alerts/icon_alert.png")));
    public readonly Bitmap WarningImage = new Bitmap(AssetLoader.Open(new Uri("avares://ZenbeTra/Assets/Images/Alerts/icon_alert.png")));
    public readonly Bitmap InfoImage = new Bitmap(AssetLoader.Open(new Uri("avares://ZenbeTra/Assets/Images/Alerts/icon_ok.png")));
    public readonly Bitmap SuccessImage = new Bitmap(AssetLoader.Open(new Uri("avares://ZenbeTra/Assets/Images/Alerts/icon_ok.png")));
    public readonly Bitmap ConnectingImage = new Bitmap(AssetLoader.Open(new Uri("avares://ZenbeTra/Assets/Images/Alerts/icon_connecting.png")));

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is MessageType type)
        {
            if (value is MessageType.Error)
            {
                return ErrorImage;
            }
            else if (type == MessageType.Warning)
            {
                return WarningImage;
            }
            else if (type == MessageType.Info)
            {
                return InfoImage;
            }
            else if (type == MessageType.Success)
            {
                return SuccessImage;
            }
            else if (type == MessageType.Were_Connecting)
            {
                return ConnectingImage;
            }
        }

        // Any other MessageType, and any value that is not a MessageType (null included), reaches
        // this return and leaves the bound image empty.
        return null;
    }

    /// <summary>
    /// Throws on every call, so only source-to-target conversion works with this converter.
    /// </summary>
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
/// <summary>
/// Yields a bool for visibility bindings: true for every MessageType except None, and false for
/// None and for anything that is not a MessageType, such as null.
/// </summary>
public class MessageTypeToVisibilityConverter : IValueConverter
{
    public readonly Bitmap ErrorImage;
    public readonly Bitmap WarningImage;
    public readonly Bitmap InfoImage;
    public readonly Bitmap SuccessImage;

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is MessageType type)
        {
            return type is not MessageType.None;
        }

        return false;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
/// <summary>
/// Maps a MessageType to a Label that carries an icon name. Only Name is set on the label; no
/// content or style is configured here.
/// </summary>
public class MessageTypeToFontIconsConverter : IValueConverter
{
    /// <summary>
    /// Every call returns a new Label with its Name set, so a result still held from an earlier
    /// call keeps the name set by that call.
    /// </summary>
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // A value that is not a MessageType returns null and no control is created.
        if (value is MessageType type)
        {
            // Created before any branch, so even None yields a control named "None" rather than
            // null.
            Label text = new Label();
            if (type == MessageType.None)
            {
                text.Name = "None";
                return text;
            }
            // Branches are tested in order and each returns at once. For example, MessageType.Info
            // fails the Error and Warning checks and returns a label named IconExclamation.
            if (type == MessageType.Error)
            {
                text.Name = "IconDanger";

                return text;
            }
            else if (type == MessageType.Warning)
            {
                text.Name = "WarningIcon";

                return text;
            }
            else if (type == MessageType.Info)
            {
                text.Name = "IconExclamation";

                return text;

            }
            else if (type == MessageType.Success)
            {
                text.Name = "IconSuccess";

                return text;
            }
            else if (type == MessageType.Were_Connecting)
            {
                text.Name = "IconSync";

                return text;
            }
            else if (type == MessageType.Were_WaitTime)
            {
                text.Name = "IconWaitTime";

                return text;
            }
            else if (type == MessageType.Sing_In)
            {
                text.Name = "IconAuthentication";

                return text;
            }

            else if (type == MessageType.Sync_Erro)
            {
                text.Name = "SyncErro";

                return text;
            }

            else if (type == MessageType.Uploading_Recording)
            {
                text.Name = "IconUpload";

                return text;
            }

            else if (type == MessageType.Downloading_Recording)
            {
                text.Name = "IconDowload";

                return text;
            }


            else if (type == MessageType.Exit_PlaybackMode)
            {
                text.Name = "IconLock";

                return text;
            }


            else if (type == MessageType.Enter_PlaybackMode)
            {
                text.Name = "IconUnlock";

                return text;
            }

            else if (type == MessageType.Snapshot_Success)
            {
                text.Name = "SnapshotSuccess";

                return text;
            }


            else if (type == MessageType.Snapshot_Error)
            {
                text.Name = "SnapshotError";

                return text;
            }

            else if (type == MessageType.RecordVideo_Success)
            {
                text.Name = "RecordVideoSuccess";

                return text;
            }


            else if (type == MessageType.RecordVideo_Error)
            {
                text.Name = "RecordVideoError";

                return text;
            }

            else if (type == MessageType.SearchDevice_Success)
            {
                text.Name = "SearchDeviceSuccess";
                return text;
            }
            else if (type == MessageType.Perfil_User)
            {
                text.Name = "IconUserRed";
                return text;
            }
            else if (type == MessageType.LostLink_Account)
            {
                text.Name = "LostLinkAccount";
                return text;
            }

            else if (type == MessageType.DeviceConnection)
            {
                text.Name = "DeviceConnection";
                return text;
            }

            else if (type == MessageType.DeviceInProcess)
            {
                text.Name = "DeviceConnectionWarning";
                return text;
            }

            else if (type == MessageType.DeviceConnectionSuccess)
            {
                text.Name = "DeviceConnectionSuccess";
                return text;
            }
            else if (type == MessageType.DeviceRemoved)
            {
                text.Name = "DeviceRemoved";
                return text;
            }
            else if (type == MessageType.Illustration_Survey)
            {
                text.Name = "IconSurveySmall";
                return text;
            }
            else if (type == MessageType.SendEmail_Success)
            {
                text.Name = "IconLetter";
                return text;
            }
            else if (type == MessageType.Processing)
            {
                text.Name = "Processing";
                return text;
            }

            // Fallback for any MessageType not listed above. It still returns a control, unlike
            // the non-MessageType case, which returns null.
            text.Name = "LockIcon";
            return text;
        }

        return null;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
/// <summary>
/// Larger counterpart of the label converter, returning a TextBlock for five message types only;
/// every other value, None included, gives null.
/// </summary>
internal class MessageTypeToFontIconsBigConverter : IValueConverter
{
    /// <summary>
    /// Every call returns a new TextBlock with its Name set, as in the small converter.
    /// </summary>
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is MessageType type)
        {
            // Created before the checks but dropped when no branch matches.
            TextBlock text = new TextBlock();
            if (type == MessageType.Error)
            {
                text.Name = "ErrorIconBig";

                return text;
            }
            else if (type == MessageType.Warning)
            {
                text.Name = "WarningIconBig";

                return text;
            }
            else if (type == MessageType.Info)
            {
                text.Name = "InfoIconBig";

                return text;

            }
            else if (type == MessageType.Success)
            {
                text.Name = "SuccessIconBig";

                return text;
            }
            else if (type == MessageType.Were_Connecting)
            {
                // Were_Connecting reuses the Warning name, so the two types produce identically
                // named blocks.
                text.Name = "WarningIconBig";

                return text;
            }
        }

        return null;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // Returns the value wrapped in a BindingNotification instead of throwing, unlike the other
        // converters here.
        return new BindingNotification(value);
    }
}
/// <summary>
/// Chooses a glyph string for a device type: IPC gets its active glyph and every other DeviceType
/// gets the DVR active glyph.
/// </summary>
public class MessageTypeToFontIconImportConverter : IValueConverter
{
    private string iconDVR = "%";
    private string iconDVRActive = "$";
    private string iconIPC = "!";
    private string iconIPCActive = "Q";

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // Unboxes without a type check. A boxed value of another type throws InvalidCastException,
        // and null throws NullReferenceException.
        if (((DeviceType)value) == DeviceType.IPC)
        {
            return this.iconIPCActive;
        }
        else
        {
            return this.iconDVRActive;
        }
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return new NotImplementedException();
    }
}
