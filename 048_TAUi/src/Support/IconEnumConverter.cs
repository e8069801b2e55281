/*
 * Maps notification button and status icon enum values to asset paths; any unmapped value throws
 * ArgumentOutOfRangeException.
 */
using System;
using TA.Ui.Interfaces.Enums;

namespace TA.Ui.Support;

public static class IconEnumConverter
    {
        /// <summary>
        /// Empty yields an empty string rather than a path.
        /// </summary>
        public static string ConvertButtonEnumToPath(this NotificationButtonIcon icon)
        {
            return icon switch
            {
                NotificationButtonIcon.Empty => "",
                NotificationButtonIcon.Avalonia => "/Assets/OnlineSprinterAvalonia.png",
                _ => throw new ArgumentOutOfRangeException(nameof(icon), icon, null)
            };
        }

        /// <summary>
        /// Pending uses the Info icon, and PendingCriticalSystemOperation uses the warning
        /// triangle.
        /// </summary>
        public static string ConvertStatusIconEnumToPath(this StatusIcon icon)
        {
            return icon switch
            {
                StatusIcon.Success => "/Assets/icons/BaseMessageWindow/Success.svg",
                StatusIcon.Pending => "/Assets/icons/BaseMessageWindow/Info.svg",
                StatusIcon.PendingCriticalSystemOperation => "/Assets/icons/BaseMessageWindow/ExclamationTriangleWarn.svg",
                StatusIcon.Error => "/Assets/icons/BaseMessageWindow/CrossError.svg",
                _ => throw new ArgumentOutOfRangeException(nameof(icon), icon, null)
            };
        }
    }
