/*
 * Notification message split into three runs, with the middle one named for bold.
 */
namespace TA.Ui.Interfaces.Models;

public class NotificationText
{
    public string StartText { get; set; }
    public string BoldText { get; set; }
    public string AfterBoldText { get; set; }
}
