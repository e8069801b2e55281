using ZenbeTra.Models.Enums;

namespace ZenbeTra.Services.Calendar;

/// <summary>
/// The days of the current month on which the selected channels have recordings.
/// </summary>
public interface ICalendarService
{
    event CalendarService.EventHandler MonthChanged;

    event CalendarService.EventHandler StatusChanged;

    /// <summary>Called after DaysWithRecordings changed.</summary>
    Action UpdateMonthMode { get; set; }

    Action GoTodayAction { get; set; }

    Action UpdateAction { get; set; }

    DateTime CurrentMonth { get; set; }

    bool IsChanged { get; set; }

    bool IsChannelsSelected { get; set; }

    Stack<DateTime> DaysWithRecordings { get; set; }

    /// <summary>Asks the devices' channels (or the cache) for the month's days with recordings.</summary>
    Task UpdateCalendar(IList<ZenbeTra.Models.Device> devices, StreamType streamType, bool onlyCache = false);

    void ClearAll();
}
