// The icon enums of the windows are 047's (TA.Ui.Interfaces.Enums.Components.BaseMessageOverlayIcon,
// TA.Ui.Interfaces.Enums.NotificationButtonIcon); the view models name them through this namespace.
global using TA.Ui.Interfaces.Enums.Components;
global using TA.Ui.Interfaces.Enums;

namespace TA.Ui.Window.Base.Model
{
}
